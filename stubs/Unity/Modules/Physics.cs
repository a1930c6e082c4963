// Stand-in for Unity's physics module: colliders that store their settings, RaycastHit, and trigger contacts between sphere colliders.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    /// <summary>
    /// The trigger part of the physics step (no rigid-body simulation): when two enabled sphere
    /// colliders on active objects, one of them a trigger, start to overlap, each object's
    /// behaviours get OnTriggerEnter with the other collider.
    /// </summary>
    public static class Physics
    {
        private static readonly HashSet<(SphereCollider, SphereCollider)> s_touching = new HashSet<(SphereCollider, SphereCollider)>();

        internal static void Reset() => s_touching.Clear();

        internal static void TriggerPass()
        {
            var spheres = Object.FindObjectsOfType<SphereCollider>().Where(c => c.enabled).ToArray();
            var now = new HashSet<(SphereCollider, SphereCollider)>();
            for (int i = 0; i < spheres.Length; i++)
                for (int j = i + 1; j < spheres.Length; j++)
                {
                    var (a, b) = (spheres[i], spheres[j]);
                    if (!a.isTrigger && !b.isTrigger) continue;
                    float reach = Radius(a) + Radius(b);
                    if ((Center(a) - Center(b)).sqrMagnitude > reach * reach) continue;
                    now.Add((a, b));
                    if (s_touching.Contains((a, b))) continue;
                    Enter(a.gameObject, b);
                    Enter(b.gameObject, a);
                }
            s_touching.Clear();
            s_touching.UnionWith(now);
        }

        private static Vector3 Center(SphereCollider c) => c.transform.TransformPoint(c.center);

        private static float Radius(SphereCollider c)
        {
            var s = c.transform.lossyScale;
            return c.radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }

        private static void Enter(GameObject target, Collider other)
        {
            foreach (var behaviour in target.GetComponents<MonoBehaviour>())
                if (behaviour != null && behaviour.isActiveAndEnabled)
                    UnityStandIn.Engine.Send(behaviour, "OnTriggerEnter", other);
        }
    }
}
