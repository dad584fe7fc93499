// Stand-in for the Unity engine's 2D physics queries and layers: axis-aligned box colliders, raycasts
// and overlap tests, no simulation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public abstract class Collider2D : Behaviour {
        public bool isTrigger;
        public Vector2 offset;
        internal abstract Vector2 Size { get; }

        public Bounds bounds {
            get {
                var scale = transform.localScale;
                var p = transform.position;
                var center = new Vector3(p.x + offset.x * scale.x, p.y + offset.y * scale.y, p.z);
                // Only this object's local scale is applied and rotation is ignored, unlike Unity,
                // whose bounds take in parents' scale and the rotated shape.
                return new Bounds(center, new Vector3(Mathf.Abs(Size.x * scale.x), Mathf.Abs(Size.y * scale.y), 0));
            }
        }

        /// <summary>Whether the two boxes overlap in x and y.</summary>
        public bool IsTouching(Collider2D other) {
            // Overlap is tested on the current boxes at call time, and enabled flags are not
            // checked, unlike Unity, which answers from contacts found in the last physics step.
            Bounds a = bounds, b = other.bounds;
            return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;
        }
    }

    public class BoxCollider2D : Collider2D {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 Size { get { return size; } }
    }

    public struct RaycastHit2D {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>The nearest collider along the ray; a zero direction hits a collider that holds the
        /// origin. Ties go to the collider nearest the camera (lowest z).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
            var best = new RaycastHit2D();
            float bestDistance = Mathf.Infinity, bestZ = Mathf.Infinity;
            foreach (var collider in Host.FindObjectsOfTypeAlive<Collider2D>()) {
                if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0) continue;
                var hit = Enter(collider.bounds, origin, direction);
                if (hit == null || hit.Value > distance) continue;
                float z = collider.transform.position.z;
                if (hit.Value < bestDistance - 1e-5f || (hit.Value < bestDistance + 1e-5f && z < bestZ)) {
                    bestDistance = hit.Value;
                    bestZ = z;
                    best = new RaycastHit2D { collider = collider, distance = hit.Value, point = origin + direction * hit.Value };
                }
            }
            return best;
        }

        // Slab test against the box; a ray that starts inside enters at distance 0.
        private static float? Enter(Bounds b, Vector2 o, Vector2 d) {
            float tMin = 0f, tMax = Mathf.Infinity;
            float[] origin = { o.x, o.y }, dir = { d.x, d.y }, min = { b.min.x, b.min.y }, max = { b.max.x, b.max.y };
            for (int i = 0; i < 2; i++) {
                if (Math.Abs(dir[i]) < 1e-9f) {
                    if (origin[i] < min[i] || origin[i] > max[i]) return null;
                } else {
                    float t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
                    tMin = Math.Max(tMin, Math.Min(t1, t2));
                    tMax = Math.Min(tMax, Math.Max(t1, t2));
                }
            }
            return tMin <= tMax ? tMin : (float?)null;
        }
    }

    [Serializable]
    public struct LayerMask {
        private static readonly Dictionary<int, string> names = new Dictionary<int, string> {
            { 0, "Default" }, { 1, "TransparentFX" }, { 2, "Ignore Raycast" }, { 4, "Water" }, { 5, "UI" }
        };

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        /// <summary>Names a project layer, as Unity's tag manager does.</summary>
        public static void SetLayerName(int layer, string name) { names[layer] = name; }

        public static string LayerToName(int layer) { return names.TryGetValue(layer, out var name) ? name : string.Empty; }
        public static int NameToLayer(string name) { return names.Where(n => n.Value == name).Select(n => n.Key).DefaultIfEmpty(-1).First(); }
        public static int GetMask(params string[] layerNames) { return layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | (1 << l)); }
    }
}
