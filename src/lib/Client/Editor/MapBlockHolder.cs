using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The set of map blocks DynamicMapBuilder builds explore maps from.
/// </summary>
public class MapBlockHolder : MonoBehaviour
{
    public List<MapBlock> m_blockList = new List<MapBlock>();
}
