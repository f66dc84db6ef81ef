/*
 * Holds the look of one dinosaur: prefab paths for several scenes, a mask texture, body and decal
 * colors, eye effect settings and sixteen accessory slots. The constructor makes the slot array,
 * and ReadFromRawData fills it and the other fields from one DinosaurAvatarData row.
 */
using Farmland.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class DinoAvatar
{
	public int id;
	public string prefab_home;			//Home prefab 路径
	public string prefab_out;			//Out prefab 路径
	public string prefab_hugeHabitat;	//hugeHabitat prefab 路径
	public string prefab_qteBattle;		//qte prefab 路径
	public string prefab_guardBuilding; //守卫独有 prefab 路径
	public string tex_mask;				//MASK 贴图

	public string col_main;             //主色
	public string col_a;                //心形纹理色
	public string col_b;                //中性条纹纹理色
	public string col_hl;               //高光颜色

	public string col_decal_a;          //DECAL 主色
	public string tex_decal_a;          //DECAL 纹理路径
	public string col_decal_b;          //DECAL 次色
	public string tex_decal_b;          //DECAL 次色纹理

  
	public string eff_col;              //眼睛颜色
	public string eff_tex;              //眼睛贴图
	public string eff_mask;             //眼睛 MASK
	public float eff_wave_coe;          //波动幅度
	public float eff_wave_spd;          //波动速度
	public string eff_tiling;           //流光密度
	public string eff_flow;             //流光方向

	/// <summary>
	/// Always sixteen entries from the constructor; slot N holds the value of accN, and an empty
	/// slot is whatever the row carries.
	/// </summary>
	public string[] dino_accessory;     //挂点队列

	/// <summary>
	/// Must run before ReadFromRawData, which writes slots 0 to 15 by index and would throw on a
	/// shorter array.
	/// </summary>
	public DinoAvatar () {
		dino_accessory = new string[16];
	}

	/// <summary>
	/// Overwrites the fields on every call, so reading a second row fully replaces the first row's
	/// values for each field it sets; a null row throws NullReferenceException at the first access.
	/// </summary>
	public void ReadFromRawData (DinosaurAvatarData data) {
		this.id = data.id;
		this.prefab_home = data.modelHome;
		this.prefab_out = data.modelOut;
		this.prefab_hugeHabitat = data.hugeHabitatModel;
		this.prefab_qteBattle = data.qteModel;
		this.col_main = data.colMain;
		this.col_a = data.colA;
		this.col_b = data.colB;
		this.col_hl = data.colHl;
		this.col_decal_a = data.colDecalA;
		this.tex_decal_a = data.texDecalA;
		this.col_decal_b = data.colDecalB;
		this.tex_decal_b = data.texDecalB;
		this.eff_col = data.effCol;
		this.eff_tex = data.effTex;
		this.eff_mask = data.effMask;
		this.eff_wave_coe = data.effWaveCoe;
		this.eff_wave_spd = data.effWaveSpd;
		this.eff_tiling = data.effTiling;
		this.eff_flow = data.effFlow;
		this.dino_accessory [0] = data.acc0;
		this.dino_accessory [1] = data.acc1;
		this.dino_accessory [2] = data.acc2;
		this.dino_accessory [3] = data.acc3;
		this.dino_accessory [4] = data.acc4;
		this.dino_accessory [5] = data.acc5;
		this.dino_accessory [6] = data.acc6;
		this.dino_accessory [7] = data.acc7;
		this.dino_accessory [8] = data.acc8;
		this.dino_accessory [9] = data.acc9;
		this.dino_accessory [10] = data.acc10;
		this.dino_accessory [11] = data.acc11;
		this.dino_accessory [12] = data.acc12;
		this.dino_accessory [13] = data.acc13;
		this.dino_accessory [14] = data.acc14;
		this.dino_accessory [15] = data.acc15;
	}


}
