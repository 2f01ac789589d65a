// Stand-in for part of the Unity engine: the navmesh agent. The whole plane is walkable navmesh.
namespace UnityEngine
{
    public enum NavMeshPathStatus { PathComplete, PathInvalid }

    public class NavMeshPath
    {
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public struct NavMeshHit { }

    /// <summary>
    /// Each frame an enabled agent with a path that is not stopped walks straight to its destination
    /// across the plane: it keeps its own height, as an agent stays on the navmesh.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float angularSpeed = 120;
        public float acceleration = 8;
        public Vector3 velocity;
        Vector3 destination;
        bool hasPath, stopped;

        public bool isOnNavMesh { get { return enabled; } }

        public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, onPlane) : 0; } }

        Vector3 onPlane { get { return new Vector3(destination.x, transform.position.y, destination.z); } }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }

        /// <summary>No edge lies between: the plane has none.</summary>
        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit)
        {
            hit = new NavMeshHit();
            return false;
        }

        public void Stop() { stopped = true; }

        public void Resume() { stopped = false; }

        public void ResetPath() { hasPath = false; }

        internal void Step(float step)
        {
            Vector3 toGo = onPlane - transform.position;
            if (!hasPath || stopped) velocity = Vector3.zero;
            else if (speed * step >= toGo.magnitude)
            {
                transform.position = onPlane;
                hasPath = false;
                velocity = Vector3.zero;
            }
            else
            {
                velocity = toGo.normalized * speed;
                transform.position += velocity * step;
            }
        }
    }
}
