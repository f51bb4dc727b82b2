// Stand-in for Unity's physics, with no simulation: colliders have world bounds, raycasts and
// overlaps test those bounds, and each frame trigger pairs get OnTriggerEnter/Stay/Exit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal virtual Bounds LocalBounds { get { return new Bounds(); } }
        public Bounds bounds { get { return Physics.WorldBounds(transform, LocalBounds); } }
        internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
    }
    public sealed class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Bounds LocalBounds { get { return new Bounds(center, size); } }
    }
    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex, inflateMesh;
        public float skinWidth;
        internal override Bounds LocalBounds { get { return sharedMesh == null ? new Bounds() : sharedMesh.bounds; } }
    }

    public sealed class ConstantForce : Behaviour { public Vector3 force, relativeForce, torque, relativeTorque; }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public sealed class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, maxAngularVelocity = 7f;
        public RigidbodyConstraints constraints;
        [NonSerialized] public Vector3 torque, force;
        /// <summary>
        /// Forces and torques only add up in the force and torque fields, and no physics step ever
        /// applies them. Unity changes the body's velocity on the next physics step.
        /// </summary>
        public void AddForce(Vector3 f) { force += f; }
        /// <summary>
        /// The ForceMode argument is ignored. In Unity it chooses between force, acceleration,
        /// impulse and velocity change.
        /// </summary>
        public void AddForce(Vector3 f, ForceMode mode) { force += f; }
        public void AddRelativeTorque(Vector3 t) { torque += t; }
        public void AddRelativeTorque(Vector3 t, ForceMode mode) { torque += t; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    [Serializable]
    public struct LayerMask
    {
        int m_Mask;
        static readonly string[] names = new string[32];
        static LayerMask()
        {
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
            names[8] = "Interactable"; names[9] = "TrackConnectors"; names[10] = "EditorPlane"; names[11] = "PieceInstance"; names[14] = "Static";
        }
        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            Matrix4x4 m = t.localToWorldMatrix;
            var b = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z);
                b.Encapsulate(m.MultiplyPoint3x4(corner));
            }
            return b;
        }

        static IEnumerable<Collider> All(int layerMask)
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.Live && (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
        /// <summary>
        /// Each collider is tested by its axis-aligned world bounds, not its real shape as in
        /// Unity, so a ray can hit the empty corners of a rotated box's bounds.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (var c in All(layerMask))
            {
                float d;
                if (c.bounds.IntersectRay(ray, out d) && d <= maxDistance && (!found || d < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
                    found = true;
                }
            }
            return found;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
        }

        /// <summary>
        /// The queryTriggerInteraction argument is ignored and triggers are always included,
        /// whereas Unity leaves them out when it is Ignore. The rotated query box is also reduced
        /// to axis-aligned bounds.
        /// </summary>
        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int mask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var q = WorldBoundsRotated(center, halfExtents, orientation);
            int n = 0;
            foreach (var c in All(mask))
            {
                if (n >= results.Length) break;
                if (c.bounds.Intersects(q)) results[n++] = c;
            }
            return n;
        }
        static Bounds WorldBoundsRotated(Vector3 center, Vector3 halfExtents, Quaternion orientation)
        {
            var b = new Bounds(center, Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(center + orientation * new Vector3((i & 1) == 0 ? -halfExtents.x : halfExtents.x, (i & 2) == 0 ? -halfExtents.y : halfExtents.y, (i & 4) == 0 ? -halfExtents.z : halfExtents.z));
            return b;
        }

        /// <summary>
        /// Pairs get trigger messages with no Rigidbody involved, whereas Unity sends them only
        /// when at least one of the two colliders has a Rigidbody.
        /// </summary>
        internal static void SendTriggers()
        {
            var colliders = Object.FindObjectsOfType<Collider>().Where(c => c.Live).ToArray();
            var bounds = colliders.Select(c => c.bounds).ToArray();
            var now = new HashSet<Tuple<Collider, Collider>>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && bounds[i].Intersects(bounds[j]))
                        now.Add(Tuple.Create(a, b));
                }
            foreach (var p in now) Send(p, touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var p in touching) if (!now.Contains(p) && p.Item1 && p.Item2) Send(p, "OnTriggerExit");
            touching = now;
        }
        static void Send(Tuple<Collider, Collider> p, string message)
        {
            if (p.Item1 && p.Item2) PlayerLoop.SendToObject(p.Item1.gameObject, message, p.Item2);
            if (p.Item1 && p.Item2) PlayerLoop.SendToObject(p.Item2.gameObject, message, p.Item1);
        }
    }
}
