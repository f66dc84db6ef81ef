using System.Globalization;
using UnityEngine;

/// <summary>
/// Builds dinosaur models from a DinoAvatar (a dinosaurAvatar row): the prefab for the place the dinosaur is shown in
/// (home, outside / explore, huge habitat, guard building, QTE battle), painted with the avatar's body colours, decal and
/// effect textures, with the avatar's accessories hung on their link nodes ("Object_head", ...), as DinoAssembly shows.
/// </summary>
public static class DinoUtility
{
    // Link node of each DinoAccessoryPart, in part order (dino_accessory[i] hangs on s_accessoryLinks[i]).
    static readonly string[] s_accessoryLinks =
    {
        "Object_head", "Object_eye", "Object_bowknot", "Object_earrings", "Object_necklace", "Object_jawupper", "Object_jaw", "Object_body", "Object_tail",
        "Object_armleft", "Object_armright", "Object_kneeleft", "Object_kneeright", "Object_footleft", "Object_footright", "Object_pelvis",
    };

    public static GameObject CreateDinosaur_Home(DinoAvatar avatar)
    {
        return avatar == null ? null : CreateDinosaur(avatar, avatar.prefab_home);
    }

    public static GameObject CreateDinosaur_Out(DinoAvatar avatar)
    {
        return avatar == null ? null : CreateDinosaur(avatar, avatar.prefab_out);
    }

    public static GameObject CreateDinosaur_HugeHabitat(DinoAvatar avatar)
    {
        return avatar == null ? null : CreateDinosaur(avatar, avatar.prefab_hugeHabitat);
    }

    public static GameObject CreateDinosaur_QteBattle(DinoAvatar avatar)
    {
        return avatar == null ? null : CreateDinosaur(avatar, avatar.prefab_qteBattle);
    }

    // The guard model comes from dinosaurGuardBuilding (DinosaurDataMgr.GetDinoGuardBuildingAvatar); a dinosaur
    // without a guard model of its own for this building guards in its home model.
    public static GameObject CreateDinosaur_GuardBuilding(DinoAvatar avatar)
    {
        if (avatar == null)
            return null;
        return CreateDinosaur(avatar, string.IsNullOrEmpty(avatar.prefab_guardBuilding) ? avatar.prefab_home : avatar.prefab_guardBuilding);
    }

    // "x|y" (the avatar's eff_tiling / eff_flow) to a Vector2; an empty or short string gives zeros.
    public static Vector2 StrToVector2(string str, char separator)
    {
        Vector2 result = Vector2.zero;
        if (string.IsNullOrEmpty(str))
            return result;
        string[] parts = str.Split(separator);
        float value;
        if (parts.Length > 0 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            result.x = value;
        if (parts.Length > 1 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            result.y = value;
        return result;
    }

    public static string Vector2ToStr(Vector2 vec, char separator)
    {
        return vec.x.ToString(CultureInfo.InvariantCulture) + separator + vec.y.ToString(CultureInfo.InvariantCulture);
    }

    static GameObject CreateDinosaur(DinoAvatar avatar, string prefabPath)
    {
        GameObject prefab = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.Load(prefabPath) as GameObject;
        if (prefab == null)
        {
            Utility.LogWarning(prefabPath + " not find");
            return null;
        }
        GameObject dino = GameObject.Instantiate(prefab) as GameObject;
        ApplyBody(dino, avatar);
        ApplyAccessories(dino, avatar);
        return dino;
    }

    // The body is the skinned mesh whose name ends with "male" (male / female models).
    static void ApplyBody(GameObject dino, DinoAvatar avatar)
    {
        SkinnedMeshRenderer[] renderers = dino.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            if (!renderers[i].name.EndsWith("male"))
                continue;

            Material mat = renderers[i].material;
            SetColor(mat, "_ColorBase", avatar.col_main);
            SetColor(mat, "_ColorA", avatar.col_a);
            SetColor(mat, "_ColorB", avatar.col_b);
            SetColor(mat, "_ColorHighlight", avatar.col_hl);

            SetColor(mat, "_DecalColorA", avatar.col_decal_a);
            mat.SetTexture("_DecalTexA", LoadTexture(avatar.tex_decal_a));

            SetColor(mat, "_EffectTint", avatar.eff_col);
            mat.SetTexture("_EffectTex", LoadTexture(avatar.eff_tex));
            mat.SetTexture("_EffectMaskTex", LoadTexture(avatar.eff_mask));
            mat.SetFloat("_EffectWaveRange", avatar.eff_wave_coe);
            mat.SetFloat("_EffectWaveSpd", avatar.eff_wave_spd);
            Vector2 tiling = StrToVector2(avatar.eff_tiling, '|');
            Vector2 flow = StrToVector2(avatar.eff_flow, '|');
            mat.SetVector("_EffTiling", new Vector4(tiling.x, tiling.y, flow.x, flow.y));
            return;
        }
    }

    // dino_accessory[i] = "resource path|#main|#a|#b|#highlight"; an empty path means no accessory on that part.
    static void ApplyAccessories(GameObject dino, DinoAvatar avatar)
    {
        if (avatar.dino_accessory == null)
            return;
        for (int i = 0; i < avatar.dino_accessory.Length && i < s_accessoryLinks.Length; i++)
        {
            string acc = avatar.dino_accessory[i];
            if (string.IsNullOrEmpty(acc))
                continue;
            string[] parts = acc.Split('|');
            if (string.IsNullOrEmpty(parts[0]))
                continue;
            Transform link = Utility.FindChildByName(dino.transform, s_accessoryLinks[i]);
            if (link == null)
                continue;
            GameObject accPrefab = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.Load(parts[0]) as GameObject;
            if (accPrefab == null)
            {
                Utility.LogWarning(parts[0] + " not find");
                continue;
            }
            GameObject accObj = GameObject.Instantiate(accPrefab) as GameObject;
            accObj.transform.SetParent(link);
            accObj.transform.localPosition = Vector3.zero;
            accObj.transform.localRotation = Quaternion.identity;
            accObj.transform.localScale = Vector3.one;

            if (parts.Length > 4)
            {
                Renderer renderer = accObj.GetComponentInChildren<Renderer>();
                if (renderer != null)
                {
                    Material mat = renderer.material;
                    SetColor(mat, "_ColorBase", parts[1]);
                    SetColor(mat, "_ColorA", parts[2]);
                    SetColor(mat, "_ColorB", parts[3]);
                    SetColor(mat, "_ColorHighlight", parts[4]);
                }
            }
        }
    }

    // Colours are "#RRGGBBAA"; an empty one leaves the prefab's colour.
    static void SetColor(Material mat, string property, string html)
    {
        Color col;
        if (!string.IsNullOrEmpty(html) && ColorUtility.TryParseHtmlString(html, out col))
            mat.SetColor(property, col);
    }

    // An empty path is "none" (DinoAssembly's empty list entry): no decal / effect texture.
    static Texture LoadTexture(string path)
    {
        if (string.IsNullOrEmpty(path))
            return null;
        return SingletonMonoBehaviour<ResourceCacheMgr>.Instance.Load(path) as Texture;
    }
}
