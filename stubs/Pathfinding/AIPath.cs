// Replacement of the path-finding package: the agent that follows a path, the seeker that starts
// searches for it, and the setter of its destination. Written from their callers.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public class Seeker : MonoBehaviour
    {
        /// <summary>Searches the path at once and hands it to the agent on this object.</summary>
        public Path StartPath(Path p)
        {
            p.Search(AstarPath.active);
            GetComponent<AIPath>().Follow(p);
            return p;
        }
    }

    public class AIDestinationSetter : MonoBehaviour
    {
        public Transform target;
    }

    public class AIPath : MonoBehaviour
    {
        const float endReachedDistance = 1f;

        public bool canMove = true;
        /// <summary>Searches again twice a second toward the destination setter's target.</summary>
        public bool canSearch = true;
        public float maxSpeed = 1;
        /// <summary>Degrees a second.</summary>
        public float rotationSpeed = 360;
        public Seeker seeker;

        public bool reachedEndOfPath { get; private set; }

        List<Vector3> path;
        int waypoint;
        float lastSearch = float.MinValue;

        protected virtual void Awake()
        {
            seeker = GetComponent<Seeker>();
        }

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
            if (canSearch && Time.time - lastSearch >= 0.5f)
            {
                lastSearch = Time.time;
                Transform target = GetComponent<AIDestinationSetter>().target;
                if (target != null) seeker.StartPath(new DestinationPath { start = transform.position, end = target.position });
            }
            if (!canMove || path == null || path.Count == 0) return;
            Vector3 position = transform.position;
            while (waypoint < path.Count - 1 && Flat(path[waypoint] - position).magnitude < 0.3f) waypoint++;
            reachedEndOfPath = waypoint == path.Count - 1 && Flat(path[waypoint] - position).magnitude <= endReachedDistance;
            Vector3 way = Flat(path[waypoint] - position);
            if (way.magnitude > 0.01f)
            {
                float yaw = (float)System.Math.Atan2(way.x, way.z) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.Euler(0, Mathf.MoveTowardsAngle(transform.eulerAngles.y, yaw, rotationSpeed * Time.deltaTime), 0);
            }
            if (!reachedEndOfPath) transform.position = position + way.normalized * System.Math.Min(maxSpeed * Time.deltaTime, way.magnitude);
        }

        internal void Follow(Path p)
        {
            path = p.vectorPath;
            waypoint = 0;
            reachedEndOfPath = false;
        }

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);
    }
}
