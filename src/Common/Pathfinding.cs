/*
 * Static NavMesh helpers that test a straight move, clamp or shorten movement targets, and pick
 * dash end points, setting y to 0 on each position they adjust. AdjustAutoMoveTargetPosByNavMesh
 * falls back on AdjustTargetPosByNavMesh when a blocked move meets the edge at a glancing angle.
 */
using UnityEngine;
using UnityEngine.AI;

public class Pathfinding
{
    public static bool IsValidPath(Vector3 from, Vector3 to)
    {
        NavMeshHit hit;
        // NavMesh.Raycast returns true when something blocks the line, so the path counts as valid
        // only when nothing is hit.
        return (!NavMesh.Raycast(from, to, out hit, NavMesh.AllAreas));
    }

    public static void AdjustTargetPosByNavMesh(Vector3 from, ref Vector3 to)
    {       
        NavMeshPath path = new NavMeshPath();
        NavMesh.CalculatePath(from, to, NavMesh.AllAreas, path);
        if (path.status == NavMeshPathStatus.PathComplete)
        {
            if (path.corners.Length > 1)
            {
                // corners[0] is the start point, so corners[1] is the first turn and the target is
                // cut to the first straight segment.
                to = path.corners[1];
            }
            else
            {
                to = from;
            }
        }
        else
        {
            to = from;
        }

        to.y = 0f;
    }


    public static bool AdjustAutoMoveTargetPosByNavMesh(Vector3 from, ref Vector3 to, float maxAngle)
    {
        bool ret = false;

        NavMeshHit hit;
        NavMesh.Raycast(from, to, out hit, NavMesh.AllAreas);
        if (hit.hit)
        {
            Vector3 dirFrom2To = (to - from);
            float angle = Vector3.Angle(dirFrom2To, -hit.normal);
            // Below 45 degrees the move heads nearly straight into the edge, so it is cancelled
            // and false is returned.
            if (angle < 45f)
            {
                to = from;
            }
            else
            {
                AdjustTargetPosByNavMesh(from, ref to);
                ret = true;
            }
        }
        else
        {
            ret = true;
        }

        to.y = 0f;
        return ret;
    }



    public static Vector3 GetDashPos(Vector3 fromPos, Vector3 toPos)
    {
        NavMeshHit hit;
        if (NavMesh.Raycast(fromPos, toPos, out hit, NavMesh.AllAreas))
        {
            Vector3 dirToTo = (fromPos - toPos);
            // Steps back 1.2 units from the hit point toward fromPos so the dash stops short of
            // the edge.
            Vector3 adjustedPos = hit.position + dirToTo.normalized * 1.2f;
            adjustedPos.y = 0f;
            return adjustedPos;
        }
        else
        {
            return toPos;
        }
    }


}
