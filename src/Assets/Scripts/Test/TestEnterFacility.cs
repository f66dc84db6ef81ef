/*
 * Test scene helper: create builds a dinosaur of the given type and level at a random spot, and
 * the second button sends it the facility to find.
 */
using UnityEngine;
using Farmland.Data;

public class TestEnterFacility : MonoBehaviour 
{
	public int dinoType;
	public int dinoLevel;
	public GameObject facility;

	GameObject curDino = null;

	void CreateDino(int type, int level)
	{
		// Data managers are initialized before the upgrade lookup; a null upgrade record leaves no
		// dinosaur created.
		Singleton<DataMgr>.Instance.Init();
		DinosaurUpgradeData uData = Singleton<DinosaurDataMgr>.Instance.GetDinoUpgradeData(type, level);
		if(uData == null)
		{
			return;
		}

		GameObject go = DinoUtility.CreateDinosaur_HugeHabitat(Singleton<DinosaurDataMgr>.Instance.GetDinoAvatar(uData.avatar));
		go.AddComponent<RigidMovementCtrl>();
		HugeHabitatDinosaur comp = go.AddComponent<HugeHabitatDinosaur>();
		comp.Init(type, level);

		Vector2 insideC2 = Random.insideUnitCircle;
		// Random point within 10 units of the origin on the XZ plane.
		go.transform.position = new Vector3(insideC2.x * 10, 0, insideC2.y * 10);
		this.curDino = go;
	}

	void OnGUI()
	{
		if(GUI.Button(new Rect(0,0,200,200), "create"))
		{
			CreateDino(this.dinoType, this.dinoLevel);
		}

		if(GUI.Button(new Rect(200,0,200,200), "go to facility"))
		{
			// Needs create to have run first; SendMessage calls FindAvailableFacility on the
			// dinosaur's components.
			this.curDino.SendMessage("FindAvailableFacility", this.facility);
		}
	}
}
