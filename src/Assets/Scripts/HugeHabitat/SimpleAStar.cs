/*
 * Runs A* over a 2D grid of Nodes whose walkable flags come from either grid form accepted by
 * Init, and SetWalkable can change them later. FindPath snaps both endpoints to walkable in-range
 * nodes before the search. _FindPath keeps an open list sorted by F, costs straight steps 10 and
 * diagonal steps 14, and estimates the remaining cost as 10 times the Manhattan distance. Parent,
 * F, G and H are stored on the grid's own Node objects, so each search overwrites the values left
 * by the one before. The caller gets the total cost and the cell list from goal back to start.
 */
using System.Collections.Generic;
using System;

namespace PathFinding
{
    /// <summary>
    /// Holds one grid cell and its search state. G is the cost so far, H the estimate to the goal,
    /// F their sum, and parent the step taken to reach this cell.
    /// </summary>
    public class Node
    {
        public int x, z;
        public bool walkable;

        public Node parent;
        public int F;
        public int G;
        public int H;
    }

    public class SimpleAStar
    {
        private int m_sizeX;
        private int m_sizeZ;

        Node[,] m_grid;

        public SimpleAStar() { }

        /// <summary>
        /// A cell is walkable only if it is neither a collider nor foliage.
        /// </summary>
        public void Init(int sizeX, int sizeZ, MapCellInfo[,] grid)
        {
            m_sizeX = sizeX;
            m_sizeZ = sizeZ;
            m_grid = new Node[sizeX, sizeZ];

            Utility.Log("logged");

            for (int i = 0; i < sizeX; i++)
            {
                for (int j = 0; j < sizeZ; j++)
                {
                    Node node = new Node();
                    node.x = i;
                    node.z = j;
                    node.walkable = !(grid[i, j].is_collider || grid[i,j].is_foliage);
                    m_grid[i, j] = node;
                }
            }
        }

        /// <summary>
        /// Only cells holding 0 are walkable. sizeX and sizeZ must not exceed the bounds of grid.
        /// </summary>
        public void Init(int sizeX, int sizeZ, int[,] grid)
        {
            m_sizeX = sizeX;
            m_sizeZ = sizeZ;
            m_grid = new Node[sizeX, sizeZ];

            Utility.Log("logged");

            for (int i = 0; i < sizeX; i++)
            {
                for (int j = 0; j < sizeZ; j++)
                {
                    Node node = new Node();
                    node.x = i;
                    node.z = j;
                    node.walkable = grid[i, j] == 0;
                    m_grid[i, j] = node;
                }
            }
        }

        public bool IsWalk(int x, int y)
        {
            return m_grid[x, y].walkable;
        }

        public void SetWalkable(int x,int z, bool walkable)
        {
            m_grid[x, z].walkable = walkable;
        }

        /// <summary>
        /// Returns 0 with an empty list when either endpoint is off the grid or blocked. Otherwise
        /// it returns _FindPath's result.
        /// </summary>
        public int FindPath(int x, int z, int xx, int zz, List<KeyValuePair<int, int>> retList)
        {
            Node start = GetWalkableNode(x, z);
            Node finish = GetWalkableNode(xx, zz);

            if(start == null || finish == null)
            {
                retList.Clear();
                return 0;
            }

            return _FindPath(start, finish, retList);
        }

        private int _FindPath(Node start, Node finish, List<KeyValuePair<int, int>> retList)
        {
            List<Node> open = new List<Node>();
            List<Node> closed = new List<Node>();
            // Stays -1 unless the goal is reached.
            int retCost = -1;
            int tmpC = 0;
            int tmp;
            start.parent = null;
            start.G = 0;
            open.Add(start);
            Node cur;
            Node node;
            bool bFind = false;
            // The open list is re-sorted only after a node was added or its F lowered. This leaves
            // the lowest F at index 0, with ties in no fixed order.
            bool needSort = false;
            while (open.Count > 0)
            {
                if (needSort)
                {
                    open.Sort((A, B) =>
                    {
                        return A.F.CompareTo(B.F);
                    });
                    needSort = false;
                }

                cur = open[0];

                // The goal counts as found when it reaches the front of the open list, not when it
                // is first added. If start and goal are the same cell, the search ends here on the
                // first pass with cost 0.
                if (cur.x == finish.x && cur.z == finish.z)
                {
                    bFind = true;
                    break;
                }

                open.RemoveAt(0);
                closed.Add(cur);

                List<Node> temp = GetAdjacentWalkableNode(cur);

                for (int i = 0; i < temp.Count; i++)
                {
                    node = temp[i];
                    // Contains does a linear scan of the list. Closed nodes are never reopened.
                    if (closed.Contains(node))
                        continue;

                    // A node first seen here takes cur as parent. Its G is cur.G plus 10 or 14,
                    // and H is the Manhattan distance times 10; for example, (2,3) toward (5,7)
                    // gives H = 70.
                    if (!open.Contains(node))
                    {
                        node.parent = cur;
                        if (Math.Abs(cur.x - node.x) == 1 && Math.Abs(cur.z - node.z) == 1)
                        {
                            tmpC = 14; /*斜边 = 1.4 - 10倍*/
                        }
                        else
                        {
                            tmpC = (10);
                        }
                        node.G = (cur.G + tmpC);
                        node.H = (Math.Abs(node.x - finish.x) + Math.Abs(node.z - finish.z)) * 10;
                        node.F = node.G + node.H;
                        open.Add(node);
                        needSort = true;
                    }
                    else
                    {
                        if (Math.Abs(cur.x - node.x) == 1 && Math.Abs(cur.z - node.z) == 1)
                        {
                            tmpC = 14; /*斜边 = 1.4 - 10倍*/
                        }
                        else
                        {
                            tmpC = 10;
                        }
                        // An already open node is re-parented only if going through cur is
                        // cheaper. H stays the same, so F drops by the same amount as G.
                        tmp = cur.G + tmpC;
                        if (tmp < node.G)
                        {
                            node.parent = cur;
                            node.G = tmp;
                            node.F = node.G + node.H;

                            needSort = true;
                        }
                    }
                }
            }
            // The list is cleared on every search, so an unreachable goal leaves it empty.
            retList.Clear();

            if (bFind)
            {
                // Walks the parent links from the goal back to start, whose parent is null, so the
                // goal comes first and the start last.
                retCost = finish.G;
                Node parent = finish;
                retList.Add(new KeyValuePair<int, int>(parent.x, parent.z));
                while (parent.parent != null)
                {
                    parent = parent.parent;
                    retList.Add(new KeyValuePair<int, int>(parent.x, parent.z));
                }
            }

            return retCost;
        }

        /// <summary>
        /// Adds a diagonal neighbour only when both orthogonal cells next to it are walkable, so a
        /// path never cuts a blocked corner. Neighbours are added in this order: left, up, up-left,
        /// right, up-right, down, down-right, down-left.
        /// </summary>
        private List<Node> GetAdjacentWalkableNode(Node cur)
        {
            List<Node> result = new List<Node>();
            Node diagonal;

            Node left = GetWalkableNode(cur.x - 1, cur.z);
            if (left != null)
            {
                result.Add(left);
            }

            Node up = GetWalkableNode(cur.x, cur.z + 1);
            if (up != null)
            {
                result.Add(up);
            }

            if (left != null && up != null)
            {
                diagonal = GetWalkableNode(cur.x - 1, cur.z + 1);
                if (diagonal != null)
                {
                    result.Add(diagonal);
                }
            }

            Node right = GetWalkableNode(cur.x + 1, cur.z);
            if (right != null)
            {
                result.Add(right);
            }

            if (right != null && up != null)
            {
                diagonal = GetWalkableNode(cur.x + 1, cur.z + 1);
                if (diagonal != null)
                {
                    result.Add(diagonal);
                }
            }

            Node down = GetWalkableNode(cur.x, cur.z - 1);
            if (down != null)
            {
                result.Add(down);
            }

            if (right != null && down != null)
            {
                diagonal = GetWalkableNode(cur.x + 1, cur.z - 1);
                if (diagonal != null)
                {
                    result.Add(diagonal);
                }
            }

            if (left != null && down != null)
            {
                diagonal = GetWalkableNode(cur.x - 1, cur.z - 1);
                if (diagonal != null)
                {
                    result.Add(diagonal);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null for cells outside the grid as well as for blocked cells, so callers need
        /// only a null check.
        /// </summary>
        private Node GetWalkableNode(int x, int z)
        {
            if (x < 0 || x >= m_sizeX || z < 0 || z >= m_sizeZ)
            {
                return null;
            }
            if (!m_grid[x, z].walkable)
            {
                return null;
            }
            return m_grid[x, z];
        }
    }
}
