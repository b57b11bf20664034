// `dump`, the text screen: each active object's path and what a player sees or hears of it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Prints the running scene as text, one line per active object, in hierarchy order.
    /// </summary>
    public static class Dump
    {
        public static void Scene()
        {
            // The header carries the active scene's build index and name, the skybox only when one
            // is set, then the time scale rounded by N and the frame settings.
            Console.WriteLine($"scene {SceneManager.GetActiveScene().buildIndex} {SceneManager.GetActiveScene().name}"
                + (RenderSettings.skybox != null ? $"; skybox {RenderSettings.skybox.name}" : "") + $"; timeScale {N(Time.timeScale)}"
                + $"; targetFrameRate {Application.targetFrameRate}; vSyncCount {QualitySettings.vSyncCount}");
            // Only roots are walked from here; ToList takes a snapshot of them before any printing
            // starts.
            foreach (var root in PlayerLoop.SceneObjects().Where(g => g.transform.parent == null).ToList())
                Walk(root.transform, root.name);
        }

        private static void Walk(Transform t, string path)
        {
            // An object switched off itself is skipped together with all of its children.
            if (!t.gameObject.activeSelf) return;
            Object(t.gameObject, path);
            // Counts child names at this level only: the first child with a name keeps it in the
            // path, each later one is written as # and its sibling index, e.g. two children named
            // Next at indices 2 and 4 print as .../Next and .../#4.
            var seen = new Dictionary<string, int>();
            foreach (Transform child in t)
            {
                seen.TryGetValue(child.name, out int n);
                seen[child.name] = n + 1;
                Walk(child, path + "/" + (n == 0 ? child.name : "#" + child.GetSiblingIndex()));
            }
        }

        public static void Object(GameObject go, string path)
        {
            var parts = new List<string>();
            var t = (RectTransform)go.transform;
            // Position is the world position; scale and rotation are printed only when they differ
            // from one and zero.
            parts.Add("at " + V(t.position));
            if (t.localScale != Vector3.one) parts.Add("scale " + V(t.localScale));
            if (t.localEulerAngles != Vector3.zero) { var e = t.localEulerAngles; parts.Add($"rotation ({N(e.x)}, {N(e.y)}, {N(e.z)})"); }
            foreach (var c in go.GetComponents<Component>())
            {
                var s = Describe(c);
                // Components Describe does not know, and enabled colliders, add nothing to the
                // line.
                if (s == null) continue;
                // A disabled Behaviour or Renderer is still listed, marked as off; colliders carry
                // their own mark from Describe.
                if (c is Behaviour b && !b.enabled) s = "(off) " + s;
                if (c is Renderer r && !r.enabled) s = "(off) " + s;
                parts.Add(s);
            }
            // The inactive marker shows when the object is on but an ancestor is off, which can
            // happen when Object is called directly rather than through Walk.
            Console.WriteLine(path + (go.activeInHierarchy ? "" : " (inactive)") + ": " + string.Join("; ", parts));
        }

        private static string Describe(Component c)
        {
            // Cases are tried in order and the first type that fits wins, so a subclass must come
            // before its base.
            switch (c)
            {
                case TMP_Text x: return $"text \"{Line(x.text)}\"" + (x.font != null ? $" font {x.font.name}" : "") + Tint(x.color);
                case Text x: return $"text \"{Line(x.text)}\"" + Tint(x.color);
                // Fill is printed only when the image is less than full.
                case Image x: return $"image {Name(x.sprite)}" + Tint(x.color) + (x.fillAmount < 1f ? $" fill {N(x.fillAmount)}" : "");
                case SpriteRenderer x: return $"sprite {Name(x.sprite)}" + Tint(x.color) + (x.sortingOrder != 0 ? $" order {x.sortingOrder}" : "");
                case MeshRenderer x: return "materials " + string.Join(",", x.sharedMaterials.Select(m => m == null ? "none" : m.name + Tint(m.color)));
                case Animator x: return $"animator {x.state}";
                case AudioSource x: return "audio" + (x.pitch != 1f ? $" pitch {N(x.pitch)}" : "") + (x.played.Count > 0 ? " played " + string.Join(",", x.played) : "");
                case ParticleSystem x: return "particles " + (x.isPlaying ? "playing" : "stopped");
                case Button x: return "button" + (x.interactable ? "" : " not interactable");
                case Slider x: return $"slider {N(x.value)}";
                case Toggle x: return "toggle " + (x.isOn ? "on" : "off");
                // An out-of-range index prints only the number; the TMP dropdown adds
                // "(placeholder)" in that case.
                case Dropdown x: return $"dropdown {x.value}" + (x.value >= 0 && x.value < x.options.Count ? $" \"{x.options[x.value].text}\"" : "");
                case TMP_Dropdown x: return $"dropdown {x.value}" + (x.value >= 0 && x.value < x.options.Count ? $" \"{x.options[x.value].text}\"" : " (placeholder)");
                case CanvasGroup x: return $"group alpha {N(x.alpha)}" + (x.blocksRaycasts ? "" : " blocks no taps");
                case Camera x: return "camera " + (x.orthographic ? $"size {N(x.orthographicSize)}" : $"fov {N(x.fieldOfView)}");
                case CinemachineCamera x: return $"cinemachine priority {x.Priority.Value} fov {N(x.Lens.FieldOfView)}";
                // An enabled collider is left out; only a disabled one is printed.
                case Collider x: return x.enabled ? null : "(off) collider";
                default: return null;
            }
        }

        /// <summary>
        /// Escaping newlines keeps each object on a single output line.
        /// </summary>
        private static string Line(string s) => s.Replace("\n", "\\n");
        private static string Name(UnityEngine.Object o) => o == null ? "none" : o.name + (o is Sprite s ? Slice(s) : "");
        /// <summary>A sprite cut from part of its texture shows its rect: " [x,y w×h]".</summary>
        private static string Slice(Sprite s) => s.texture == null || s.rect.Equals(new Rect(0, 0, s.texture.width, s.texture.height)) ? ""
            : $" [{N(s.rect.x)},{N(s.rect.y)} {N(s.rect.width)}×{N(s.rect.height)}]";
        /// <summary>
        /// White is the default tint and is left out.
        /// </summary>
        private static string Tint(Color c) => c == Color.white ? "" : $" colour {N(c.r)},{N(c.g)},{N(c.b)},{N(c.a)}";
        /// <summary>
        /// Two decimal places in the invariant culture, so 3.14159 prints as 3.14 and the decimal
        /// mark is always a point.
        /// </summary>
        private static string N(float f) => Math.Round(f, 2).ToString(CultureInfo.InvariantCulture);
        /// <summary>
        /// z is left out when zero, so a flat object prints as (640, 360) rather than (640, 360,
        /// 0).
        /// </summary>
        private static string V(Vector3 v) => $"({N(v.x)}, {N(v.y)}" + (v.z != 0 ? $", {N(v.z)})" : ")");
    }
}
