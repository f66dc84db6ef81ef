/*
 * Holds the exploration team as four dictionaries keyed by slot id, filled through the Add
 * methods. Slot 0 is always the active dinosaur. ChangeDino swaps a chosen slot into slot 0 across
 * the data, controller and GameObject maps, moves the new dinosaur into the old one's place, and
 * passes slot 0 on to ExploreMgr.
 */
using UnityEngine;
using System.Collections.Generic;
using DinosaurControl;

//*************探索队伍管理***************
public class ExploreTeamMgr : Singleton<ExploreTeamMgr>
{
	//队员
	private Dictionary<int, DinosaurData> dinos;
	/// <summary>
	/// Must stay aligned with dinos and dinoGos by slot, because ChangeDino swaps all three with
	/// the same ids.
	/// </summary>
	private Dictionary<int, DinosaurCtrl> dinoCtrls;
	private Dictionary<int, GameObject> dinoGos;

	/// <summary>
	/// Per-slot pair of a name and a head string, as given to AddDinoMaster.
	/// </summary>
	private Dictionary<int, KeyValuePair<string, string>> dinoMasters;

	public int DinoCount()
	{
		if (dinos == null)
			return 0;
		return dinos.Count;
	}

	public Dictionary<int, DinosaurData> GetDinos()
	{
		return dinos;
	}

	public List<DinosaurData> GetDinoDatas()
	{
		List<DinosaurData> datas = new List<DinosaurData> ();
		// Throws if called before any AddDinoData, since dinos is created lazily there.
		foreach (var it in dinos) {
			datas.Add (it.Value);
		}
		return datas;
	}

	public DinosaurData GetDinoData(int index)
	{
		if(dinos.ContainsKey(index))
			return dinos[index];
		return null;
	}

	/// <summary>
	/// An unknown id returns a pair whose strings are both null.
	/// </summary>
	public KeyValuePair<string,string> GetDinoMaster(int id){
		if(dinoMasters.ContainsKey(id)){
			return dinoMasters[id];
		}
		return default(KeyValuePair<string, string>);
	}

	/// <summary>
	/// After the swap, slot id holds the previously active dinosaur, so stamina is written to the
	/// one leaving. The swap must come before ChangeDinoGo, which expects the outgoing object at
	/// slot id and the incoming one at slot 0. UpdateExploreDino then has to run before
	/// ExploreMgr.ChangeDinoData so the manager already points at the new slot 0.
	/// </summary>
	public void ChangeDino(int id, int stamina)
	{
		DinosaurData dino = dinos [0];
		dinos [0] = dinos [id];
		dinos [id] = dino;
		dinos[id].m_rtData.m_stamina = stamina;

		DinosaurCtrl dinoCtrl = dinoCtrls[0];
		dinoCtrls [0] = dinoCtrls [id];
		dinoCtrls [id] = dinoCtrl;

		GameObject dinoGo = dinoGos [0];
		dinoGos [0] = dinoGos [id];
		dinoGos [id] = dinoGo;

		ChangeDinoGo (id);

		UpdateExploreDino ();

		dinoCtrls[0].InitExploreDino();

		ExploreMgr.Instance.ChangeDinoData ();
	}

	void ChangeDinoGo(int id)
	{
		//保存替换
		Vector3 pos = dinoGos[id].transform.position;
		// The outgoing object's pose is saved so the incoming one takes over the same spot and
		// heading.
		Vector3 forward = dinoGos[id].transform.forward;
		SmoothFollowEx camera = Camera.main.GetComponent<SmoothFollowEx>();
		camera.target = null;
		//其余的恐龙屏蔽输入、播放默认动画等
		dinoCtrls [id].BlockInput ();
		dinoCtrls[id].IsAvailable = false;
		dinoCtrls[id].RemoveBuff();
		// The outgoing object is hidden and then pushed far off by a fixed offset, which keeps it
		// out of the play area while inactive.
		dinoGos [id].SetActive (false);
		//保存的挪走
		dinoGos[id].transform.position -= new Vector3(1000000, 100000, 100000);
		//保存的替换
		dinoGos[0].transform.position = pos;
		dinoGos[0].transform.forward = forward;
		dinoGos[0].SetActive(true);
		dinoCtrls[0].IsAvailable = true;
		dinoCtrls [0].UnBlockInput ();
		// The camera target was cleared above, so it follows nothing during the swap.
		camera.target = dinoGos[0].transform;
	}

	public void UpdateExploreDino ()
	{
		ExploreMgr.Instance.CurrentDinosaurData = dinos[0];
		ExploreMgr.Instance.CurrentDinosaurGO = dinoGos[0];
		ExploreMgr.Instance.DinoCtrller = dinoCtrls[0];
	}

	/// <summary>
	/// Creates the map on first use and overwrites an existing slot, so re-adding a slot replaces
	/// it. The other Add methods follow the same pattern.
	/// </summary>
	public void AddDinoData (int id, DinosaurData dino)
	{
		if (dinos == null) {
			dinos = new Dictionary<int, DinosaurData>();
		}
		if (dinos.ContainsKey (id)) {
			dinos[id] = dino;
		}
		else {
			dinos.Add (id, dino);
		}
	}

	public void AddDinoGo(int id, GameObject dinoGo) {
		if (dinoGos == null) {
			dinoGos = new Dictionary<int, GameObject>();
		}

		if (dinoGos.ContainsKey (id)) {
			dinoGos [id] = dinoGo;
		} else {
			dinoGos.Add (id, dinoGo);
		}
	}

	public void AddDinoCtrl(int id, DinosaurCtrl ctrl) {
		if (dinoCtrls == null) {
			dinoCtrls = new Dictionary<int, DinosaurCtrl>();
		}
		if (dinoCtrls.ContainsKey (id)) {
			dinoCtrls [id] = ctrl;
		} else {
			dinoCtrls.Add (id, ctrl);
		}
	}

	public void AddDinoMaster(int id, string name, string head){
		if(dinoMasters == null){
			dinoMasters = new Dictionary<int, KeyValuePair<string, string>>();
		}
		if(dinoMasters.ContainsKey(id)){
			dinoMasters[id] = new KeyValuePair<string, string>(name, head);
		}
		else{
			dinoMasters.Add(id, new KeyValuePair<string, string>(name, head));
		}
	}
}
