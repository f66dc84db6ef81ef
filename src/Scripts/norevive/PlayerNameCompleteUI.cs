/*
 * Confirmation screen after renaming. OnEnter takes the new name as its first argument, shows it
 * and writes it into the player info. OK closes the screen and notifies building 1012 as a Tribe.
 */
using UnityEngine;
using UnityEngine.UI;
using Farmland;
using Farmland.Data;
public class PlayerNameCompleteUI :BaseUI
{
	private void Init(string str){
		Text text = transform.Find("imgBg/name").GetComponent<Text>();
		text.text = str;
		PlayerMgr.Instance.playerInfo.m_strName = str;
		Button btnOK = transform.Find ("imgBg/btnOK").GetComponent<Button> ();
		// Clearing first stops repeated entries from stacking duplicate handlers on the button.
		btnOK.onClick.RemoveAllListeners();
		btnOK.onClick.AddListener (OnBtnOkClick);
	}

	void OnDestroy (){
	}

	public override void OnEnter (params object[] objs){
		base.OnEnter (objs);
		string s = objs [0].ToString ();
		Init (s);
	}

	public override void OnExit (){
		base.OnExit ();
	}

	private void OnBtnOkClick(){
		Singleton<UIMgr>.Instance.Exit ();
		Build tribe = BuildingMgr.Instance.GetBuilding(1012,1);
		(tribe as Tribe).NameCallBack();
	} 
}
