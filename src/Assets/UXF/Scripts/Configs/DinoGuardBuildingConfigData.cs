/*
 * Field-only record for dinosaurGuardBuilding that links a dino id to a list of building ids and a
 * prefab string; no field is marked [Key].
 */
using System.Collections.Generic;
using UnityEngine;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using DBExtension;

[Table(Table = "dinosaurGuardBuilding")]
public class DinoGuardBuildingConfigData
{
    public int dinoID;
    public List<int> guardBuildingID;
    public string guardBuildingDinoPrefab;
}
