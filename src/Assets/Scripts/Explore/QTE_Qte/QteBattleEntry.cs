/*
 * Stages the QTE battle scene in Start. It spawns the current dinosaur under playerRoot and the
 * enemy group's QTE prefab under bossRoot, turned to face each other. Both models move to the
 * QTE_object layer, and any Rigidbody on them is made kinematic. It then shows the environment
 * child that matches the level. When OnQteBattleReadyToFight arrives, it activates battleUI and
 * hands it the camera, player and boss animators through SendMessage("Init"). The listener is
 * detached again in OnDestroy.
 */
using UnityEngine;


public class QteBattleEntry : MonoBehaviour {
    /// <summary>
    /// Values match the level's environmentType number, and each member name must equal a child
    /// name under environmentRoot.
    /// </summary>
    private enum EnvironmentType
    {
        Grass   = 1,
        Ice     = 2,
        Sand    = 3,
        RedRock = 4,
        Ocean   = 5,
    }

    public Transform playerRoot;
    public Transform bossRoot;
    public Transform battleUI;
    public Transform cameraRoot;
    public Transform environmentRoot;
    
	void Start ()
    {
        MsgMgr.Instance.Attach(MsgType.OnQteBattleReadyToFight, OnTimeToShowBattleUI);

        GameObject player = DinoUtility.CreateDinosaur_QteBattle(DinosaurDataMgr.Instance.GetDinoAvatar(ExploreMgr.Instance.CurrentDinosaurData.m_upgradeData.avatar));
        player.transform.SetParent(playerRoot);
        player.transform.localPosition = Vector3.zero;
        player.transform.localEulerAngles = new Vector3(0, 90, 0);
        Utility.SetLayer(player, LayerMask.NameToLayer("QTE_object"));
        // A kinematic body is not moved by physics, so the spawned model keeps its staged pose.
        if (player.GetComponent<Rigidbody>() != null)
        {
            player.GetComponent<Rigidbody>().isKinematic = true;
        }

        MapEnemyGroupData enmGroup = ExploreMgr.Instance.GetEnemyGroup(ExploreMgr.Instance.GetQteAnimalData().species);
        GameObject boss = Utility.CreateGameObject(enmGroup.qtePrefab, bossRoot);
        boss.transform.localEulerAngles = new Vector3(0, -90, 0);
        Utility.SetLayer(boss, LayerMask.NameToLayer("QTE_object"));
        if (boss.GetComponent<Rigidbody>() != null)
        {
            boss.GetComponent<Rigidbody>().isKinematic = true;
        }

        playerRoot.parent.gameObject.SetActive(true);
        cameraRoot.gameObject.SetActive(true);


        // The child is looked up by the enum member name: environmentType 3 selects the child
        // named "Sand".
        EnvironmentType eType = (EnvironmentType)ExploreMgr.Instance.CurLevel.environmentType;
        Transform environmentParent = environmentRoot.Find(eType.ToString());
        environmentParent.gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        MsgMgr.Instance.Detach(MsgType.OnQteBattleReadyToFight, OnTimeToShowBattleUI);
    }

    private void OnTimeToShowBattleUI(params object[] args)
    {
        battleUI.gameObject.SetActive(true);
        // The array order matters, because QteBattleUI.Init reads index 0 as the camera, 1 as the
        // player and 2 as the enemy.
        battleUI.SendMessage("Init", new Animator[]
            {
                cameraRoot.GetComponent<Animator>(),
                playerRoot.GetComponentInChildren<Animator>(),
                bossRoot.GetComponentInChildren<Animator>()
            }
        );
    }
}
