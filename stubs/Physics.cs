// Stand-in for Unity's camera, physics and scene management: axis-aligned box colliders, rays
// from the camera, 2D trigger messages and the scene registry. Own plain code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        /// <summary>
        /// Screen points are mapped through orthographicSize even when orthographic is false.
        /// fieldOfView and nearClipPlane are never read, unlike Unity, which projects through the
        /// view frustum for a perspective camera.
        /// </summary>
        private float K => 2f * orthographicSize / Screen.height;
        public Vector3 ScreenToWorldPoint(Vector3 p)
            => transform.position + transform.right * ((p.x - Screen.width / 2f) * K) + transform.up * ((p.y - Screen.height / 2f) * K) + transform.forward * p.z;
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), transform.forward);
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var d = w - transform.position;
            return new Vector3(Vector3.Dot(d, transform.right) / K + Screen.width / 2f, Vector3.Dot(d, transform.up) / K + Screen.height / 2f, Vector3.Dot(d, transform.forward));
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct LayerMask
    {
        private static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        /// <summary>A name not seen before gets the next free user layer.</summary>
        public static int NameToLayer(string layerName)
        {
            // An unknown name is added and given a new index here, so NameToLayer never returns -1
            // as Unity does, and GetMask sets a bit for any name it is given.
            int i = names.IndexOf(layerName);
            if (i < 0) { names.Add(layerName); i = names.Count - 1; }
            return i;
        }
        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (m, n) => m | 1 << NameToLayer(n));
    }

    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                // The box keeps the world axes: the rotation moves its centre through
                // TransformPoint but does not turn or widen the box. Unity's bounds instead
                // enclose the rotated box, so rays can hit a rotated box differently here.
                var s = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        internal virtual Rect Box => new Rect((Vector2)transform.position + offset, Vector2.zero);
        public bool OverlapPoint(Vector2 point) => Box.Contains(point);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Rect Box
        {
            get
            {
                // Rotation is ignored here too, so the box stays axis-aligned, whereas Unity turns
                // a BoxCollider2D with its transform.
                var s = transform.lossyScale;
                var w = Math.Abs(size.x * s.x); var h = Math.Abs(size.y * s.y);
                var c = (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
                return new Rect(c.x - w / 2f, c.y - h / 2f, w, h);
            }
        }
    }

    public class Rigidbody2D : Component { }

    public static class Physics
    {
        /// <summary>
        /// The default mask ~0 here tests every layer, unlike Unity, whose default mask skips the
        /// Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity, ~0);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = ~0)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        /// <summary>Every enabled box the ray crosses, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = ~0)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & 1 << c.gameObject.layer) == 0) continue;
                if (Slab(ray, c.bounds, out float d) && d <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        private static bool Slab(Ray ray, Bounds b, out float distance)
        {
            // near starts at 0, so a ray that begins inside a box hits it at distance 0. Unity
            // does not report colliders that contain the ray's origin.
            float near = 0f, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float o = Axis(ray.origin, i), d = Axis(ray.direction, i), min = Axis(b.min, i), max = Axis(b.max, i);
                if (Math.Abs(d) < 1e-8f) { if (o < min || o > max) { distance = 0; return false; } continue; }
                float t1 = (min - o) / d, t2 = (max - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far;
        }
        private static float Axis(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
    }

    public static class Physics2D
    {
        private static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>At a point (direction zero) this is the topmost collider that holds it.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            // direction is never read, unlike Unity, which casts along it. Trigger colliders are
            // always skipped here, whereas Unity's queries hit triggers by default.
            var hit = Object.FindObjectsOfType<Collider2D>().LastOrDefault(c => c.enabled && c.OverlapPoint(origin) && !c.isTrigger);
            return new RaycastHit2D { collider = hit, point = origin };
        }

        /// <summary>Sends OnTriggerStay2D each frame two boxes overlap (one a trigger), OnTriggerExit2D when they part.</summary>
        internal static void Simulate()
        {
            var all = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            // A pair counts without any Rigidbody2D, and no OnTriggerEnter2D is ever sent. Unity
            // needs a Rigidbody2D on one side and also sends the enter message.
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if ((all[i].isTrigger || all[j].isTrigger) && all[i].Box.Overlaps(all[j].Box)) now.Add((all[i], all[j]));
            foreach (var (a, b) in now) { Tell(a, "OnTriggerStay2D", b); Tell(b, "OnTriggerStay2D", a); }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)).ToList())
            {
                if (a) Tell(a, "OnTriggerExit2D", b);
                if (b) Tell(b, "OnTriggerExit2D", a);
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        private static void Tell(Collider2D self, string message, Collider2D other)
        {
            if (!self) return;
            // Disabled behaviours get nothing here, whereas Unity also sends trigger messages to
            // disabled MonoBehaviours.
            foreach (var mb in self.gameObject.GetComponents<MonoBehaviour>())
                if (mb.isActiveAndEnabled) PlayerLoop.SendWith(mb, message, other);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    /// <summary>The host registers each scene's builder in build order.</summary>
    public static class SceneManager
    {
        private static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        private static int current = -1;
        private static int pending = -1;

        public static void Register(string name, Action build) => scenes.Add((name, build));
        public static int sceneCountInBuildSettings => scenes.Count;
        public static int IndexOf(string name) => scenes.FindIndex(s => s.name == name);

        public static Scene GetActiveScene()
            => current < 0 ? new Scene { buildIndex = -1 } : new Scene { name = scenes[current].name, buildIndex = current };

        public static void LoadScene(string sceneName)
        {
            int i = IndexOf(sceneName);
            if (i < 0) Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
            else pending = i;
        }
        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= scenes.Count)
                Debug.LogError($"Cannot load scene: Invalid scene with build index {sceneBuildIndex}");
            else pending = sceneBuildIndex;
        }

        internal static void ApplyPendingLoad()
        {
            if (pending < 0) return;
            int i = pending;
            pending = -1;
            LoadNow(i);
        }

        /// <summary>Replaces the current scene with scene i at once (the host's start and tests).</summary>
        public static void LoadNow(int i)
        {
            PlayerLoop.UnloadScene();
            current = i;
            PlayerLoop.Building = true;
            try { scenes[i].build(); }
            catch (Exception e) { Debug.LogException(e); }
            PlayerLoop.SceneLoaded();
        }
    }
}
