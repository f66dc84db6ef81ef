using UnityEngine;
using System.IO;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using DBExtension;

/// <summary>
/// Mỗi avatar có data khác nhau.
/// </summary>
[Table(Table = "dinosaurAvatar")]
public class DinosaurAvatarData
{
    /// <summary>
    /// Keyed by avatar id. Every visual field is per avatar.
    /// </summary>
    [Key]
    public int id;
    /// <summary>
    /// Path của model hình dáng để load lúc ở Home.
    /// </summary>
    public string modelHome;
    /// <summary>
    /// Path của model hình dáng lúc đi Map.
    /// </summary>
    public string modelOut;
    /// <summary>
    /// Path của model hình dáng lúc dino ở Huge Habitat.
    /// </summary>
    public string hugeHabitatModel;
    /// <summary>
    /// Path của model hình dáng lúc trigger QTE.
    /// </summary>
    public string qteModel;
    /// <summary>
    /// Colours, decals and effect settings are plain strings, with only the two wave values as
    /// floats.
    /// </summary>
    public string colMain;
    public string colA;
    public string colB;
    public string colHl;

    public string colDecalA;
    public string texDecalA;

    public string colDecalB;
    public string texDecalB;

    public string effCol;
    public string effTex;
    public string effMask;
    public float effWaveCoe;
    public float effWaveSpd;
    public string effTiling;
    public string effFlow;

    /// <summary>
    /// Sixteen separate slots, acc0 to acc15. A seventeenth slot needs a new field.
    /// </summary>
    public string acc0;
    public string acc1;
    public string acc2;
    public string acc3;
    public string acc4;
    public string acc5;
    public string acc6;
    public string acc7;
    public string acc8;
    public string acc9;
    public string acc10;
    public string acc11;
    public string acc12;
    public string acc13;
    public string acc14;
    public string acc15;
}
