/*
 * No overrides: every dinosaur is active and uses the base slot clicks.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Farmland.Data;


public class DinoItemHugeHabitat : DinoItemBase
{
}
