// Stand-in for Unity's engine services (time, logging, storage, screen, camera, rendering and
// audio state): own plain code so the project's scripts run outside Unity. Nothing is drawn or
// heard; components keep their state for the host's dump.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Time
    {
        private static float _timeScale = 1f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// This moves only when a frame advances, by the unscaled step; Unity reads a real clock,
        /// so its value also changes within a frame.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get => _timeScale; set => _timeScale = Math.Max(0f, value); }
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * _timeScale;
            time += deltaTime;
        }
    }

    public static class Debug
    {
        /// <summary>Where log lines go (the host prints them; tests may listen).</summary>
        public static event Action<string, string> Logged;
        private static void Write(string kind, object message)
        {
            var text = message?.ToString() ?? "Null";
            if (Logged != null) Logged(kind, text); else Console.WriteLine(text);
        }
        public static void Log(object message) => Write("Log", message);
        /// <summary>
        /// context is ignored here; in Unity it links the message to that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogWarning(object message, Object context) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogError(object message, Object context) => Write("Error", message);
        public static void LogException(Exception e) => Write("Error", e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }

    public static class Application
    {
        private static string path;
        /// <summary>The folder named by env GAMES_DATA, else save/ in the working directory.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (path == null)
                {
                    // Unity picks a fixed folder per platform; here the GAMES_DATA variable or
                    // save in the working directory is used, and it is created on first read.
                    path = Path.GetFullPath(Environment.GetEnvironmentVariable("GAMES_DATA") ?? "save");
                    Directory.CreateDirectory(path);
                }
                return path;
            }
            // Unity's persistentDataPath has no setter; this one also drops the cached PlayerPrefs
            // so they are read again from the new folder.
            set { path = value; Directory.CreateDirectory(path); PlayerPrefs.Reload(); }
        }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always true here; Unity reports false in edit mode.
        /// </summary>
        public static bool isPlaying => true;
    }

    public static class QualitySettings { public static int vSyncCount { get; set; } = 1; }

    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonNode> values;
        private static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        private static Dictionary<string, JsonNode> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, JsonNode>();
                if (System.IO.File.Exists(File) && JsonNode.Parse(System.IO.File.ReadAllText(File)) is JsonObject o)
                    foreach (var kv in o) values[kv.Key] = kv.Value?.DeepClone();
                return values;
            }
        }
        internal static void Reload() => values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0)
            => Values.TryGetValue(key, out var v) && v is JsonValue j && j.TryGetValue(out int i) ? i : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = JsonValue.Create(value);
        public static void SetString(string key, string value) => Values[key] = JsonValue.Create(value);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() { Values.Clear(); Save(); }
        /// <summary>
        /// Unity keeps prefs in a platform store such as the registry or a plist; here they are
        /// written as one JSON file in persistentDataPath.
        /// </summary>
        public static void Save()
        {
            var o = new JsonObject();
            foreach (var kv in Values) o[kv.Key] = kv.Value?.DeepClone();
            System.IO.File.WriteAllText(File, o.ToJsonString());
        }
    }

    /// <summary>Public and [SerializeField] fields through System.Text.Json.</summary>
    public static class JsonUtility
    {
        private static JsonSerializerOptions Options(bool pretty) => new JsonSerializerOptions
        {
            IncludeFields = true,
            WriteIndented = pretty,
            TypeInfoResolver = new System.Text.Json.Serialization.Metadata.DefaultJsonTypeInfoResolver
            {
                Modifiers = { info =>
                {
                    if (info.Kind != System.Text.Json.Serialization.Metadata.JsonTypeInfoKind.Object) return;
                    info.Properties.Clear();
                    foreach (var f in info.Type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                    {
                        if (!(f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false)) && !f.IsDefined(typeof(SerializeField), false)) continue;
                        var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                        var field = f;
                        p.Get = o => field.GetValue(o);
                        p.Set = (o, v) => field.SetValue(o, v);
                        info.Properties.Add(p);
                    }
                } }
            }
        };
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), Options(prettyPrint));
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type) => JsonSerializer.Deserialize(json, type, Options(false));
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1280 by 720; Unity reports the real size of the game window or display.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public static class RenderSettings { public static Material skybox { get; set; } }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    /// <summary>Art is a placeholder: a named sprite with its slice rect on a texture.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        [SerializeField] private Material[] m_Materials = new Material[0];
        private bool instanced;
        public int sortingOrder { get; set; }
        public Material material
        {
            get { Instance(); if (m_Materials.Length == 0) m_Materials = new[] { new Material { name = name + " (Instance)" } }; return m_Materials[0]; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material[] materials { get { Instance(); return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])value.Clone(); instanced = true; } }
        public Material[] sharedMaterials { get => m_Materials; set => m_Materials = value; }
        private void Instance()
        {
            if (instanced) return;
            instanced = true;
            m_Materials = m_Materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
        }
        /// <summary>
        /// Centered on the position with the lossy scale as size; Unity derives bounds from the
        /// mesh or sprite the renderer draws.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Animator : Behaviour
    {
        /// <summary>The state the last Play or CrossFade asked for.</summary>
        public string state { get; private set; } = "";
        /// <summary>
        /// Only records the name: no transition or animation runs, unlike Unity's Animator.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) => state = stateName;
        public void Play(string stateName) => state = stateName;
    }

    public class AudioClip : Object { public float length { get; set; } = 1f; }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>What was played, in order (clip names).</summary>
        public readonly List<string> played = new List<string>();
        /// <summary>
        /// isPlaying stays true until Stop or Pause, while Unity's turns false once a non-looping
        /// clip ends.
        /// </summary>
        public void Play() { isPlaying = true; played.Add(clip != null ? clip.name : ""); }
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void PlayOneShot(AudioClip c) => PlayOneShot(c, 1f);
        public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) played.Add(c.name); }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            isPlaying = true;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Play(false);
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            isPlaying = false;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Stop(false, stopBehavior);
        }
        public void Clear(bool withChildren = true) { }
        public MainModule main => new MainModule(this);
        public bool useUnscaledTime { get; private set; }

        /// <summary>A view on its system's settings, as Unity's module structs are.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public bool useUnscaledTime { get => system.useUnscaledTime; set => system.useUnscaledTime = value; }
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
        public bool interactable { get; set; } = true;
    }

    public class Light : Behaviour { }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}
