// Stand-in for UnityEngine.AI.NavMesh, NavMeshHit, NavMeshPath and NavMeshPathStatus (Unity engine API):
// written from the game's calls. Plain: the repository bakes no navigation mesh, so the walkable area is open
// everywhere: nothing blocks a ray and every path is the straight line.
namespace UnityEngine.AI
{
    /// <summary>
    /// The enum has no PathPartial here; Unity's has it, between these two values.
    /// </summary>
    public enum NavMeshPathStatus { PathComplete = 0, PathInvalid = 2 }

    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
        public Vector3 normal { get; internal set; }
        public bool hit { get; internal set; }
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>Nothing blocks: no hit, and the hit position is the end point.</summary>
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = targetPosition };
            return false;
        }

        /// <summary>The straight path from source to target.</summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            // Unity follows the baked mesh around obstacles; here the path is always these two
            // corners.
            path.corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }
}
