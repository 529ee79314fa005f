// Stand-in for the engine's physics: bodies and joints record what they are told (no simulation), and a body's
// MovePosition lands at the physics step after FixedUpdate; a raycast answers with the object the host's pointer is
// over, when its layer is in the mask.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum ForceMode { Force = 0 }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public bool detectCollisions { get; set; } = true;
        public readonly List<Vector3> Forces = new List<Vector3>();
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        /// <summary>Moves the body at the next physics step, after every FixedUpdate of the frame has run.</summary>
        public void MovePosition(Vector3 target) { Moves.Add((this, target)); }
        internal static readonly List<(Rigidbody body, Vector3 target)> Moves = new List<(Rigidbody, Vector3)>();
        internal static void Step()
        {
            foreach (var move in Moves) if (!IsNull(move.body)) move.body.transform.position = move.target;
            Moves.Clear();
        }
        /// <summary>
        /// Only records the force in Forces and ignores the mode; unlike Unity, where AddForce
        /// changes the body's velocity, nothing here ever moves the body.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { Forces.Add(force); }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
    }
    public class BoxCollider : Collider { }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public float breakForce { get; set; } = float.PositiveInfinity;
    }
    public class FixedJoint : Joint { }

    public struct ContactPoint
    {
        public Vector3 point, normal;
        public Collider thisCollider, otherCollider;
    }

    public class Collision
    {
        public GameObject gameObject { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "LayerBG" };
        public static int NameToLayer(string layerName) { return System.Array.IndexOf(names, layerName); }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        /// <summary>
        /// Unlike Unity, which casts along the ray up to maxDistance, this ignores the ray's path
        /// and maxDistance, hits only the pointer's target, and reports the reversed ray direction
        /// as the normal.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            var target = Pointer.Target;
            if (target == null || !target.activeInHierarchy || (layerMask & (1 << target.layer)) == 0) return false;
            var collider = target.GetComponent<Collider>();
            if (collider == null || !collider.enabled) return false;
            var point = Pointer.WorldPoint ?? target.transform.position;
            hitInfo = new RaycastHit { point = point, collider = collider, normal = -ray.direction, distance = Vector3.Distance(ray.origin, point) };
            return true;
        }
    }
}
