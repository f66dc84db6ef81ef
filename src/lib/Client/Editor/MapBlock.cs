using UnityEngine;

/// <summary>
/// A map building block prefab (logic_grass, logic_collider, ...); DynamicMapBuilder finds blocks by their object name.
/// </summary>
public class MapBlock : MonoBehaviour
{
}
