/*
 * Moves an animal toward requested positions, trying a straight line first and switching to grid
 * path finding when a box ahead hits walls, ground or destructibles. AnimalMoveProxyHelper passes
 * moves on to a RigidMovementCtrl. MoveProxy.Update has to run every frame to detect arrival at
 * each waypoint and to poll for obstacles. Path requests go to GOISys, and FindPathByGOI consumes
 * a path only while a request is pending. Obstacle checks pause during that time, and blocked
 * retries back off and stop the move after five.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimalMoveProxyHelper : IMoveProxyHelper
{
    Transform trans;
    RigidMovementCtrl rigid;

    public AnimalMoveProxyHelper(Transform t, RigidMovementCtrl r)
    {
        trans = t;
        rigid = r;
    }

    public Transform GetTransform()
    {
        return trans;
    }

    public void MoveToPos(Vector3 pos)
    {
        rigid.SetTargetPos(pos);
    }

    public bool HasReachTarget()
    {
        return rigid.HasReachTarget();
    }

    public bool IsRotating()
    {
        return rigid.IsRotating();
    }

    public void Stop()
    {
        rigid.StopMoving();
    }
}

public class MoveProxy
{
    // 控制器
    bool finishMove = true;
    /// <summary>
    /// finalPos is the requested destination and realPos is the waypoint currently handed to the
    /// helper; isFinalPos tells which of the two is being walked.
    /// </summary>
    Vector3 finalPos = Vector3.zero;
    Vector3 realPos = Vector3.zero;
    bool isFinalPos = true;
    List<KeyValuePair<int, int>> pathList = new List<KeyValuePair<int, int>>();
    bool isPathFindingMoving;
    bool isWaitingPathFinding;

    // 寻路失败重试机制
    int maxFailCount = 5;
    /// <summary>
    /// After retry n, the next one waits (n-1)*0.5 s, so the gaps run 0, 0.5, 1 and 1.5 s; the
    /// sixth blocked check stops the move and resets the count.
    /// </summary>
    float failWaitTimeBase = 0.5f;
    int curFailCount;
    float nextTryTime;

    // 外部封装
    IMoveProxyHelper helper;
    int layerMask;

    public void Init(IMoveProxyHelper h)
    {
        helper = h;
        layerMask = LayerMask.GetMask(new string[] { "Wall", "Ground", "Destructible" });
    }

    public void Update()
    {
        CheckReachTarget();
        CheckMove();
    }

    public void Stop()
    {
        finishMove = true;
        isPathFindingMoving = false;
        isWaitingPathFinding = false;
        helper.Stop();
    }

    public void MoveRequest(Vector3 pos)
    {
        if (finishMove)
        {
            MoveDirectToPos(pos, true);
        }
        else
        {
            if (isPathFindingMoving)
            {
                // 目标格子判定
                int oldgx, oldgy;
                // finalPos still holds the previous target here, so a new path is requested only
                // when the target moves into another grid cell.
                GOISys.Instance.GetGridByPos(finalPos, out oldgx, out oldgy);
                int curgx, curgy;
                GOISys.Instance.GetGridByPos(pos, out curgx, out curgy);

                if (oldgx != curgx || oldgy != curgy)
                {
                    RequestFindPath();
                }
            }
            else
            {
                MoveDirectToPos(pos, true);
            }
        }

        // This is set after the grid comparison, so a pending path request is later computed
        // toward the updated target.
        finalPos = pos;
        finishMove = false;
    }

    public bool HasReachTarget()
    {
        return finishMove;
    }

    public bool IsRotating()
    {
        return helper.IsRotating();
    }

    void MoveDirectToPos(Vector3 pos, bool final = false)
    {
        isFinalPos = final;
        if (final)
        {
            finalPos = pos;
            isPathFindingMoving = false;
            isWaitingPathFinding = false;
        }
        realPos = pos;
        helper.MoveToPos(pos);
    }

    void MoveToNextPathPos()
    {
        // The last grid cell is skipped in favour of the exact finalPos.
        if (pathList.Count <= 1)
        {
            MoveDirectToPos(finalPos, true);
        }
        else
        {
            KeyValuePair<int, int> nextGridPos = pathList[0];
            Vector3 nextPos = GOISys.Instance.GetPosByGrid(nextGridPos.Key, nextGridPos.Value);
            pathList.RemoveAt(0);
            MoveDirectToPos(nextPos);
        }
    }

    void CheckReachTarget()
    {
        if (finishMove)
            return;

        if (!helper.HasReachTarget())
            return;

        if (isFinalPos)
        {
            Stop();
        }
        else
        {
            MoveToNextPathPos();
        }
    }

    bool CheckObstacle()
    {
        // The box is tested only on odd frames; even frames report clear without resetting the
        // fail count.
        if (Time.frameCount % 2 == 0)
            return false;
        Vector3 pos = helper.GetTransform().position;
        // The box has unit half extents and is centred one unit up and two units ahead; triggers
        // are ignored.
        if (Physics.CheckBox(pos + Vector3.up + helper.GetTransform().forward * 2f, Vector3.one, Quaternion.identity, layerMask, QueryTriggerInteraction.Ignore))
        {
            return true;
        }
        _ResetObstacleFail();
        return false;
    }

    bool _CheckObstacleFail()
    {
        if (Time.realtimeSinceStartup < nextTryTime)
            return false;
        curFailCount++;
        if (curFailCount > maxFailCount)
        {
            Stop();
            _ResetObstacleFail();
            return false;
        }
        nextTryTime = Time.realtimeSinceStartup + ((curFailCount - 1) * failWaitTimeBase);
        return true;
    }

    void _ResetObstacleFail()
    {
        if (curFailCount > 0)
        {
            nextTryTime = 0;
            curFailCount = 0;
        }
    }

    void CheckMove()
    {
        if (finishMove)
            return;

        if (isWaitingPathFinding)
            return;

        if (CheckObstacle())
        {
            if (_CheckObstacleFail())
                RequestFindPath();
        }
    }

    void RequestFindPath()
    {
        if (isWaitingPathFinding)
            return;
        GOISys.Instance.FindPathRequest(this);
        isWaitingPathFinding = true;
    }

    public void FindPathByGOI()
    {
        if (!isWaitingPathFinding)
            return;
        isWaitingPathFinding = false;
        pathList.Clear();
        // The path is reversed so it runs from the animal toward finalPos; with fewer than two
        // cells, the current direct move continues unchanged.
        pathList.AddRange(GOISys.Instance.FindPath(helper.GetTransform().position, finalPos));
        pathList.Reverse();

        if (pathList.Count < 2)
            return;

        isPathFindingMoving = true;
        pathList.RemoveAt(0); // 目前我自己生成的数列从角色位置开始（和原Seeker有出入），所以自己去头目前测试效果明显更自然
        MoveToNextPathPos();
    }
}
