/*
 * Builds a flat mesh strip (a "skirt") that runs along every border between ocean cells and in-map
 * land cells, and puts it in a given object's MeshFilter. Build copies the cells into a grid and
 * records each ocean cell's land-facing sides in edgeDict. _GenerateSkirt then walks those sides
 * as closed outlines, removing each side as it is traced. Along the way it emits straight strips
 * and rounded corner fans into the shared vertex, index and UV lists, and _UpdateMesh copies those
 * lists into the mesh and empties them. Build is the only entry point, and an instance can be
 * rebuilt because every stage clears the state it uses.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class BuildOceanSkirt
{
    /// <summary>
    /// One ocean cell that touches land: its grid coordinates and the sides still waiting to be
    /// traced.
    /// </summary>
    class Edge
    {
        public int x, z;
        /// <summary>
        /// Bitmask of DirSide flags; tracing clears bits, and a cell whose mask reaches 0 is
        /// removed from edgeDict.
        /// </summary>
        public int dir = 0;
    };

    /// <summary>
    /// Bit flags for the four sides of a cell. In grid terms east is x+1, south is z+1, west is x-1
    /// and north is z-1 (see Build). Grid z+1 maps to smaller world z, so a south side lies at
    /// central.z - halfSizeZ.
    /// </summary>
    enum DirSide
    {
        east = 1<<0,
        south = 1<<1,
        west = 1<<2,
        north = 1<<3,
    }

    /// <summary>
    /// Cells indexed [x, z], filled from Build's allBiome array.
    /// </summary>
    MapCellInfo[,] mapGrid;

    int mapSizeX;
    int mapSizeZ;

    /// <summary>
    /// Number of triangles in each rounded corner fan.
    /// </summary>
    int smoothness;

    float cellSizeX;
    float cellSizeZ;

    /// <summary>
    /// Distance the skirt reaches from the land border into the ocean cell, in world units; concave
    /// corners use twice this value.
    /// </summary>
    float width = 0;

    /// <summary>
    /// vertices and uvs grow together (every generator adds one UV per vertex), so uvs[i] always
    /// belongs to vertices[i]; indexes refer into vertices.
    /// </summary>
    List<Vector3> vertices = new List<Vector3>();
    List<Vector3> normals = new List<Vector3>();
    List<int> indexes = new List<int>();
    List<Vector2> uvs = new List<Vector2>();
    List<Color> colors = new List<Color>();

    /// <summary>
    /// World-space offset of cell (0,0); every generator adds it to the cell centre.
    /// </summary>
    Vector3 firstBlockPos = Vector3.zero;

    /// <summary>
    /// Key is x * 1000 + z, so two cells get different keys only while z stays below 1000.
    /// </summary>
    Dictionary<int, Edge> edgeDict = new Dictionary<int, Edge>();

    public BuildOceanSkirt() { 

    }

    /// <summary>
    /// Runs the whole pipeline in a fixed order: grid fill, edge collection, outline walk, mesh
    /// upload. The walk depends on edgeDict being complete before it starts, and it empties
    /// edgeDict as it goes.
    /// </summary>
    public void Build(int sizeX, int sizeZ, float _cellSizeX, float _cellSizeZ, int _smoothness, float w, MapCellInfo[] allBiome, GameObject skirt)
    {
        width = w;
        smoothness = _smoothness;

        mapSizeX = sizeX;
        mapSizeZ = sizeZ;

        cellSizeX = _cellSizeX;
        cellSizeZ = _cellSizeZ;

        // Each entry's x and z must be inside sizeX by sizeZ, and every cell needs an entry,
        // because CheckOcean reads mapGrid[x, z].biome for each cell it visits.
        mapGrid = new MapCellInfo[sizeX, sizeZ];
        for (int i = 0; i < allBiome.Length; i++)
        {
            var data = allBiome[i];
            mapGrid[data.x, data.z] = data;
        }

        // Drops edges left over from an earlier build, which would otherwise collide with the keys
        // added below.
        edgeDict.Clear();

        for (int z = 0; z < mapSizeZ; z++)
        {
            for (int x = 0; x < mapSizeX; x++)
            {
                if (!CheckOcean(x, z))
                    continue;

                // A side is marked only when the neighbour lies inside the map and is not ocean,
                // so the map border never gets a skirt. Example: land at x+1 and z-1 gives
                // east|north = 1 | 8 = 9.
                int dir = 0;
                if (!CheckOutOfMapBorder(x + 1, z) && !CheckOcean(x + 1, z))
                    dir |= (int)DirSide.east;
                if (!CheckOutOfMapBorder(x, z + 1) && !CheckOcean(x, z + 1))
                    dir |= (int)DirSide.south;
                if (!CheckOutOfMapBorder(x - 1, z) && !CheckOcean(x - 1, z))
                    dir |= (int)DirSide.west;
                if (!CheckOutOfMapBorder(x, z - 1) && !CheckOcean(x, z - 1))
                    dir |= (int)DirSide.north;

                // Ocean cells with no land neighbour never enter edgeDict, so the walk only visits
                // cells that have a border.
                if (dir != 0)
                {
                    Edge edge = new Edge();
                    edge.x = x;
                    edge.z = z;
                    edge.dir = dir;
                    edgeDict.Add(x * 1000 + z, edge);
                }
            }
        }

        // The walk reads edgeDict and fills the lists; _UpdateMesh must run after it so it has
        // data to upload.
        _GenerateSkirt();

        _UpdateMesh(skirt);
    }

    /// <summary>
    /// True when (x, z) is outside the grid. Build calls it before CheckOcean so that neighbours
    /// past the edge are never read from mapGrid.
    /// </summary>
    private bool CheckOutOfMapBorder(int x, int z)
    {
        if (x < 0 || x >= mapSizeX || z < 0 || z >= mapSizeZ)
            return true;

        return false;
    }

    /// <summary>
    /// A cell counts as ocean only when its biome string equals "ocean"; string.Compare here is
    /// case-sensitive.
    /// </summary>
    private bool CheckOcean(int x, int z)
    {
        return string.Compare(mapGrid[x,z].biome, "ocean") == 0;
    }


    /// <summary>
    /// Reuses the object's shared mesh, or creates and assigns one when it has none, and then
    /// empties the generator lists for the next build.
    /// </summary>
    void _UpdateMesh(GameObject skirt)
    {
        Mesh mesh = skirt.GetComponent<MeshFilter>().sharedMesh;
        if (mesh == null)
        {
            mesh = new Mesh();
            skirt.GetComponent<MeshFilter>().sharedMesh = mesh;
        }

        // Clearing first removes the old triangles, so none of them can refer to vertices beyond
        // the new vertex count.
        mesh.Clear();

        // With no edges the mesh stays cleared and empty.
        if (vertices.Count > 0)
        {
            // Vertices are set before triangles because Unity checks triangle indices against the
            // current vertex count.
            mesh.SetVertices(vertices);
            mesh.SetTriangles(indexes, 0);
            mesh.SetNormals(normals);
            mesh.SetUVs(0, uvs);
            mesh.SetColors(colors);
        }

        vertices.Clear();
        normals.Clear();
        indexes.Clear();
        uvs.Clear();
        colors.Clear();
    }

    /// <summary>
    /// Traces land borders as closed outlines. Each step handles one side of one cell: it emits a
    /// strip shaped by the corners at its two ends, then moves straight to the next cell, turns a
    /// concave corner in place, or wraps a convex corner into a diagonal neighbour. When the walk
    /// gets back to its starting cell it starts a new outline from whatever edges remain, until
    /// edgeDict is empty.
    /// </summary>
    void _GenerateSkirt()
    {
        vertices.Clear();
        normals.Clear();
        indexes.Clear();
        uvs.Clear();
        colors.Clear();

        // No border anywhere: leave the lists empty so _UpdateMesh uploads nothing.
        if (edgeDict.Count < 1)
            return;

        // The start is whichever entry First() yields, and its highest remaining side bit is the
        // first side to trace.
        var topEdge = edgeDict.First();
        int curX = topEdge.Value.x;
        int curZ = topEdge.Value.z;
        DirSide curDir = (DirSide)SelectDefaultDir(topEdge.Value.dir);

        int firstX = topEdge.Value.x;
        int firstZ = topEdge.Value.z;
        // The start cell and side are kept so the walk can tell when an outline has closed.
        DirSide firstDir = curDir;

        // -1 matches no real cell, so the first step of an outline is never taken for a turn in
        // place.
        int preX = -1;
        int preZ = -1;

        // Ends only when every side of every edge has been consumed.
        while (edgeDict.Count > 0)
        {
            // The start cell keeps its bits until the outline closes. The step before the last one
            // needs IsValidDir to see the start side, or the walk could never move back into it.
            if (curX != firstX || curZ != firstZ)
            {
                //upper levl is refer to lower one.
                //so we shouldn't remove lower level when it reached to, since it might be refer.
                Edge cur = edgeDict[curX * 1000 + curZ];
                // Removing the side being traced now keeps later lookups from treating it as
                // untraced and prevents it from starting another outline.
                cur.dir &= ~((int)curDir);
                if (cur.dir == 0)
                    edgeDict.Remove(curX * 1000 + curZ);
            }

            // upperLevelIsRefer: a concave corner sits at the start of this side. isCurDirValid: a
            // concave corner sits at its end. hasStraightEdge: the next cell along carries the
            // same side. isCornerConvex: the border wraps round a land corner into the diagonal
            // cell.
            bool upperLevelIsRefer = false;
            bool isCurDirValid = false;

            bool hasStraightEdge = false;
            bool isCornerConvex = false;

            switch (curDir)
            {
                // An east side is walked toward z+1. The start is concave when the same cell has a
                // north side, or when the walk just turned here in place; in that second case the
                // north bit is already cleared, which is why pre == cur is also checked. The end
                // is concave when the cell has a south side. The other three cases rotate this
                // pattern a quarter turn each.
                case DirSide.east:
                    upperLevelIsRefer = (preX == curX && preZ == curZ) || IsValidDir(curX, curZ, DirSide.north); //up permit
                    isCurDirValid = IsValidDir(curX, curZ, DirSide.south); //cur permit

                    hasStraightEdge = IsValidDir(curX, curZ + 1, DirSide.east);
                    isCornerConvex = IsValidDir(curX + 1, curZ + 1, DirSide.north);
                    break;
                case DirSide.south:
                    upperLevelIsRefer = (preX == curX && preZ == curZ) || IsValidDir(curX, curZ, DirSide.east); //up permit
                    isCurDirValid = IsValidDir(curX, curZ, DirSide.west); //cur permit

                    hasStraightEdge = IsValidDir(curX - 1, curZ, DirSide.south);
                    isCornerConvex = IsValidDir(curX - 1, curZ + 1, DirSide.east);
                    break;
                case DirSide.west:
                    upperLevelIsRefer = (preX == curX && preZ == curZ) || IsValidDir(curX, curZ, DirSide.south); //up permit
                    isCurDirValid = IsValidDir(curX, curZ, DirSide.north); //cur permit

                    hasStraightEdge = IsValidDir(curX, curZ - 1, DirSide.west);
                    isCornerConvex = IsValidDir(curX - 1, curZ - 1, DirSide.south);
                    break;
                case DirSide.north:
                    upperLevelIsRefer = (preX == curX && preZ == curZ) || IsValidDir(curX, curZ, DirSide.west); //up permit
                    isCurDirValid = IsValidDir(curX, curZ, DirSide.east); //cur permit

                    hasStraightEdge = IsValidDir(curX + 1, curZ, DirSide.north);
                    isCornerConvex = IsValidDir(curX + 1, curZ - 1, DirSide.west);
                    break;
                default:
                    break;
            }

            // Stored before the move so the next step can tell whether it turned in place.
            preX = curX;
            preZ = curZ;

            // Picks the strip variant that shortens the ends meeting a concave corner, leaving
            // room for that corner's fan.
            if (upperLevelIsRefer && isCurDirValid)
            {
                _EdgeBetweenConcave(curX, curZ, curDir);
            }
            else if (upperLevelIsRefer)
            {
                _EdgeAfterConcave(curX, curZ, curDir);
            }
            else if (isCurDirValid)
            {
                _EdgeBeforeConcave(curX, curZ, curDir);
            }
            else
            {
                _EdgeDefault(curX, curZ, curDir);
            }

            // The two branches below cannot both apply. A concave end means the cell one step
            // ahead is land, so that cell never holds an edge.
            if (hasStraightEdge)
            {
                _GetNextStraight(ref curX, ref curZ, ref curDir);
            }
            //corner concave first check cur
            else if (isCurDirValid)
            {
                // The concave fan is emitted at the current cell, and the walk then stays in that
                // cell on its next side.
                _CornerConcave(curX, curZ, curDir);
                _GetNextConcave(ref curX, ref curZ, ref curDir);
            }
            else if (isCornerConvex)
            {
                // Convex fan first, then move diagonally. For example, east at (3,5) becomes north
                // at (4,6).
                _CornerConvex(curX, curZ, curDir);
                _GetNextConvex(ref curX, ref curZ, ref curDir);
            }
            else
            {
                // No way to continue: jump back to the start so the block below closes this
                // outline, and keep the sides already consumed.
                Utility.Log("not this path");
                curX = firstX; curZ = firstZ;
            }

            // The outline is closed, so the start side is finally consumed.
            if (curX == firstX && curZ == firstZ)
            {
                Edge first = edgeDict[curX * 1000 + curZ];
                first.dir &= ~((int)firstDir);
                if (first.dir == 0)
                    edgeDict.Remove(curX * 1000 + curZ);

                // Start the next outline from any edge still left, whether it has untouched sides
                // or leftover bits.
                if (edgeDict.Count > 0)
                {
                    topEdge = edgeDict.First();
                    curX = topEdge.Value.x;
                    curZ = topEdge.Value.z;

                    preX = -1; preZ = -1;

                    curDir = (DirSide)SelectDefaultDir(topEdge.Value.dir);

                    firstX = topEdge.Value.x;
                    firstZ = topEdge.Value.z;
                    firstDir = curDir;
                }                
            }
        }
    }

    /// <summary>
    /// True when cell (x, z) is still in edgeDict and still has side d untraced. Cells off the map
    /// or removed from edgeDict give false.
    /// </summary>
    private bool IsValidDir(int x, int z, DirSide d)
    {
        int key = x * 1000 + z;
        if (!edgeDict.ContainsKey(key))
            return false;
        else
        {
            if (ContainsDir(d, edgeDict[key].dir))
                return true;
            else
                return false;
        }
    }

    /// <summary>
    /// Returns the highest set bit of dirs. For 5 (east|west) the loop shifts three times, so the
    /// result is 1 &lt;&lt; 2 = 4 (west). Callers pass only nonzero masks, because edges with mask
    /// 0 are never stored.
    /// </summary>
    private int SelectDefaultDir(int dirs)
    {
        int count = 0;
        while (dirs != 0)
        {
            dirs >>= 1;
            count++;
        }

        return 1 << count-1;
    }

    private bool ContainsDir(DirSide d, int target)
    {
        if ((target & (int)d) != 0)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Moves one cell along the border in the direction that side is walked: east toward z+1, south
    /// toward x-1, west toward z-1, north toward x+1.
    /// </summary>
    private void _GetNextStraight(ref int x, ref int z, ref DirSide dir)
    {
        switch (dir)
        {
            case DirSide.east:
                z++;
                break;
            case DirSide.south:
                x--;
                break;
            case DirSide.west:
                z--;
                break;
            case DirSide.north:
                x++;
                break;
        }
    }

    /// <summary>
    /// A concave turn keeps the cell and moves to the next side clockwise in walk order.
    /// Coordinates are unchanged, which is what the pre == cur test in _GenerateSkirt detects.
    /// </summary>
    private void _GetNextConcave(ref int x, ref int z, ref DirSide dir)
    {
        switch (dir)
        {
            case DirSide.east:
                dir = DirSide.south;
                break;
            case DirSide.south:
                dir = DirSide.west;
                break;
            case DirSide.west:
                dir = DirSide.north;
                break;
            case DirSide.north:
                dir = DirSide.east;
                break;
        }
    }

    /// <summary>
    /// A convex turn steps to the diagonal ocean cell that wraps round the land corner and switches
    /// to the side of that cell facing the same land.
    /// </summary>
    private void _GetNextConvex(ref int x, ref int z, ref DirSide dir)
    {
        switch (dir)
        {
            case DirSide.east:
                x++; z++;
                dir = DirSide.north;
                break;
            case DirSide.south:
                x--; z++;
                dir = DirSide.east;
                break;
            case DirSide.west:
                x--; z--;
                dir = DirSide.south;
                break;
            case DirSide.north:
                x++; z--;
                dir = DirSide.west;
                break;
        }
    }

    /// <summary>
    /// Emits a full-length strip for one side: two vertices on the cell border and two moved width
    /// inward, forming one quad of two triangles.
    /// </summary>
    private void _EdgeDefault(int x, int z, DirSide dir)
    {
        int current = vertices.Count;
        // Grid z grows toward negative world z, hence the subtraction.
        Vector3 central = new Vector3(firstBlockPos.x + cellSizeX * x, 0, firstBlockPos.z - cellSizeZ * z);
        float halfSizeX = cellSizeX * .5f;
        float halfSizeZ = cellSizeZ * .5f;

        switch (dir)
        {
            // Order is outer start, inner start, outer end, inner end along the walk, and the
            // triangles and UVs below depend on that order.
            case DirSide.east:
                vertices.Add(new Vector3(central.x + halfSizeX, 0, central.z + halfSizeZ));
                vertices.Add(new Vector3(central.x + halfSizeX - width, 0, central.z + halfSizeZ));
                vertices.Add(new Vector3(central.x + halfSizeX, 0, central.z - halfSizeZ));
                vertices.Add(new Vector3(central.x + halfSizeX - width, 0, central.z - halfSizeZ));
                break;
            case DirSide.south:
                vertices.Add(new Vector3(central.x + halfSizeX, 0, central.z - halfSizeZ));
                vertices.Add(new Vector3(central.x + halfSizeX, 0, central.z - halfSizeZ + width));
                vertices.Add(new Vector3(central.x - halfSizeX, 0, central.z - halfSizeZ));
                vertices.Add(new Vector3(central.x - halfSizeX, 0, central.z - halfSizeZ + width));
                break;
            case DirSide.west:
                vertices.Add(new Vector3(central.x - halfSizeX, 0, central.z - halfSizeZ));
                vertices.Add(new Vector3(central.x - halfSizeX + width, 0, central.z - halfSizeZ));
                vertices.Add(new Vector3(central.x - halfSizeX, 0, central.z + halfSizeZ));
                vertices.Add(new Vector3(central.x - halfSizeX + width, 0, central.z + halfSizeZ));
                break;
            case DirSide.north:
                vertices.Add(new Vector3(central.x - halfSizeX, 0, central.z + halfSizeZ));
                vertices.Add(new Vector3(central.x - halfSizeX, 0, central.z + halfSizeZ - width));
                vertices.Add(new Vector3(central.x + halfSizeX, 0, central.z + halfSizeZ));
                vertices.Add(new Vector3(central.x + halfSizeX, 0, central.z + halfSizeZ - width));
                break;
        }

        // Triangles (0,2,1) and (1,2,3) split the quad along its outer-end to inner-start
        // diagonal.
        indexes.Add(current);
        indexes.Add(current + 2);
        indexes.Add(current + 1);

        indexes.Add(current + 1);
        indexes.Add(current + 2);
        indexes.Add(current + 3);

        // u runs along the border (0 at start, 1 at end) and v across it (0 on the land border, 1
        // at the inner edge).
        uvs.Add(new Vector2(0, 0));
        uvs.Add(new Vector2(0, 1));
        uvs.Add(new Vector2(1, 0));
        uvs.Add(new Vector2(1, 1));
    }
    /// <summary>
    /// Like _EdgeDefault, but the inner end vertex is pulled back by 2 * width so it meets the
    /// first arc point of the concave fan that follows.
    /// </summary>
    private void _EdgeBeforeConcave(int x, int z, DirSide dir)
    {
        int current = vertices.Count;
        Vector3 central = new Vector3(firstBlockPos.x + cellSizeX * x, 0, firstBlockPos.z - cellSizeZ * z);
        float halfSizeX = cellSizeX * .5f;
        float halfSizeZ = cellSizeZ * .5f;

        switch (dir)
        {
            case DirSide.east:
                vertices.Add(new Vector3(central.x + halfSizeX, 0, central.z + halfSizeZ));
                vertices.Add(new Vector3(central.x + halfSizeX - width, 0, central.z + halfSizeZ));
                vertices.Add(new Vector3(central.x + halfSizeX, 0, central.z - halfSizeZ));
                // Equals point3 of _CornerConcave for east on the same cell: (x + h - width, z - h
                // + 2 * width).
                vertices.Add(new Vector3(central.x + halfSizeX - width, 0, central.z - halfSizeZ + width*2));
                break;
            case DirSide.south:
                vertices.Add(new Vector3(central.x + halfSizeX, 0, central.z - halfSizeZ));
                vertices.Add(new Vector3(central.x + halfSizeX, 0, central.z - halfSizeZ + width));
                vertices.Add(new Vector3(central.x - halfSizeX, 0, central.z - halfSizeZ));
                vertices.Add(new Vector3(central.x - halfSizeX + width*2, 0, central.z - halfSizeZ + width));
                break;
            case DirSide.west:
                vertices.Add(new Vector3(central.x - halfSizeX, 0, central.z - halfSizeZ));
                vertices.Add(new Vector3(central.x - halfSizeX + width, 0, central.z - halfSizeZ));
                vertices.Add(new Vector3(central.x - halfSizeX, 0, central.z + halfSizeZ));
                vertices.Add(new Vector3(central.x - halfSizeX + width, 0, central.z + halfSizeZ - width*2));
                break;
            case DirSide.north:
                vertices.Add(new Vector3(central.x - halfSizeX, 0, central.z + halfSizeZ));
                vertices.Add(new Vector3(central.x - halfSizeX, 0, central.z + halfSizeZ - width));
                vertices.Add(new Vector3(central.x + halfSizeX, 0, central.z + halfSizeZ));
                vertices.Add(new Vector3(central.x + halfSizeX - width*2, 0, central.z + halfSizeZ - width));
                break;
        }

        indexes.Add(current);
        indexes.Add(current + 2);
        indexes.Add(current + 1);

        indexes.Add(current + 1);
        indexes.Add(current + 2);
        indexes.Add(current + 3);

        uvs.Add(new Vector2(0, 0));
        uvs.Add(new Vector2(0, 1));
        uvs.Add(new Vector2(1, 0));
        uvs.Add(new Vector2(1, 1));
    }
    /// <summary>
    /// Both inner vertices are pulled in by 2 * width, because this side has concave corners at
    /// both ends.
    /// </summary>
    private void _EdgeBetweenConcave(int x, int z, DirSide dir)
    {
        int current = vertices.Count;
        Vector3 central = new Vector3(firstBlockPos.x + cellSizeX * x, 0, firstBlockPos.z - cellSizeZ * z);
        float halfSizeX = cellSizeX * .5f;
        float halfSizeZ = cellSizeZ * .5f;

        switch (dir)
        {
            case DirSide.east:
                vertices.Add(new Vector3(central.x + halfSizeX, 0, central.z + halfSizeZ));
                vertices.Add(new Vector3(central.x + halfSizeX - width, 0, central.z + halfSizeZ - width*2));
                vertices.Add(new Vector3(central.x + halfSizeX, 0, central.z - halfSizeZ));
                vertices.Add(new Vector3(central.x + halfSizeX - width, 0, central.z - halfSizeZ + width*2));
                break;
            case DirSide.south:
                vertices.Add(new Vector3(central.x + halfSizeX, 0, central.z - halfSizeZ));
                vertices.Add(new Vector3(central.x + halfSizeX - width*2, 0, central.z - halfSizeZ + width));
                vertices.Add(new Vector3(central.x - halfSizeX, 0, central.z - halfSizeZ));
                vertices.Add(new Vector3(central.x - halfSizeX + width*2, 0, central.z - halfSizeZ + width));
                break;
            case DirSide.west:
                vertices.Add(new Vector3(central.x - halfSizeX, 0, central.z - halfSizeZ));
                vertices.Add(new Vector3(central.x - halfSizeX + width, 0, central.z - halfSizeZ + width * 2));
                vertices.Add(new Vector3(central.x - halfSizeX, 0, central.z + halfSizeZ));
                vertices.Add(new Vector3(central.x - halfSizeX + width, 0, central.z + halfSizeZ - width * 2));
                break;
            case DirSide.north:
                vertices.Add(new Vector3(central.x - halfSizeX, 0, central.z + halfSizeZ));
                vertices.Add(new Vector3(central.x - halfSizeX + width*2, 0, central.z + halfSizeZ - width));
                vertices.Add(new Vector3(central.x + halfSizeX, 0, central.z + halfSizeZ));
                vertices.Add(new Vector3(central.x + halfSizeX - width*2, 0, central.z + halfSizeZ - width));
                break;
        }

        indexes.Add(current);
        indexes.Add(current + 2);
        indexes.Add(current + 1);

        indexes.Add(current + 1);
        indexes.Add(current + 2);
        indexes.Add(current + 3);

        uvs.Add(new Vector2(0, 0));
        uvs.Add(new Vector2(0, 1));
        uvs.Add(new Vector2(1, 0));
        uvs.Add(new Vector2(1, 1));
    }
    /// <summary>
    /// Only the inner start vertex is pulled back by 2 * width, matching the end of the concave fan
    /// emitted on the previous side.
    /// </summary>
    private void _EdgeAfterConcave(int x, int z, DirSide dir)
    {
        int current = vertices.Count;
        Vector3 central = new Vector3(firstBlockPos.x + cellSizeX * x, 0, firstBlockPos.z - cellSizeZ * z);
        float halfSizeX = cellSizeX * .5f;
        float halfSizeZ = cellSizeZ * .5f;

        switch (dir)
        {
            case DirSide.east:
                vertices.Add(new Vector3(central.x + halfSizeX, 0, central.z + halfSizeZ));
                // Equals point4 of a north concave fan on the same cell, so the strip and the fan
                // share this position.
                vertices.Add(new Vector3(central.x + halfSizeX - width, 0, central.z + halfSizeZ - width*2));
                vertices.Add(new Vector3(central.x + halfSizeX, 0, central.z - halfSizeZ));
                vertices.Add(new Vector3(central.x + halfSizeX - width, 0, central.z - halfSizeZ));
                break;
            case DirSide.south:
                vertices.Add(new Vector3(central.x + halfSizeX, 0, central.z - halfSizeZ));
                vertices.Add(new Vector3(central.x + halfSizeX - width*2, 0, central.z - halfSizeZ + width));
                vertices.Add(new Vector3(central.x - halfSizeX, 0, central.z - halfSizeZ));
                vertices.Add(new Vector3(central.x - halfSizeX, 0, central.z - halfSizeZ + width));
                break;
            case DirSide.west:
                vertices.Add(new Vector3(central.x - halfSizeX, 0, central.z - halfSizeZ));
                vertices.Add(new Vector3(central.x - halfSizeX + width, 0, central.z - halfSizeZ + width*2));
                vertices.Add(new Vector3(central.x - halfSizeX, 0, central.z + halfSizeZ));
                vertices.Add(new Vector3(central.x - halfSizeX + width, 0, central.z + halfSizeZ));
                break;
            case DirSide.north:
                vertices.Add(new Vector3(central.x - halfSizeX, 0, central.z + halfSizeZ));
                vertices.Add(new Vector3(central.x - halfSizeX + width*2, 0, central.z + halfSizeZ - width));
                vertices.Add(new Vector3(central.x + halfSizeX, 0, central.z + halfSizeZ));
                vertices.Add(new Vector3(central.x + halfSizeX, 0, central.z + halfSizeZ - width));
                break;
        }

        indexes.Add(current);
        indexes.Add(current + 2);
        indexes.Add(current + 1);

        indexes.Add(current + 1);
        indexes.Add(current + 2);
        indexes.Add(current + 3);

        uvs.Add(new Vector2(0, 0));
        uvs.Add(new Vector2(0, 1));
        uvs.Add(new Vector2(1, 0));
        uvs.Add(new Vector2(1, 1));
    }
    /// <summary>
    /// Emits a quarter-circle fan of radius width around the land corner point1, joining the strip
    /// that ends here to the strip on the diagonal cell.
    /// </summary>
    private void _CornerConvex(int x, int z, DirSide dir)
    {
        int current = vertices.Count;

        Vector3 central = new Vector3(firstBlockPos.x + cellSizeX * x, 0, firstBlockPos.z - cellSizeZ * z);
        float halfSizeX = cellSizeX * .5f;
        float halfSizeZ = cellSizeZ * .5f;

        Vector3 point1 = Vector3.zero;
        Vector3 point2 = Vector3.zero;
        Vector3 point3 = Vector3.zero;
        float fromAngle = 0;

        #region get Points
        switch (dir)
        {
            case DirSide.east:
                fromAngle = 180;
                // East case: point1 is the cell's border corner at its south end. point2 (angle
                // 180) equals the inner end of this cell's east strip, and point3 (angle 270)
                // equals the inner start of the north strip of cell (x+1, z+1).
                point1 = new Vector3(central.x + halfSizeX, 0, central.z - halfSizeZ);
                point2 = new Vector3(central.x + halfSizeX - width, 0, central.z - halfSizeZ);
                point3 = new Vector3(central.x + halfSizeX, 0, central.z - halfSizeZ - width);
                break;
            case DirSide.south:
                fromAngle = 90;
                point1 = new Vector3(central.x - halfSizeX, 0, central.z - halfSizeZ);
                point2 = new Vector3(central.x - halfSizeX, 0, central.z - halfSizeZ + width);
                point3 = new Vector3(central.x - halfSizeX - width, 0, central.z - halfSizeZ);
                break;
            case DirSide.west:
                fromAngle = 0;
                point1 = new Vector3(central.x - halfSizeX, 0, central.z + halfSizeZ);
                point2 = new Vector3(central.x - halfSizeX + width, 0, central.z + halfSizeZ);
                point3 = new Vector3(central.x - halfSizeX, 0, central.z + halfSizeZ + width);
                break;
            case DirSide.north:
                fromAngle = -90;
                point1 = new Vector3(central.x + halfSizeX, 0, central.z + halfSizeZ);
                point2 = new Vector3(central.x + halfSizeX, 0, central.z + halfSizeZ - width);
                point3 = new Vector3(central.x + halfSizeX + width, 0, central.z + halfSizeZ);
                break;
        }
        #endregion

        // The arc runs from fromAngle to fromAngle + 90 in smoothness steps. With smoothness 0 the
        // loop adds only point2 and no triangle, so the infinite step is never used.
        var deltaAngle = 90f / smoothness;
        var curAngle = 0f;

        vertices.Add(point1);
        uvs.Add(new Vector2(0, 0));

        // Adds smoothness + 1 rim vertices after point1, so the fan has smoothness + 2 vertices
        // and smoothness triangles.
        for (int i = 0; i <= smoothness; i++)
        {
            curAngle = (fromAngle + deltaAngle * i) * Mathf.Deg2Rad;

            // The ends use the exact strip vertices instead of cos/sin values, so seams line up
            // with no rounding gap.
            if (i == 0)
            {
                vertices.Add(point2);
            }
            else if (i == smoothness)
            {
                vertices.Add(point3);
            }
            else
            {
                vertices.Add(new Vector3(point1.x + width * Mathf.Cos(curAngle), 0, point1.z + width * Mathf.Sin(curAngle)));
            }

            uvs.Add(new Vector2(0, 1));

            // Triangle i joins the centre with rim vertices i-1 and i. With smoothness 3 these are
            // (c, c+2, c+1), (c, c+3, c+2) and (c, c+4, c+3).
            if (i > 0)
            {
                indexes.Add(current);
                indexes.Add(current + 1 + i);
                indexes.Add(current + i);
            }
        }
    }
    /// <summary>
    /// Emits the fan for an inside corner. The rim is a quarter circle of radius width centred at
    /// point2, 2 * width in from both borders, and the fan centre is the outer corner point1.
    /// </summary>
    private void _CornerConcave(int x, int z, DirSide dir)
    {
        int current = vertices.Count;

        Vector3 central = new Vector3(firstBlockPos.x + cellSizeX * x, 0, firstBlockPos.z - cellSizeZ * z);
        float halfSizeX = cellSizeX * .5f;
        float halfSizeZ = cellSizeZ * .5f;

        Vector3 point1 = Vector3.zero;
        Vector3 point2 = Vector3.zero;
        Vector3 point3 = Vector3.zero;
        Vector3 point4 = Vector3.zero;

        float fromAngle = 0;

        #region get Points
        switch (dir)
        {
            case DirSide.east:
                fromAngle = 0;
                // East case: point3 sits at angle 0 from point2 and is the inner end of the
                // before-concave east strip. point4 sits at angle -90 and is the inner start of
                // the after-concave south strip.
                point1 = new Vector3(central.x + halfSizeX, 0, central.z - halfSizeZ);
                point2 = new Vector3(central.x + halfSizeX - width * 2, 0, central.z - halfSizeZ + width * 2);
                point3 = new Vector3(central.x + halfSizeX - width, 0, central.z - halfSizeZ + width * 2);
                point4 = new Vector3(central.x + halfSizeX - width * 2, 0, central.z - halfSizeZ + width);
                break;
            case DirSide.south:
                fromAngle = -90;
                point1 = new Vector3(central.x - halfSizeX, 0, central.z - halfSizeZ);
                point2 = new Vector3(central.x - halfSizeX + width * 2, 0, central.z - halfSizeZ + width * 2);
                point3 = new Vector3(central.x - halfSizeX + width * 2, 0, central.z - halfSizeZ + width);
                point4 = new Vector3(central.x - halfSizeX + width, 0, central.z - halfSizeZ + width * 2);
                break;
            case DirSide.west:
                fromAngle = 180;
                point1 = new Vector3(central.x - halfSizeX, 0, central.z + halfSizeZ);
                point2 = new Vector3(central.x - halfSizeX + width * 2, 0, central.z + halfSizeZ - width * 2);
                point3 = new Vector3(central.x - halfSizeX + width, 0, central.z + halfSizeZ - width * 2);
                point4 = new Vector3(central.x - halfSizeX + width * 2, 0, central.z + halfSizeZ - width);
                break;
            case DirSide.north:
                fromAngle = 90;
                point1 = new Vector3(central.x + halfSizeX, 0, central.z + halfSizeZ);
                point2 = new Vector3(central.x + halfSizeX - width * 2, 0, central.z + halfSizeZ - width * 2);
                point3 = new Vector3(central.x + halfSizeX - width * 2, 0, central.z + halfSizeZ - width);
                point4 = new Vector3(central.x + halfSizeX - width, 0, central.z + halfSizeZ - width * 2);
                break;
        }
        #endregion

        // A negative step sweeps the rim clockwise from fromAngle to fromAngle - 90, the opposite
        // of the convex fan, so the rim runs from point3 to point4.
        var deltaAngle = -90f / smoothness;
        var curAngle = 0f;

        vertices.Add(point1);
        uvs.Add(new Vector2(0, 0));

        for (int i = 0; i <= smoothness; i++)
        {
            curAngle = (fromAngle + deltaAngle * i) * Mathf.Deg2Rad;

            if (i == 0)
            {
                vertices.Add(point3);
            }
            else if (i == smoothness)
            {
                vertices.Add(point4);
            }
            else
            {
                // Points between the ends lie on the circle of radius width around point2.
                vertices.Add(new Vector3(point2.x + width * Mathf.Cos(curAngle), 0, point2.z + width * Mathf.Sin(curAngle)));
            }

            uvs.Add(new Vector2(0, 1));

            // Uses the same index pattern as _CornerConvex: centre, rim i, rim i-1, giving
            // smoothness triangles.
            if (i > 0)
            {
                indexes.Add(current);
                indexes.Add(current + 1 + i);
                indexes.Add(current + i);
            }
        }
    }
}
