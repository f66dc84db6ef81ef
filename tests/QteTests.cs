// Exploration's QTE battle: a raptor's bite while the QTE is ready opens the QTE scene, taps push the bar against
// the raptor, and the end is a special dash (win) or a bite (lose) - from the start as the player reaches it.
// The raptor is the one the map's animal spawner brings out; its bite, the QTE camera's ready message and the
// special dash's return to idle come from the Animator states of the shipped manifests.
using System.Linq;
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static ExploreTests;

public class QteTests
{
    /// <summary>
    /// Reads a non-public instance field by reflection from the object's runtime type. A private
    /// field declared only on a base class is not found this way. GetField then yields null and the
    /// GetValue call throws, so the name must match a field of that exact type. The cast throws if
    /// the stored value is not a T.
    /// </summary>
    static T Private<T>(object o, string field)
    {
        return (T)o.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);
    }

    /// <summary>Walks the dinosaur into the raptor's reach until its bite (its attack clip's "attack" event) lands:
    /// the QTE scene loads or the dinosaur is hurt.</summary>
    static void Bitten(Game game, SpawnableAnimal raptor)
    {
        Vector3 portal = GameObject.FindGameObjectWithTag("PortalBoard").transform.position; // kept away from: it ends the map
        // The hurt count before the walk. A change in it is one of the two ways the loop below
        // stops; the other is the QTE scene loading.
        int hurt = ExploreMgr.Instance.HurtedCnt;
        for (int i = 0; i < 600 && !QteLoaded && ExploreMgr.Instance.HurtedCnt == hurt; i++) // a dozing raptor wakes within its sleep time
        {
            // Each iteration takes one of three cases. With the raptor within 6 units of the
            // portal board, the dinosaur heads for the respawn point instead, drawing the raptor
            // away. Farther than 1 unit from the raptor, it steps toward it. Within reach, it just
            // waits a frame for the bite.
            if (Vector3.Distance(raptor.transform.position, portal) < 6f) Step(game, GameObject.FindGameObjectWithTag("Respawn").transform.position);
            else if (Vector3.Distance(raptor.transform.position, DinoPos) > 1f) Step(game, raptor.transform.position);
            else game.Frames(1);
        }
        // If neither result has happened within the 600 iterations, the test fails here with
        // "bitten".
        Assert.True(QteLoaded || ExploreMgr.Instance.HurtedCnt > hurt, "bitten");
    }

    /// <summary>
    /// True once a scene named "QTE" is loaded, and false again after it unloads; the battle loops
    /// below use that as their end.
    /// </summary>
    static bool QteLoaded { get { return SceneManager.GetSceneByName("QTE").isLoaded; } }

    /// <summary>Bitten while the QTE is ready: the QTE scene up, its camera state's ready message, the bar in place.</summary>
    static QteBattleUI EnterQte(Game game, SpawnableAnimal raptor)
    {
        Bitten(game, raptor);
        // Each check re-finds QteBattleEntry, because it exists only after the QTE scene has
        // loaded. Its camera root turning active marks the scene as shown.
        game.Until(() => Game.Find<QteBattleEntry>() != null && Game.Find<QteBattleEntry>().cameraRoot.gameObject.activeSelf, what: "the QTE scene");
        var entry = Game.Find<QteBattleEntry>();
        var ui = Game.Find<QteBattleUI>();
        // The bar's lighting node turning active marks the bar as ready, so the first tap is not
        // lost before the battle takes input.
        game.Until(() => ui.transform.Find("root/nodes/lighting").gameObject.activeSelf, what: "the QTE bar in place");
        return ui;
    }

    /// <summary>
    /// Calls the click area's EventTrigger directly with a fresh pointer event on the current
    /// EventSystem. The PointerClick entries run with no raycast or input module involved.
    /// </summary>
    static void Tap(QteBattleUI ui) { ui.transform.Find("clickArea").GetComponent<EventTrigger>().OnPointerClick(new PointerEventData(EventSystem.current)); }

    /// <summary>An effect PreHoldEffectMgr shows (its instances are its children).</summary>
    static bool Effect(string prefab) { return PreHoldEffectMgr.instance.transform.Cast<Transform>().Any(t => t.name == prefab + "(Clone)"); }

    /// <summary>
    /// The bar's horizontal offset. It is 0 when the battle opens, rises as taps push toward the
    /// raptor and falls as the raptor pushes back.
    /// </summary>
    static float Bar(QteBattleUI ui) { return ((RectTransform)ui.transform.Find("root/mask/mid")).anchoredPosition.x; }

    [Fact]
    public void ARaptorsBiteOpensTheQteBattleWhereTapsWinASpecialDashThatStunsAndHurtsIt()
    {
        using (var game = Start())
        {
            EnterMap(game);
            var raptor = Raptor(game);
            // The request count before the bite, compared at the end: the whole battle and the
            // special dash must send nothing to the server.
            int requests = game.Server.Received.Count;
            var ui = EnterQte(game, raptor);
            var entry = Game.Find<QteBattleEntry>();
            Assert.True(ExploreMgr.Instance.DinoCtrller.IsUnavailable(), "the run waits while the QTE plays");
            Assert.False(Core.Instance.m_canvasRoot.gameObject.activeSelf, "the HUD's canvas is hidden");
            Assert.Equal("dino_1001_adult(Clone)", entry.playerRoot.GetChild(0).name);
            Assert.Equal("qte_raptor(Clone)", entry.bossRoot.GetChild(0).name);
            Assert.Equal(LayerMask.NameToLayer("QTE_object"), entry.bossRoot.GetChild(0).gameObject.layer);
            Assert.True(entry.environmentRoot.Find("Grass").gameObject.activeSelf, "the map's grass environment");
            Assert.Equal(0f, Bar(ui));

            Tap(ui); // the first tap starts the battle
            Assert.False(ui.transform.Find("clickArea/outer/offset/text").gameObject.activeSelf, "the tap tip goes");
            // Single-character child names are the bar's break points: exactly two, "0" and "1",
            // in that order.
            Assert.Equal(new[] { "0", "1" }, ui.transform.Find("root/nodes").Cast<Transform>().Select(t => t.name).Where(n => n.Length == 1));
            bool slowed = false;
            // Up to 200 taps, one per frame, stopping as soon as the QTE scene unloads.
            for (int i = 0; i < 200 && QteLoaded; i++)
            {
                Tap(ui);
                game.Frames(1);
                // Sampled only while the scene is still loaded, since time scale is back at 1
                // after the win. Once any frame shows a slowed clock with node 1's offset hidden,
                // the flag stays set.
                slowed |= QteLoaded && Time.timeScale < 1 && !ui.transform.Find("root/nodes/1/offset").gameObject.activeSelf;
            }
            Assert.True(slowed, "passing the second break point slows the battle down and breaks its node");
            Assert.False(QteLoaded, "the bar pushed past the raptor ends the QTE");
            game.Until(() => Game.IsOpen<QteResultUI>(), what: "the QTE result");
            Assert.Equal(AIState.flaw_qte, AiState(raptor));
            Assert.True(Effect("qte_prepare"), "the raptor's flaw effect");
            Assert.Equal(DinosaurControl.DinosaurCtrl.State.special_dash, DinoState());
            Assert.True(Core.Instance.m_canvasRoot.gameObject.activeSelf, "the HUD is back");
            Assert.Equal(1f, Time.timeScale);
            Assert.False(ExploreMgr.Instance.DinoCtrller.IsQteBattleAvailable(), "the QTE cools down");

            // The boost button's nested second button triggers the special dash that the won QTE
            // made available.
            Game.Find<ExploreMainUI>().transform.Find("bottom/boost_button (1)/boost_button (2)").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(AIState.dizzy_special_dash, AiState(raptor));
            Assert.True(Effect("qte_success"), "the special dash hit effect");
            // Waits for the hit to take hp below its starting 30. The next line then pins the
            // exact loss: with a CommonAtk of 8, the raptor is left at 22.
            game.Until(() => Private<int>(raptor, "m_hp") < 30, what: "the stunned raptor hurt");
            Assert.Equal(30 - ExploreMgr.Instance.CurrentDinosaurData.CommonAtk, Private<int>(raptor, "m_hp"));
            Assert.Equal(AIState.attack_idle, AiState(raptor));
            Assert.Equal(requests, game.Server.Received.Count);

            // At most 30 frames, one second at the 30 frames per second these tests count with,
            // for the dash clip to return the dinosaur to normal.
            game.Until(() => DinoState() == DinosaurControl.DinosaurCtrl.State.normal, maxFrames: 30, what: "the dash clip ending in idle");
        }
    }

    [Fact]
    public void AQteLeftToTheRaptorEndsInItsBiteAndItsNextBiteIsAPlainOneUntilTheCooldownEnds()
    {
        using (var game = Start())
        {
            EnterMap(game);
            var raptor = Raptor(game);
            var ui = EnterQte(game, raptor);
            // The bar position before the single tap. With no more taps, the raptor wins the push
            // within the 30 frames that follow.
            float start = Bar(ui);
            Tap(ui);
            game.Frames(30);
            Assert.True(Bar(ui) < start, "the raptor pushes the bar back");
            // Stamina is sampled before the loss lands, so the range check below measures only the
            // losing bite.
            int stamina = ExploreMgr.Instance.DinoCtrller.CurStamina;
            game.Until(() => Game.IsOpen<QteResultUI>(), maxFrames: 300, what: "the QTE lost");
            Assert.False(QteLoaded);
            Assert.Equal(1, ExploreMgr.Instance.HurtedCnt);
            // The lost QTE costs between 5 and 11 stamina. Starting from 100, the value must end
            // between 89 and 95 inclusive.
            Assert.InRange(ExploreMgr.Instance.DinoCtrller.CurStamina, stamina - 5 - 6, stamina - 5);
            Assert.True(Effect("qte_fail"), "the QTE fail effect");
            var hud = Game.Find<ExploreMainUI>().transform;
            // The HUD text updates separately from the stored value, so it gets up to 30 frames to
            // show the new stamina.
            game.Until(() => hud.Find("top/stamina/text").GetComponent<Text>().text == ExploreMgr.Instance.DinoCtrller.CurStamina.ToString(), maxFrames: 30, what: "the stamina on the HUD");

            stamina = ExploreMgr.Instance.DinoCtrller.CurStamina;
            Bitten(game, raptor);
            // The same walk now ends in a plain hurt, because the cooldown keeps the QTE scene
            // from loading.
            Assert.False(QteLoaded, "no QTE within its cooldown");
            Assert.Equal(2, ExploreMgr.Instance.HurtedCnt);
            Assert.True(ExploreMgr.Instance.DinoCtrller.CurStamina <= stamina - 5, "the plain bite costs its attack in stamina");

            // Waits the cooldown out at 30 frames per second: a QteCD of 10 means 300 frames.
            game.Frames((int)(ExploreMgr.Instance.CurrentDinosaurData.QteCD * 30));
            Assert.True(ExploreMgr.Instance.DinoCtrller.IsQteBattleAvailable(), "the QTE is ready again after its cooldown");
        }
    }

    [Fact]
    public void AWonSpecialDashMissesWhenItsButtonComesAfterTwoSeconds()
    {
        using (var game = Start())
        {
            EnterMap(game);
            var raptor = Raptor(game);
            var ui = EnterQte(game, raptor);
            for (int i = 0; i < 200 && QteLoaded; i++) { Tap(ui); game.Frames(1); }
            game.Until(() => Game.IsOpen<QteResultUI>(), what: "the QTE won");
            // 65 frames: two seconds at 30 frames per second plus 5. The button therefore comes
            // just after the two-second window.
            game.Frames(2 * 30 + 5);
            Game.Find<ExploreMainUI>().transform.Find("bottom/boost_button (1)/boost_button (2)").GetComponent<Button>().onClick.Invoke();
            game.Frames(30);
            Assert.NotEqual(AIState.dizzy_special_dash, AiState(raptor));
            Assert.False(Effect("qte_success"), "no special dash hit");
            // The raptor's hp is unchanged from its starting 30.
            Assert.Equal(30, Private<int>(raptor, "m_hp"));
        }
    }
}
