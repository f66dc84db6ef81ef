/*
 * Maps a habitat's world area onto a grid where 0 marks a free cell and any other value a blocked
 * one, and keeps a SimpleAStar copy of that grid in step. Init must run first to store the grid
 * and its world origin. InitPathFinder then builds the search grid; until it runs, SetCellType
 * changes only the raw grid, and FindPath and IsWalk cannot be used. FindPath turns world points
 * into cells, runs the search and thins the returned path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PathFinding;

public class HugeHabitatTopographicInfo : Singleton<HugeHabitatTopographicInfo>
{
    int xRatio;
    int yRatio;
    Vector2 LUPoint;
    Vector2 RDPoint;
    int[,] cellData;
    System.Random random;

    SimpleAStar pathFinder;
    public void Init(int[,] data, int xr, int yr, Vector3 lu, Vector3 rd)
    {
        // Cells are 2 world units on each axis; GetWorldPosition and FindPath both scale by these
        // values.
        xRatio = 2;
        yRatio = 2;

        LUPoint = new Vector2(lu.x, lu.z);
        RDPoint = new Vector2(rd.x, rd.z);

        cellData = data;

        random = new System.Random((int)(Time.time * 1000));
    }

    public void InitPathFinder()
    {
        pathFinder = new SimpleAStar();
        pathFinder.Init(cellData.GetLength(0), cellData.GetLength(1), cellData);
    }

    public List<Vector3> GetEntrances(int num)
    {
        List<Vector3> entrances = new List<Vector3>();
        // Draws random cells until num free ones are found, so the same cell can be returned more
        // than once.
        while (entrances.Count < num)
        {
            int x = random.Next(0, cellData.GetLength(0));
            int z = random.Next(0, cellData.GetLength(1));
            if (cellData[x, z] == 0)
            {
                entrances.Add(GetWorldPosition(x, z));
            }
        }

        return entrances;
    }

    public Vector3 GetWorldPosition(int x, int y)
    {
        // Cell (3, 5) with LUPoint (-100, -100) maps to (-94, 24, -90); the height is always 24.
        return new Vector3((float)LUPoint.x + (float)xRatio * x, 24f, (float)LUPoint.y + (float)yRatio * y);
    }

    public void SetCellType(string name, int cell_X, int cell_Z, Farmland.CellType ct)
    {
        if (SingletonMonoBehaviour<Core>.Instance.m_editorMode)
            return;
        // Parts 1 and 2 of the '_'-separated name are block indices of 100 cells, shifted by half
        // the origin. For "a_1_2" with LUPoint.x -200, x = 100 + 100 + cell_X.
        string[] strs = name.Split('_');
        int x = int.Parse(strs[1]) * 100 - (int)LUPoint.x / 2 + cell_X;
        int y = int.Parse(strs[2]) * 100 - (int)LUPoint.y / 2 + cell_Z;
        if (ct == Farmland.CellType.free)
        {
            cellData[x, y] = 0;
            if (pathFinder != null)
            {
                pathFinder.SetWalkable(x, y, true);
            }
        }
        else
        {
            cellData[x, y] = 1;
            if (pathFinder != null)
            {
                pathFinder.SetWalkable(x, y, false);
            }
        }
    }

    public bool FindPath(Vector3 orgin, Vector3 target, List<KeyValuePair<int, int>> path)
    {
        // Rounds each world point to the nearest cell. With LUPoint.x -100, x = -93.2 gives 6.8 /
        // 2 + 0.5 = 3.9, which truncates to cell 3.
        int xx = (int)((orgin.x - LUPoint.x) / xRatio + .5);
        int zz = (int)((orgin.z - LUPoint.y) / yRatio + .5);
        int xx2 = (int)((target.x - LUPoint.x) / xRatio + .5);
        int zz2 = (int)((target.z - LUPoint.y) / yRatio + .5);

        int cost = pathFinder.FindPath(xx, zz, xx2, zz2, path);

        // Drops a middle point when its outgoing step has the same dx/dz ratio as its incoming
        // step. Runs along x divide by zero and give equal infinities, so they collapse too. The
        // i-- re-tests the same index after a removal.
        for (int i = 0; i < path.Count - 2; i++)
        {
            float dXX = (float)(path[i + 2].Key - path[i + 1].Key) / (float)(path[i + 2].Value - path[i + 1].Value);
            float dXXX = (float)(path[i + 1].Key - path[i].Key) / (float)(path[i + 1].Value - path[i].Value);
            if (dXX == dXXX)
            {
                path.RemoveAt(i + 1);
                i--;
            }
        }
        // A cost of 0 means an endpoint was blocked or off the grid, or both ends share a cell. A
        // cost of -1 means there is no route.
        if (cost <= 0)
        {
            return false;
        }
        // The list runs from the goal back to the start, so this removes the goal's cell.
        path.RemoveAt(0);
        return true;
    }

    public bool IsWalk(int x, int y)
    {
        // Logs the raw grid value, but the answer comes from the pathfinder's grid.
        Utility.LogError(cellData[x, y]);
        return pathFinder.IsWalk(x, y);
    }
}
