// The start: Boot → server query → account entry → login → island with its HUD; and the start's refusals.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    /// <summary>
    /// The AnimText's displayed string lives on the Text component of the same object.
    /// </summary>
    static string Shown(AnimText t) { return t.GetComponent<Text>().text; }

    [Fact]
    public void StartLogsInAndReachesTheIslandWithTheProfileOnScreen()
    {
        using (var game = new Game())
        {
            // Both windows must be open, because the profile values read below are shown on the
            // top bar.
            game.Until(() => Game.IsOpen<MainUI>() && Game.IsOpen<PlayerInfoTopUI>(), what: "MainUI and PlayerInfoTopUI");
            Assert.Equal(1, game.Requests("/account/entry"));
            Assert.Equal(1, game.Requests("/player/login"));
            // The account entry sends the device's unique identifier as its pid.
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, game.Server.Received.First(r => r.Path == "/account/entry").Form["pid"]);

            var top = Game.Find<PlayerInfoTopUI>();
            Assert.Equal("1", top.m_txtLevel.text);
            // Formatted through the game's own NumberToString, so the expectation matches what the
            // top bar shows.
            Assert.Equal(Utility.NumberToString(5000), Shown(top.m_txtCoin));
            Assert.Equal(Utility.NumberToString(300), Shown(top.m_txtDiamond));
            Assert.True(Core.Instance.CurrentIsland != null, "the island scene registered itself");
            Assert.True(Game.IsOpen<StoryUI>(), "a new player sees the first story");
        }
    }

    static Game Start(System.Action<GameServer.Server> configure = null)
    {
        return new Game(configure);
    }

    static Transform Panel(string name) { return Game.Find<PreGameUI>().transform.Find(name); }
    /// <summary>
    /// Returns false while PreGameUI does not exist yet, so it can be polled before Boot has built
    /// the panels.
    /// </summary>
    static bool Showing(string panel) { return Game.Find<PreGameUI>() != null && Panel(panel).gameObject.activeSelf; }
    static void Press(string path) { Panel(path).GetComponent<Button>().onClick.Invoke(); }

    [Fact]
    public void UnreachableServerShowsTheRetryPanelAndRetryRelaunches()
    {
        // start: false leaves loading Boot to the test, so the handler below is attached before
        // Boot loads.
        using (var game = new Game(start: false))
        {
            string entry = null;
            // On Boot's load, swaps the address of the server entry marked Use for a loopback URL
            // on port 1, and keeps the old one in entry. It runs for every loaded scene and
            // ignores all but Boot.
            void Unreachable(UnityEngine.SceneManagement.Scene s, UnityEngine.SceneManagement.LoadSceneMode m)
            {
                if (s.name != "Boot") return;
                var local = Game.Find<Core>().ServerAddresses.First(a => a.Use);
                entry = local.Address;
                local.Address = "http://127.0.0.1:1/status/server/query";
            }
            // Subscribed before LoadScene, so the handler sees Boot's own load.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += Unreachable;
            UnityEngine.SceneManagement.SceneManager.LoadScene("Boot");
            game.Until(() => Showing("retry"), what: "retry panel");
            // Detached once the panel appears, so the relaunch after retry keeps the restored
            // address.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= Unreachable;
            Assert.Empty(game.Server.Received);

            Game.Find<Core>().ServerAddresses.First(a => a.Use).Address = entry; // the network is back
            // Retry hides its panel at once and runs the start again.
            Press("retry/confirm");
            Assert.False(Panel("retry").gameObject.activeSelf);
            game.Until(() => Game.IsOpen<MainUI>(), what: "MainUI after retry");
            Assert.Equal(1, game.Requests("/status/server/query"));
            Assert.Equal(1, game.Requests("/player/login"));
        }
    }

    [Fact]
    public void NewerServerVersionShowsTheUpdatePanelThatOpensTheStore()
    {
        // Ver "0.62" is treated as newer than the client's, so the start stops at the update
        // panel.
        using (var game = Start(s => { s.Ver = "0.62"; s.StoreUrl = "http://127.0.0.1/store/dino"; }))
        {
            game.Until(() => Showing("update"), what: "update panel");
            Press("update/confirm");
            Assert.Equal("http://127.0.0.1/store/dino", Application.OpenedUrls.Last());
            // 30 frames give any later request time to go out; none may reach account entry.
            game.Frames(30);
            Assert.Equal(0, game.Requests("/account/entry"));
            Assert.False(Panel("maintain").gameObject.activeSelf);
        }
    }

    [Fact]
    public void ServerStatusZeroShowsTheMaintenancePanelWithTheNotice()
    {
        // Status 0 makes the start stop at the maintenance panel, which shows the notice text as
        // sent.
        using (var game = Start(s => { s.Status = 0; s.MaintNotice = "Back at 10:00"; }))
        {
            game.Until(() => Showing("maintain"), what: "maintenance panel");
            Assert.Equal("Back at 10:00", Panel("maintain/content").GetComponent<Text>().text);
            Press("maintain/confirm");
            Assert.False(Panel("maintain").gameObject.activeSelf);
            game.Frames(30);
            Assert.Equal(0, game.Requests("/account/entry"));
        }
    }

    [Fact]
    public void ARefusedRequestReturnsToTitleAndLogsInAgain()
    {
        using (var game = Start())
        {
            // Also waits for the sign-in window, whose claim button is tapped twice below.
            game.Until(() => Game.IsOpen<MainUI>() && Game.IsOpen<DailyRewardCurrentUI>(), what: "MainUI and the sign-in");
            string uid = Farmland.Data.PlayerMgr.Instance.Uid;
            var island = Core.Instance.CurrentIsland;
            // a double tap on the sign-in's claim before its answer: the second is refused (already drawn today) with
            // a code the client does not handle
            var tap = Game.Find<DailyRewardCurrentUI>().transform.Find("tap").GetComponent<UnityEngine.UI.Button>();
            tap.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
            tap.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
            // A new island instance, different from the one captured before, marks the return to
            // the title and the second login.
            game.Until(() => Core.Instance.CurrentIsland != island && Core.Instance.CurrentIsland != null && Game.IsOpen<MainUI>(), what: "logged in again");
            // Both taps reached the server, and the second login made a second account entry.
            Assert.Equal(2, game.Requests("/player/draw"));
            Assert.Equal(2, game.Requests("/account/entry"));
            // The relogin keeps the same account.
            Assert.Equal(uid, Farmland.Data.PlayerMgr.Instance.Uid);
            Assert.True(Core.Instance.CurrentIsland != null);
        }
    }
}
