// Stand-in for the Unity engine: assets from Resources (blank placeholders: the art is missing), the camera,
// renderers, the animator, 2D colliders and bodies (values only: no physics simulation, no collision events),
// Physics2D.Raycast as a point hit test, and particle systems (values only).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class Sprite : Object
    {
        public Bounds bounds { get { return new Bounds(Vector3.zero, Vector3.one); } }
    }

    public struct Bounds
    {
        public Vector3 center, size;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    public class RuntimeAnimatorController : Object { }

    public static class Resources
    {
        /// <summary>The art is missing: every path gives a blank placeholder named after the path's last part.
        /// Without a type, the asset is taken to be a prefab (an empty GameObject), except under Image/: the art,
        /// which Unity imports as a Texture2D.</summary>
        public static Object Load(string path) { return Load(path, path.StartsWith("Image/") ? typeof(Texture2D) : typeof(GameObject)); }

        public static Object Load(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(GameObject)) return new GameObject(name, true);
            Object asset = (Object)Activator.CreateInstance(type == typeof(Texture) ? typeof(Texture2D) : type, true);
            asset.name = name;
            return asset;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static T[] LoadAll<T>(string path) where T : Object { return new[] { Load<T>(path) }; }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>The scene's "Main Camera", made on first use.</summary>
        public static Camera main
        {
            get
            {
                GameObject found = PlayerLoop.Objects.FirstOrDefault(g => g.name == "Main Camera" && g.activeInHierarchy);
                if (found == null)
                {
                    found = new GameObject("Main Camera");
                    found.tag = "MainCamera";
                }
                return found.GetComponent<Camera>();
            }
        }

        public Color backgroundColor { get; set; }

        /// <summary>Screen and world points are the same here (no renderer).</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }

        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
    }

    public class Renderer : Component
    {
        public string sortingLayerName { get; set; } = "Default";
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }

    /// <summary>Records what it is told; normalizedTime is the seconds since the object was made. A controller that plays
    /// keeps a frame on the object's SpriteRenderer each frame before LateUpdate, as its sprite clips would: a blank one,
    /// named after the controller, while the renderer has none.</summary>
    public sealed class Animator : Behaviour
    {
        readonly float made = Time.time;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        void Update()
        {
            if (runtimeAnimatorController == null) return;
            SpriteRenderer renderer = GetComponent<SpriteRenderer>();
            if (renderer.sprite == null) renderer.sprite = (Sprite)Resources.Load(runtimeAnimatorController.name, typeof(Sprite));
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetTrigger(string name) { parameters[name] = true; }

        public void SetBool(string name, bool value) { parameters[name] = value; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { normalizedTime = Time.time - made };
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        /// <summary>Half the size of the hit area before the transform's scale.</summary>
        internal virtual Vector2 Extent { get { return new Vector2(0.5f, 0.5f); } }

        internal virtual bool Contains(Vector2 point)
        {
            Vector2 d = point - (Vector2)transform.position;
            Vector2 e = Scaled(Extent);
            return Math.Abs(d.x) <= e.x && Math.Abs(d.y) <= e.y;
        }

        internal Vector2 Scaled(Vector2 extent)
        {
            Vector3 s = transform.lossyScale;
            return new Vector2(Math.Abs(extent.x * s.x), Math.Abs(extent.y * s.y));
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override bool Contains(Vector2 point)
        {
            Vector2 e = Scaled(new Vector2(radius, radius));
            return ((Vector2)transform.position - point).magnitude <= Math.Max(e.x, e.y);
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2 Extent { get { return size * 0.5f; } }
    }

    public sealed class PolygonCollider2D : Collider2D { }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }
    }

    public enum ForceMode2D { Impulse }

    /// <summary>Keeps its values: no simulation.</summary>
    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }

        public float mass { get; set; } = 1f;

        public void AddForce(Vector2 force, ForceMode2D mode) { velocity += force / mass; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }

        public Vector2 point { get; internal set; }
    }

    public static class Physics2D
    {
        /// <summary>No simulation: the collider containing the point is hit (the nearest centre when several do).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            Collider2D best = null;
            float bestDistance = float.MaxValue;
            foreach (GameObject go in PlayerLoop.Objects.Where(g => g.activeInHierarchy))
            {
                foreach (Collider2D c in go.components.OfType<Collider2D>())
                {
                    if (!c.enabled || !c.Contains(origin)) continue;
                    float d = ((Vector2)c.transform.position - origin).magnitude;
                    if (d < bestDistance) { best = c; bestDistance = d; }
                }
            }
            return new RaycastHit2D { collider = best, point = origin };
        }
    }

    public sealed class ParticleSystem : Component
    {
        readonly MainModule module = new MainModule();

        public MainModule main { get { return module; } }

        public sealed class MainModule { }
    }
}
