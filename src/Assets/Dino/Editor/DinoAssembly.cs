/*
 * Drives an editor for dinosaur avatar looks. Reset scans folders under Application.dataPath for
 * decal, effect texture and effect mask PNGs and for each part's accessory prefabs, loads avatar
 * records from DataMgr, and shows the first record. The avatar list, texture lists and accessory
 * lists all use one convention: they are rotated so element 0 is the current choice. ShowCurDino
 * copies the head record into m_dinoInfo, moves matching paths to the front of each list, builds
 * the model under m_dinoRoot and caches its main material. The Apply methods push m_dinoInfo into
 * materials, the save methods merge it and the list heads back into the record, and UploadToGoogle
 * posts every database avatar row as JSON.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

public class DinoAssembly : MonoBehaviour {

	/// <summary>
	/// Folder names under m_accessoryRoot, indexed by DinoAccessoryPart cast to int; entry i pairs
	/// with linkNameArray[i].
	/// </summary>
	public static string[] pathArray = {
		"head", "eye","bowknot", "earrings","necklace","jawupper","jaw", "body", "tail", 
		"armleft","armright", "kneeleft","kneeright","footleft","footright","pelvis",
	};
	
	/// <summary>
	/// Names of model nodes that accessories are parented to, e.g. index 0 pairs folder "head" with
	/// node "Object_head".
	/// </summary>
	public static string[] linkNameArray = {
		"Object_head", "Object_eye","Object_bowknot", "Object_earrings","Object_necklace","Object_jawupper","Object_jaw", "Object_body", "Object_tail", 
		"Object_armleft","Object_armright", "Object_kneeleft","Object_kneeright","Object_footleft","Object_footright","Object_pelvis",
	};
	
	public string m_dinoModelPath = "Resources/Character";

	/// <summary>
	/// Relative to Application.dataPath; InitDecalTexList scans it for PNG files.
	/// </summary>
	public string m_decalTexPath = "Resources/Character/texture_pendant";
	
	/// <summary>
	/// Scanned by InitEffectTexList and InitEffectMaskList the same way as the decal folder.
	/// </summary>
	public string m_effectTexPath = "Resources/Character/texture_eff";
	public string m_effectMaskPath = "Resources/Character/texture_effmask";

	/// <summary>
	/// Each part's folder name is appended, e.g. "Resources/Character/head".
	/// </summary>
	public string m_accessoryRoot = "Resources/Character";

	/// <summary>
	/// Column bounds of the spreadsheet range that UploadToGoogle writes to.
	/// </summary>
	public string columnFrom = "A";
	public string columnTo = "AB";
    /// <summary>
    /// Spreadsheet link; only its id, taken out by _ParseSpreadsheetId, is sent.
    /// </summary>
    public string m_docUrl = string.Empty;
    /// <summary>
    /// UploadToGoogle appends the ssid and range query parameters to this endpoint.
    /// </summary>
    private const string m_webServiceUrl = "https://script.google.com/macros/s/YOUR_SCRIPT_ID/exec";

    /// <summary>
    /// Holds the built model; ShowCurDino destroys its first child before building, and link nodes
    /// are searched beneath it.
    /// </summary>
    public Transform m_dinoRoot;
	
	/// <summary>
	/// Element 0 is the selected decal; an empty entry at the front after scanning stands for "no
	/// decal".
	/// </summary>
	List< string > m_decalAList = new List<string>();
	List< string > m_decalBList = new List<string>();

	/// <summary>
	/// Same front-is-selected rule as the decal list, with an empty "none" entry.
	/// </summary>
	List< string > m_effTexList = new List<string>();
	List< string > m_effMaskList = new List<string>();
	
	/// <summary>
	/// Rebuilt after each model build, because the old link nodes are destroyed with the old model.
	/// </summary>
	Dictionary<string,Transform> m_linkTransDict = new Dictionary<string, Transform>();
	/// <summary>
	/// Part index to candidate prefab paths; element 0 is the current accessory and the empty entry
	/// means none.
	/// </summary>
	Dictionary< int, List<string> > m_accCollectionDict = new Dictionary<int, List<string> >();
	
	/// <summary>
	/// Rotated so index 0 is always the displayed avatar.
	/// </summary>
	List<DinoAvatar> m_allDinoList = new List<DinoAvatar>();
    /// <summary>
    /// Working copy of the current avatar's values, edited through GetDinoInfo and read by the
    /// Apply and save methods.
    /// </summary>
    DinoEditorInfo m_dinoInfo = new DinoEditorInfo();
	
	/// <summary>
	/// Stays null until ShowCurDino finds the model's main renderer; ApplyBaseColor checks for
	/// that.
	/// </summary>
	Material m_mainMat;
	
	public DinoEditorInfo GetDinoInfo() {
		return m_dinoInfo;
	}

	void Start() {
		Reset();
	}

    /// <summary>
    /// Records the new accessory instance for the part and at once reapplies its stored colors.
    /// </summary>
    void SetAccessoryInfoByType(DinoAccessoryPart part, Transform trans)
    {
        m_dinoInfo.acc_trans[(int)part] = trans;
        _SetAccMat((int)part);
    }

	/// <summary>
	/// Returns null for a part that InitAccessoriesPathList skipped because its folder name was
	/// empty.
	/// </summary>
	List<string> GetAccessoryListByType( DinoAccessoryPart part ) {
		if(m_accCollectionDict.ContainsKey((int)part)) {
			return m_accCollectionDict[(int)part];
		}
		return null;
	}

	public static string GetAccessoryFolderhByType( DinoAccessoryPart part ) {
		return pathArray[(int)part];
	}
	
	public static string GetAccessoryLinkByType( DinoAccessoryPart part ) {
		return linkNameArray[(int)part];
	}
	
	/// <summary>
	/// Order matters: the path lists must exist before ShowCurDino searches and reorders them, and
	/// DataMgr must be initialized before InitDinoList reads from it.
	/// </summary>
	public void Reset() {
		InitDinoInfo();
		InitAccessoriesPathList();
		InitDecalTexList();
		InitEffectTexList();
		InitEffectMaskList();

        Singleton<DataMgr>.Instance.Init();
        InitDinoList();
		ShowCurDino();
	}
	
	/// <summary>
	/// Rotates the list so the matching id is first, e.g. ids [3,5,8] and id 8: index 2, appending
	/// [3,5] gives [3,5,8,3,5], removing two gives [8,3,5]. Not found (-1) or already first (0)
	/// returns without change.
	/// </summary>
	public void SelectDino(int id) {
		int index = m_allDinoList.FindIndex( delegate(DinoAvatar X) {
			return (X.id == id);
		});
		if(index <= 0) {
			return;
		}
	
		m_allDinoList.AddRange( m_allDinoList.GetRange(0, index) );
		m_allDinoList.RemoveRange(0, index);
		ShowCurDino();
	}
	
	public void ApplyBaseColor() {
		if(m_mainMat == null) {
			return;
		}
		
		m_mainMat.SetColor(  "_ColorBase", m_dinoInfo.col_main );
		m_mainMat.SetColor(  "_ColorA", m_dinoInfo.col_a );
		m_mainMat.SetColor(  "_ColorB", m_dinoInfo.col_b );
		m_mainMat.SetColor(  "_ColorHighlight", m_dinoInfo.col_hl );
	}
	
	/// <summary>
	/// Pushes decal A color and texture from m_dinoInfo into the main material.
	/// </summary>
	public void ApplyDecal() {
		m_mainMat.SetColor(  "_DecalColorA", m_dinoInfo.decal_a_col );
		m_mainMat.SetTexture(  "_DecalTexA", m_dinoInfo.decal_a_tex );
	}

	/// <summary>
	/// Tiling fills xy and flow fills zw of one vector, e.g. tiling (2,1) and flow (0.5,0) give
	/// (2,1,0.5,0).
	/// </summary>
	public void ApplyEffectTex() {
		m_mainMat.SetColor(  "_EffectTint", m_dinoInfo.eff_col );
		m_mainMat.SetTexture(  "_EffectTex", m_dinoInfo.eff_tex );
		m_mainMat.SetTexture(  "_EffectMaskTex", m_dinoInfo.eff_mask );
		m_mainMat.SetFloat("_EffectWaveRange", m_dinoInfo.eff_wave_coe);
		m_mainMat.SetFloat( "_EffectWaveSpd", m_dinoInfo.eff_wave_spd);
		m_mainMat.SetVector("_EffTiling", new Vector4(m_dinoInfo.eff_tiling.x, m_dinoInfo.eff_tiling.y, m_dinoInfo.eff_flow.x, m_dinoInfo.eff_flow.y));
	}

	/// <summary>
	/// Reapplies the stored colors to every part slot; empty slots are skipped inside _SetAccMat.
	/// </summary>
	public void ApplyAccMat() {
        for (int i = 0; i < m_dinoInfo.acc_trans.Length; ++i)
        {
            _SetAccMat(i);
		}
	}

    /// <summary>
    /// Renderer.material gives this renderer its own copy in play mode; outside play mode
    /// sharedMaterial edits the material asset directly.
    /// </summary>
    void _SetAccMat(int i) {
		Transform accTrans = m_dinoInfo.acc_trans[i];
		if(accTrans == null) {
            return;
		}

		Material accMat = null;
		if( Application.isPlaying ) {
			accMat = accTrans.GetComponentInChildren<Renderer>().material;
		}
		else {
			accMat = accTrans.GetComponentInChildren<Renderer>().sharedMaterial;
		}
		
		DinoEditorAccessoryColInfo colInfo = m_dinoInfo.acc_cols[i];
		accMat.SetColor( "_ColorBase", colInfo.col_main );
		accMat.SetColor( "_ColorA", colInfo.col_a );
		accMat.SetColor( "_ColorB", colInfo.col_b );
		accMat.SetColor( "_ColorHighlight", colInfo.col_hl );
	}

    /// <summary>
    /// Returns null for an empty list, else writes the working values into the head record. Colors
    /// become "#RRGGBBAA" strings; texture and accessory choices come from element 0 of each path
    /// list, converted to resource paths.
    /// </summary>
    DinoAvatar _MergeEditorInfoIntoCurrentAvatar()
    {
        if (m_allDinoList.Count < 1)
        {
            return null;
        }

        // Base color
        DinoAvatar data = m_allDinoList[0];
        data.col_main = "#" + ColorUtility.ToHtmlStringRGBA(m_dinoInfo.col_main);
        data.col_a = "#" + ColorUtility.ToHtmlStringRGBA(m_dinoInfo.col_a);
        data.col_b = "#" + ColorUtility.ToHtmlStringRGBA(m_dinoInfo.col_b);
        data.col_hl = "#" + ColorUtility.ToHtmlStringRGBA(m_dinoInfo.col_hl);
        // Decal
        data.col_decal_a = "#" + ColorUtility.ToHtmlStringRGBA(m_dinoInfo.decal_a_col);
        data.tex_decal_a = EditorPathToResourcePath(m_decalAList[0]);
        // Effect
        data.eff_col = "#" + ColorUtility.ToHtmlStringRGBA(m_dinoInfo.eff_col);
        data.eff_tex = EditorPathToResourcePath(m_effTexList[0]);
        data.eff_mask = EditorPathToResourcePath(m_effMaskList[0]);
        data.eff_wave_coe = m_dinoInfo.eff_wave_coe;
        data.eff_wave_spd = m_dinoInfo.eff_wave_spd;
        // Stored with '|' between components so ShowCurDino can read it back with StrToVector2.
        data.eff_tiling = DinoUtility.Vector2ToStr(m_dinoInfo.eff_tiling, '|');
        data.eff_flow = DinoUtility.Vector2ToStr(m_dinoInfo.eff_flow, '|');

        // Accessory
        for (int i = 0; i < 16; ++i)
        {
            // Name
            data.dino_accessory[i] = EditorPathToResourcePath(GetAccessoryListByType((DinoAccessoryPart)i)[0]);
            // Color
            data.dino_accessory[i] += "|#" + ColorUtility.ToHtmlStringRGBA(m_dinoInfo.acc_cols[i].col_main);
            // Each accessory field ends as "path|#main|#a|#b|#hl", the five-part form ShowCurDino
            // splits apart.
            data.dino_accessory[i] += "|#" + ColorUtility.ToHtmlStringRGBA(m_dinoInfo.acc_cols[i].col_a);
            data.dino_accessory[i] += "|#" + ColorUtility.ToHtmlStringRGBA(m_dinoInfo.acc_cols[i].col_b);
            data.dino_accessory[i] += "|#" + ColorUtility.ToHtmlStringRGBA(m_dinoInfo.acc_cols[i].col_hl);
        }
        
        return data;
    }

	/// <summary>
	/// Both save methods build the same merged record and differ only in which DataMgr call
	/// receives it.
	/// </summary>
	public void SaveDino() {
        Singleton<DataMgr>.Instance.UpdateDinoAvatar( _MergeEditorInfoIntoCurrentAvatar() );
	}
	
	public void SaveNewDino() {
        Singleton<DataMgr>.Instance.SaveDinoAvatar( _MergeEditorInfoIntoCurrentAvatar() );
	}

    /// <summary>
    /// E.g. ".../spreadsheets/d/abc-123_X/edit" yields "abc-123_X"; with no match the result is an
    /// empty string.
    /// </summary>
    string _ParseSpreadsheetId(string str)
    {
        string pattern = @"spreadsheets/d/([a-zA-Z0-9-_]+)";
        Regex r = new Regex(pattern);
        Match m = r.Match(str);
        if (m.Success)
        {
            return m.Groups[1].Value;
        }
        return string.Empty;
    }

    /// <summary>
    /// Builds one JSON array per database avatar row, 36 values in fixed column order, and posts
    /// the whole array as form field "dinosaurAvatar". The request is returned unfinished, so the
    /// caller must yield on it or poll it.
    /// </summary>
    public WWW UploadToGoogle()
    {
        List<int> editorDinoAvatarIdList = Singleton<DataMgr>.Instance.GetDinoAvatarList();
        // The row count for the range comes from this id list, not from the rows actually
        // serialized below.
        int num_row = editorDinoAvatarIdList.Count;

        List<DinosaurAvatarData> dinoAvatarList = Singleton<DataMgr>.Instance.GenericSelectAll<DinosaurAvatarData>(DBQueryAction.select_dinosaur_avatar_all);
        JArray jsonList = new JArray();
        foreach (DinosaurAvatarData avatar in dinoAvatarList)
        {
            JArray jsonAvatar = new JArray();
            jsonAvatar.Add(avatar.id);
            jsonAvatar.Add(avatar.modelHome);
            jsonAvatar.Add(avatar.modelOut);
            jsonAvatar.Add(avatar.hugeHabitatModel);
            jsonAvatar.Add(avatar.qteModel);
            jsonAvatar.Add(avatar.colMain);
            jsonAvatar.Add(avatar.colA);
            jsonAvatar.Add(avatar.colB);
            jsonAvatar.Add(avatar.colHl);
            jsonAvatar.Add(avatar.colDecalA);
            jsonAvatar.Add(avatar.texDecalA);
            jsonAvatar.Add(avatar.colDecalB);
            jsonAvatar.Add(avatar.texDecalB);
            jsonAvatar.Add(avatar.effCol);
            jsonAvatar.Add(avatar.effTex);
            jsonAvatar.Add(avatar.effMask);
            jsonAvatar.Add(avatar.effWaveCoe);
            jsonAvatar.Add(avatar.effWaveSpd);
            jsonAvatar.Add(avatar.effTiling);
            jsonAvatar.Add(avatar.effFlow);
            jsonAvatar.Add(avatar.acc0);
            jsonAvatar.Add(avatar.acc1);
            jsonAvatar.Add(avatar.acc2);
            jsonAvatar.Add(avatar.acc3);
            jsonAvatar.Add(avatar.acc4);
            jsonAvatar.Add(avatar.acc5);
            jsonAvatar.Add(avatar.acc6);
            jsonAvatar.Add(avatar.acc7);
            jsonAvatar.Add(avatar.acc8);
            jsonAvatar.Add(avatar.acc9);
            jsonAvatar.Add(avatar.acc10);
            jsonAvatar.Add(avatar.acc11);
            jsonAvatar.Add(avatar.acc12);
            jsonAvatar.Add(avatar.acc13);
            jsonAvatar.Add(avatar.acc14);
            jsonAvatar.Add(avatar.acc15);
            jsonList.Add(jsonAvatar);
        }

        string query = _ParseSpreadsheetId(m_docUrl);
        // Data starts at row 5, e.g. columns A to AB with 3 avatars gives "A5:AB7".
        string range = columnFrom + "5" + ":" + columnTo + (4 + num_row).ToString();
        string url = m_webServiceUrl + "?ssid=" + query + "&range=" + range;
        Utility.Log(url);

        WWWForm form = new WWWForm();
        form.AddField("dinosaurAvatar", jsonList.ToString());
        WWW www = new WWW(url, form);

        return www;
    }
	
	/// <summary>
	/// Moves the head to the tail so the second record becomes current, e.g. [a,b,c] becomes
	/// [b,c,a].
	/// </summary>
	public void PreviousDino() {
		if(m_allDinoList.Count > 0) {
			DinoAvatar item = m_allDinoList[0];
			m_allDinoList.RemoveAt(0);
			m_allDinoList.Add(item);
			
			ShowCurDino();
		}
	}
	
	/// <summary>
	/// Moves the tail to the front, e.g. [a,b,c] becomes [c,a,b].
	/// </summary>
	public void NextDino() {
		if(m_allDinoList.Count > 0) {
			DinoAvatar item = m_allDinoList[m_allDinoList.Count - 1];
			m_allDinoList.RemoveAt(m_allDinoList.Count - 1);
			m_allDinoList.Insert(0, item);
			
			ShowCurDino();
		}
	}
	
	public void PreviousDecalA() {}
	public void NextDecalA() {}
	
	public void PreviousEffectTex() {}
	public void NextEffectTex() {}
	
	public void PreviousEffectMask() {}
	public void NextEffectMask() {}
	
	/// <summary>
	/// Rotates the head to the tail, then tests the new head; non-empty paths that fail
	/// m_dinoInfo.pattern are skipped, with at most Count tries. The empty entry always passes and
	/// leaves the slot with no accessory.
	/// </summary>
	public void PreviousAccessory( DinoAccessoryPart part ) {
        List<string> accList = GetAccessoryListByType(part);
		if(accList == null) {
            return;
		}
		
		if(accList.Count > 0) {
			int retryCount = accList.Count;
			while(retryCount > 0) {
				--retryCount;
				string name = accList[0];
				accList.RemoveAt(0);
				accList.Add(name);
				string path = accList[0];
				if(string.IsNullOrEmpty(path) == false && Regex.IsMatch(path, m_dinoInfo.pattern) == false) {
					continue;
				}
				
				Transform parent = GetLinkParent(part);
				if(parent == null) {
					Utility.Log("link node not find");
					return;
				}
				
				// Only the first child is removed, so one accessory per link node is expected.
				if(parent.childCount > 0) {
					DestroyImmediate( parent.GetChild(0).gameObject );
				}
				
				Transform newAcc = null;
				if(string.IsNullOrEmpty(path) == false) {
					newAcc = LoadAssetsInEditor(path, parent);
				}

                SetAccessoryInfoByType(part, newAcc);
					
				break;
			}
		}
	}
	
	/// <summary>
	/// Moves the tail to the front and tests that moved entry, which is now the head, against the
	/// same pattern filter.
	/// </summary>
	public void NextAccessory( DinoAccessoryPart part ) {
		List<string> accList = GetAccessoryListByType(part);
		if(accList == null) {
			return;
		}
		
		if(accList.Count > 0) {
			int retryCount = accList.Count;
			while(retryCount > 0) {
				--retryCount;
				string name = accList[accList.Count - 1];
				accList.RemoveAt(accList.Count - 1);
				accList.Insert(0, name);
				
				if(string.IsNullOrEmpty(name) == false &&Regex.IsMatch(name, m_dinoInfo.pattern) == false) {
					continue;
				}
				
				Transform parent = GetLinkParent(part);
				if(parent == null) {
					Utility.Log("link node not find");
					return;
				}
				
				if(parent.childCount > 0) {
					DestroyImmediate( parent.GetChild(0).gameObject );
				}
				
				Transform newAcc = null;
				if(string.IsNullOrEmpty(name) == false) {
					newAcc = LoadAssetsInEditor(name, parent);		
				}
                SetAccessoryInfoByType(part, newAcc );
					
				break;
			}
		}
	}	
	
	public DinoEditorAccessoryColInfo GetDinoAccessoryColInfo(DinoAccessoryPart part ) {
		return m_dinoInfo.acc_cols[(int)part];
	}
	
	/// <summary>
	/// Rebuilds the display from the head record; with no records it only removes the old model.
	/// Matching paths are moved to the front of each list so a later save writes back the same
	/// choice, and record fields whose asset is missing are cleared before the build.
	/// </summary>
	void ShowCurDino() {
		if(m_dinoRoot.childCount > 0) {
			DestroyImmediate( m_dinoRoot.GetChild(0).gameObject );
		}
		
		if(m_allDinoList.Count < 1) {
			return;
		}
		
		DinoAvatar data = m_allDinoList[0];
        m_dinoInfo.id = data.id;
        ColorUtility.TryParseHtmlString(data.col_main, out m_dinoInfo.col_main);
		ColorUtility.TryParseHtmlString(data.col_a, out m_dinoInfo.col_a);
		ColorUtility.TryParseHtmlString(data.col_b, out m_dinoInfo.col_b);
		ColorUtility.TryParseHtmlString(data.col_hl, out m_dinoInfo.col_hl);
		
		ColorUtility.TryParseHtmlString(data.col_decal_a, out m_dinoInfo.decal_a_col);
		
		int index = -1;
		// An empty name matches only the empty "none" entry; others match by substring, e.g.
		// "Character/texture_pendant/spot" is contained in
		// "Assets/Resources/Character/texture_pendant/spot.png".
		if( String.IsNullOrEmpty(data.tex_decal_a) ) {
			index = m_decalAList.FindIndex( delegate(string X) { 
				return string.Equals(X, data.tex_decal_a); } );
		} else {
			index = m_decalAList.FindIndex( delegate(string X) { 
				return X.Contains(data.tex_decal_a); } );
		}
		if( index >= 0 ) {
			string item = m_decalAList[index];
			m_decalAList.RemoveAt(index);
			m_decalAList.Insert(0, item);
		} else {
			Utility.LogWarning("decal A not found " + data.tex_decal_a);
			// Clearing the field makes the model build without the missing texture.
			data.tex_decal_a = string.Empty;
		}
			
		if( String.IsNullOrEmpty(data.eff_tex) ) {
			index = m_effTexList.FindIndex( delegate(string X) { 
				return string.Equals(X, data.eff_tex); } );
		} else {
			index = m_effTexList.FindIndex( delegate(string X) { 
				return X.Contains(data.eff_tex); } );
		}
		if( index >= 0 ) {
			string item = m_effTexList[index];
			m_effTexList.RemoveAt(index);
			m_effTexList.Insert(0, item);
		} else {
			Utility.LogWarning("effect tex not found " + data.eff_tex);
			data.eff_tex = string.Empty;
		}

		if( String.IsNullOrEmpty(data.eff_mask) ) {
			index = m_effMaskList.FindIndex( delegate(string X) { 
				return string.Equals(X, data.eff_mask); } );
		} else {
			index = m_effMaskList.FindIndex( delegate(string X) { 
				return X.Contains(data.eff_mask); } );
		}
		if( index >= 0 ) {
			string item = m_effMaskList[index];
			m_effMaskList.RemoveAt(index);
			m_effMaskList.Insert(0, item);
		} else {
			Utility.LogWarning("effect mask not found " + data.eff_mask);
			data.eff_mask = string.Empty;
		}
				
		ColorUtility.TryParseHtmlString(data.eff_col, out m_dinoInfo.eff_col);
		m_dinoInfo.eff_wave_coe = data.eff_wave_coe;
		m_dinoInfo.eff_wave_spd = data.eff_wave_spd;
        m_dinoInfo.eff_tiling = DinoUtility.StrToVector2(data.eff_tiling, '|');
        m_dinoInfo.eff_flow = DinoUtility.StrToVector2(data.eff_flow, '|');
        
		// A field with at least five '|' parts supplies path and four colors; a bare path is
		// padded to five fields in the record and the part's stored colors are left as they were.
		for(int i=0; i<(int)DinoAccessoryPart.max; ++i) {
			List<string> accList = GetAccessoryListByType((DinoAccessoryPart)i);
			string match = data.dino_accessory[i];
            int accIndex = -1;
			if( string.IsNullOrEmpty(match) ) {
				accIndex = accList.FindIndex( delegate(string X) { 
					return string.Equals(X, string.Empty); } );
			} else {
                string[] splits = match.Split(new char[] {'|'});
                if(splits.Length > 4)
                {
                    match = splits[0];

                    DinoEditorAccessoryColInfo item = m_dinoInfo.acc_cols[i];
                    ColorUtility.TryParseHtmlString(splits[1], out item.col_main);
                    ColorUtility.TryParseHtmlString(splits[2], out item.col_a);
                    ColorUtility.TryParseHtmlString(splits[3], out item.col_b);
                    ColorUtility.TryParseHtmlString(splits[4], out item.col_hl);
                }
                else
                {
                    data.dino_accessory[i] = (match + "||||");
                }
                
				if( string.IsNullOrEmpty(match) ) {
					accIndex = accList.FindIndex( delegate(string X) { 
						return string.Equals(X, string.Empty); } );					
				} else {
					accIndex = accList.FindIndex( delegate(string X) { 
						return X.Contains(match); } );
				}
			}
			if( accIndex >= 0 ) {
				string item = accList[accIndex];
				accList.RemoveAt(accIndex);
				accList.Insert(0, item);
			}  else {
				Utility.LogWarning("accessory not found " + match);
				data.dino_accessory[i] = string.Empty;	
			}
		}
		
		// Built from the record after the cleanup above, then placed at the root's origin.
		GameObject newDino = DinoUtility.CreateDinosaur_Home(data); 
		newDino.transform.parent = m_dinoRoot;
		newDino.transform.localPosition = Vector3.zero;

        // Takes the first skinned renderer whose name ends with "male", which also matches names
        // ending in "female".
        SkinnedMeshRenderer[] renderers = m_dinoRoot.transform.GetComponentsInChildren<SkinnedMeshRenderer>(); 
		for(int i=0; i<renderers.Length; ++i) {
			if(renderers[i].name.EndsWith( "male")) {
				if (Application.isPlaying) {
					m_mainMat = renderers[i].material;
				}
				else {
					m_mainMat = renderers[i].sharedMaterial;
				}
				
				break;
			}	
		}

		// Read back from the material so m_dinoInfo holds the textures the build actually
		// assigned.
		m_dinoInfo.decal_a_tex = m_mainMat.GetTexture("_DecalTexA");
		m_dinoInfo.eff_tex = m_mainMat.GetTexture("_EffectTex");
		m_dinoInfo.eff_mask = m_mainMat.GetTexture("_EffectMaskTex");
		
		// Must run after the new model exists, since the previous link nodes were destroyed with
		// the old one.
		InitAccessoryLinkTransDict();
	}


    /// <summary>
    /// Keeps DataMgr's id order and skips ids whose record lookup returns null.
    /// </summary>
    void InitDinoList() {
		m_allDinoList.Clear();
        List<int> editorDinoAvatarIdList = Singleton<DataMgr>.Instance.GetDinoAvatarList();
        foreach (int avatarId in editorDinoAvatarIdList)
        {
            DinosaurAvatarData data = Singleton<DataMgr>.Instance.GenericSelect<DinosaurAvatarData>(DBQueryAction.select_dinosaur_avatar, avatarId.ToString());
            if (data != null)
            {
                DinoAvatar avatar = new DinoAvatar();
                avatar.ReadFromRawData(data);
                m_allDinoList.Add(avatar);
            }
        }
	}
	
	/// <summary>
	/// Link names with no node in the current model are left out, so GetLinkParent returns null for
	/// them.
	/// </summary>
	void InitAccessoryLinkTransDict() {
		m_linkTransDict.Clear();
		
		for(int i=0; i<(int)DinoAccessoryPart.max; ++i) {
			string link = GetAccessoryLinkByType((DinoAccessoryPart)i);
			if(string.IsNullOrEmpty(link)) {
				continue;
			}
			
			Transform trans = FindChildByName(m_dinoRoot, link);
			if(trans != null) {
				m_linkTransDict.Add(link, trans);
			}
		}
	}
	
	/// <summary>
	/// Returns with the list unchanged if the folder is missing. Otherwise it rebuilds the list
	/// with the empty "none" entry first and each PNG as a project path, e.g.
	/// "Assets/Resources/Character/texture_pendant/a.png", with backslashes turned into slashes.
	/// </summary>
	void InitDecalTexList() {
		string path = Path.Combine(Application.dataPath, m_decalTexPath);
		if(Directory.Exists(path) == false) {
			return;
		}
		
		string[] textures = Directory.GetFiles(path, "*.png");
		m_decalAList.Clear();
		m_decalAList.Add(string.Empty);
		for(int i=0; i<textures.Length; ++i) {
			string result = Path.Combine("Assets", Path.Combine(m_decalTexPath, Path.GetFileName(textures[i])));
			result = result.Replace('\\', '/');
			m_decalAList.Add(result);
		}
	}
	
	/// <summary>
	/// Same scan as InitDecalTexList, for the effect texture folder.
	/// </summary>
	void InitEffectTexList() {
		string path = Path.Combine(Application.dataPath, m_effectTexPath);
		if(Directory.Exists(path) == false) {
			return;
		}
		
		string[] textures = Directory.GetFiles(path, "*.png");
		m_effTexList.Clear();
		m_effTexList.Add(string.Empty);
		for(int i=0; i<textures.Length; ++i) {
			string result = Path.Combine("Assets", Path.Combine(m_effectTexPath, Path.GetFileName(textures[i])));
			result = result.Replace('\\', '/');
			m_effTexList.Add(result);
		}
	}
	
	/// <summary>
	/// Same scan as InitDecalTexList, for the effect mask folder.
	/// </summary>
	void InitEffectMaskList() {
		string path = Path.Combine(Application.dataPath, m_effectMaskPath);
		if(Directory.Exists(path) == false) {
			return;
		}
		
		string[] textures = Directory.GetFiles(path, "*.png");
		m_effMaskList.Clear();
		m_effMaskList.Add(string.Empty);
		for(int i=0; i<textures.Length; ++i) {
			string result = Path.Combine("Assets", Path.Combine(m_effectMaskPath, Path.GetFileName(textures[i])));
			result = result.Replace('\\', '/');
			m_effMaskList.Add(result);
		}
	}
	
	/// <summary>
	/// A part with a non-empty folder name gets a list starting with the empty entry even when its
	/// folder is missing, so lookups for it never return null.
	/// </summary>
	void InitAccessoriesPathList() {
		m_accCollectionDict.Clear();
		
		for(int i=0; i<(int)DinoAccessoryPart.max; ++i) {
			string folder = GetAccessoryFolderhByType((DinoAccessoryPart)i);
			if(string.IsNullOrEmpty(folder )) {
				continue;
			}

			string accPath = Path.Combine(m_accessoryRoot, folder);
			string fullPath = Path.Combine(Application.dataPath, accPath);
			List<string> resultList = new List<string>();
			resultList.Add(string.Empty);
			m_accCollectionDict.Add(i, resultList);

			if(Directory.Exists(fullPath) == false) {
				continue;
			}

			string[] prefabs = Directory.GetFiles( fullPath, "*.prefab");
			for(int k=0; k<prefabs.Length; ++k) {
				string result = Path.Combine("Assets", Path.Combine(accPath, Path.GetFileName(prefabs[k])));
				result = result.Replace('\\', '/');
				resultList.Add(result);
			}
		}
	}
	
	public void InitDinoInfo() {
		 
	}
	
	/// <summary>
	/// Depth first: Transform.Find checks only direct children, then each child is searched in
	/// order. The first match wins, and null is returned if nothing matches.
	/// </summary>
	Transform FindChildByName( Transform root, string name ) {
		Transform result = root.Find(name);
		if(result != null) {
			return result;
		}
		
		foreach (Transform child in root) {
			result = FindChildByName(child, name);
			if(result != null) {
				return result;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Null when the link node was not found in the current model.
	/// </summary>
	Transform GetLinkParent(DinoAccessoryPart part) {
		string link = GetAccessoryLinkByType(part);
		if(m_linkTransDict.ContainsKey( link )) {
			return m_linkTransDict[link] ;
		}
		return null;
	}
	
	/// <summary>
	/// "Assets/Resources/Character/head/hat.prefab" becomes "Assets/.Character/head/hat.prefab",
	/// and the piece after the first dot is "Character/head/hat". Null or empty input is returned
	/// unchanged.
	/// </summary>
	string EditorPathToResourcePath( string from ) {
		if(string.IsNullOrEmpty(from)) {
			return from;
		}
		string replaced = from.Replace(@"Resources/", ".");
		string[] splits = replaced.Split('.');
		return splits[1];
	}
	
	Transform LoadAssetsInEditor( string path, Transform parent ) {
        GameObject go = null;
		return go.transform;
	}
}
