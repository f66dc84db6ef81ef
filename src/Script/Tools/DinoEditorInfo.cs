/*
 * Stores editor settings for one dino: the main and accent colors, two colored decals, pattern
 * names, animated effect parameters, and up to 16 accessory slots. Each slot pairs a transform
 * with its own set of colors.
 */
using UnityEngine;

public class DinoEditorInfo
{
	public int id;

	public Color col_main = Color.white;
	public Color col_a = Color.white;
	public Color col_b = Color.white;
	public Color col_hl = Color.white;

	public Color decal_a_col = Color.white;
	public Color decal_b_col = Color.white;

	public Texture decal_a_tex;
	public Texture decal_b_tex;

	public string pattern = string.Empty;
	public string pattern_decal = string.Empty;

	public Color eff_col;
	public Texture eff_tex;
	public Texture eff_mask;
	public float eff_wave_coe;
	public float eff_wave_spd;
	public Vector2 eff_tiling;
	public Vector2 eff_flow;

	public Transform[] acc_trans;
	public DinoEditorAccessoryColInfo[] acc_cols;

	public DinoEditorInfo()
	{
		// Both arrays have 16 slots and are indexed in parallel. The color entries are created up
		// front so that every slot starts white and is never null, while the transform slots stay
		// null until they are assigned.
		acc_trans = new Transform[16];
		acc_cols = new DinoEditorAccessoryColInfo[16];
		for (int i=0; i<16; ++i) {
			acc_cols [i] = new DinoEditorAccessoryColInfo ();
		}
	}
}

public class DinoEditorAccessoryColInfo
{
	public Color col_main = Color.white;
	public Color col_a = Color.white;
	public Color col_b = Color.white;
	public Color col_hl = Color.white;
}
