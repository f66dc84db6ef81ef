using UnityEngine;

/// <summary>
/// One cell of an explore map's grid (the children of the map root's "biome" node): its grid position and the map data
/// DynamicMapBuilder fills in, read at runtime by GOISys (spawners, bubbles, navigation), SimpleAStar and BuildOceanSkirt.
/// </summary>
public class MapCellInfo : MonoBehaviour
{
    public int x;
    public int z;

    /// <summary>Biome name ("ocean" for sea cells).</summary>
    public string biome;

    /// <summary>Connected walkable region id; -1 for cells outside every region.</summary>
    public int zone;

    public bool is_walkable;
    public bool is_nav;
    public bool is_grass;

    public bool is_collider;
    /// <summary>A collider cell with at least one non-collider neighbour.</summary>
    public bool real_collider;

    /// <summary>A cell covered by foliage; foliage_x/foliage_z give the foliage's size and direction in cells.</summary>
    public bool is_foliage;
    public int foliage_x;
    public int foliage_z;

    /// <summary>Weight of the cell when bubbles are placed.</summary>
    public int moisture;
    /// <summary>-1 no bubble possible, 0 unused, 1 chosen for a bubble.</summary>
    public int moisture_for_bubble_state;
    public bool is_bubble;
    /// <summary>Size of the bubble pattern placed here, "WxH".</summary>
    public string bubble_type;

    /// <summary>mapSpawner id of the spawner on this cell (0 none, negative when frozen by its chance roll).</summary>
    public int spawner_id;
    /// <summary>mapSpawnerProb id deciding whether the spawner is active.</summary>
    public int spawner_chanceId;
}
