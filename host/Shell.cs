// The host's commands (see README): device input, taps and drags through the event system,
// controls set as a user does, editor menus, and dump, the text screen.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Each command line is split on spaces and dispatched in Run. Most commands change device
    /// state or a control and then advance one frame, so their effects are visible to the next
    /// command.
    /// </summary>
    public static class Shell
    {
        /// <summary>
        /// Guards the one-time setup in Start, so later scene changes don't install the player
        /// loop, the log handler or the scene list a second time.
        /// </summary>
        private static bool started;

        /// <summary>Registers the scenes once, then loads the named (or numbered) one.</summary>
        public static void Start(string scene)
        {
            if (!started)
            {
                started = true;
                PlayerLoop.Install();
                // Plain logs print bare. Any other kind is prefixed with its name, so kind X with
                // text t prints "X: t".
                Debug.Logged += (kind, text) => Console.WriteLine(kind == "Log" ? text : $"{kind}: {text}");
                Scenes.Register();
            }
            Load(scene);
        }

        private static void Load(string scene)
        {
            // A whole number is taken as a build index and anything else as a scene name, so
            // "scene 4" loads index 4. The range check below rejects negative indexes and ones
            // past the build list.
            int index = int.TryParse(scene, out int n) ? n : SceneManager.IndexOf(scene);
            if (index < 0 || index >= SceneManager.sceneCountInBuildSettings) { Console.WriteLine($"no scene {scene}"); return; }
            SceneManager.LoadNow(index);
            // Runs one frame's worth of the loop after loading, so the new scene's objects have
            // updated before the next command.
            PlayerLoop.Run(PlayerLoop.FrameTime);
        }

        /// <summary>
        /// Invariant culture makes "0.5" parse the same on any locale. A malformed number throws
        /// FormatException, which Execute reports as a bad command.
        /// </summary>
        private static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        public static void Execute(string line)
        {
            var a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are treated as comments and skipped.
            if (a.Length == 0 || a[0].StartsWith("#")) return;
            try
            {
                // Only path errors and parse or missing-argument errors are caught here. For
                // example, "point 10" with no y indexes past the array and prints "bad command";
                // other exceptions propagate.
                if (!Run(a, line.Trim())) Console.WriteLine($"unknown command: {line.Trim()}");
            }
            catch (PathException e) { Console.WriteLine(e.Message); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine($"bad command: {line.Trim()}"); }
        }

        /// <summary>
        /// Drops the first words of the line and keeps the rest with its inner spaces, so names
        /// with spaces survive. For example, Rest("click  Canvas/Ok Button", 1) gives "Canvas/Ok
        /// Button". If no space is left, IndexOf gives -1 and the string comes back whole.
        /// </summary>
        private static string Rest(string line, int words)
        {
            var s = line;
            for (int i = 0; i < words; i++) s = s.Substring(s.IndexOf(' ') + 1).TrimStart();
            return s;
        }

        /// <summary>
        /// Returns false only for an unknown command word. wait, scene and dump return early, since
        /// they advance time themselves or need no frame; every other known command falls through
        /// to one frame at the end.
        /// </summary>
        private static bool Run(string[] a, string line)
        {
            switch (a[0])
            {
                case "wait": PlayerLoop.Run(F(a[1])); return true;
                case "scene": Load(Rest(line, 1)); return true;
                case "point": DeviceState.SetPointer(new Vector2(F(a[1]), F(a[2]))); break;
                case "press": DeviceState.SetButton("left", true); break;
                // press only sets the button state, while release also sends pointer-up through
                // UIDispatch at the current pointer position.
                case "release":
                    DeviceState.SetButton("left", false);
                    UIDispatch.PointerUpPressed(Pointer());
                    break;
                // Any word other than "press" releases the button. key likewise uses only the
                // first character of its key word.
                case "middle": DeviceState.SetButton("middle", a[1] == "press"); break;
                case "scroll": DeviceState.Scroll(F(a[1])); break;
                case "move": DeviceState.SetMove(new Vector2(F(a[1]), F(a[2]))); break;
                case "key": DeviceState.SetKey(a[1][0], a[2] == "press"); break;
                case "touch":
                    // Coordinates come in x y pairs, and an odd trailing number is dropped by the
                    // integer division. "touch 1 2 3" gives the single point (1, 2), and "touch"
                    // alone passes an empty array.
                    var points = new Vector2[(a.Length - 1) / 2];
                    for (int i = 0; i < points.Length; i++) points[i] = new Vector2(F(a[1 + 2 * i]), F(a[2 + 2 * i]));
                    DeviceState.SetTouches(points);
                    break;
                // click presses and releases around the event. down leaves the button held (held
                // is true) so a later up can end it, and up sets the button up before sending.
                case "click": Tap(Rest(line, 1), true, UIDispatch.Click, false); break;
                case "down": Tap(Rest(line, 1), true, UIDispatch.PointerDown, true); break;
                case "up": Tap(Rest(line, 1), false, UIDispatch.PointerUp, false); break;
                case "drag":
                {
                    // The path is every word between the command and the last two numbers, so
                    // paths may contain spaces. "drag Panel/Big Card 300 200" finds "Panel/Big
                    // Card" and drags it to (300, 200).
                    var path = string.Join(" ", a.Skip(1).Take(a.Length - 3));
                    var go = Find(path);
                    var to = new Vector2(F(a[a.Length - 2]), F(a[a.Length - 1]));
                    DeviceState.SetPointer(Centre(go));
                    DeviceState.SetButton("left", true);
                    // For each position UIDispatch passes, the callback moves the pointer and runs
                    // a frame, so handlers see the drag progress frame by frame.
                    if (!UIDispatch.Drag(go, Centre(go), to, p => { DeviceState.SetPointer(p); PlayerLoop.Run(PlayerLoop.FrameTime); }))
                        Console.WriteLine($"cannot reach {path}: {UIDispatch.LastError}");
                    // Whether or not the target was reached, the pointer ends at the destination
                    // with the button up.
                    DeviceState.SetPointer(to);
                    DeviceState.SetButton("left", false);
                    break;
                }
                case "slider":
                    // Sets the value directly rather than dragging the handle. slider, toggle and
                    // dropdown all take the path from every word except the last.
                    Find(string.Join(" ", a.Skip(1).Take(a.Length - 2))).GetComponent<Slider>().value = F(a[a.Length - 1]);
                    break;
                case "toggle":
                    // Any last word other than "on" turns the toggle off.
                    Find(string.Join(" ", a.Skip(1).Take(a.Length - 2))).GetComponent<Toggle>().isOn = a[a.Length - 1] == "on";
                    break;
                case "dropdown":
                {
                    var go = Find(string.Join(" ", a.Skip(1).Take(a.Length - 2)));
                    int v = int.Parse(a[a.Length - 1]);
                    // Tries the legacy Dropdown first and falls back to the TextMeshPro dropdown.
                    var legacy = go.GetComponent<Dropdown>();
                    if (legacy != null) legacy.value = v; else go.GetComponent<TMPro.TMP_Dropdown>().value = v;
                    break;
                }
                case "menu": Menu(Rest(line, 1)); break;
                case "dump":
                    // With no argument this dumps the whole scene; otherwise it dumps the object
                    // at the path, labelled with the path text.
                    if (a.Length == 1) Dump.Scene();
                    else Dump.Object(Find(Rest(line, 1)), Rest(line, 1));
                    return true;
                default: return false;
            }
            PlayerLoop.Run(PlayerLoop.FrameTime);
            return true;
        }

        /// <summary>The pointer moves to PATH's centre, the left button goes down (or up), the event system sends the event.</summary>
        private static void Tap(string path, bool down, Func<GameObject, Vector2, bool> send, bool held)
        {
            var go = Find(path);
            var at = Centre(go);
            DeviceState.SetPointer(at);
            DeviceState.SetButton("left", down);
            // Sends the event at the object's screen centre. A down that is not held releases the
            // button right after, so a click leaves the left button up.
            bool reached = send(go, at);
            if (down && !held) DeviceState.SetButton("left", false);
            // A miss is printed rather than thrown, so a script keeps running after an unreachable
            // target.
            if (!reached) Console.WriteLine($"cannot reach {path}: {UIDispatch.LastError}");
        }

        private static Vector2 Pointer() => DeviceState.PointerPosition;

        /// <summary>
        /// The cast throws for an object whose transform is not a RectTransform, so only UI objects
        /// have a centre here.
        /// </summary>
        private static Vector2 Centre(GameObject go) => ((RectTransform)go.transform).ScreenRect().center;

        /// <summary>menu PATH LABEL: PATH is an object or a named asset; LABEL is the rest of the line.</summary>
        private static void Menu(string rest)
        {
            // Tries each split of the text into target and label, longest target first. At the
            // first asset or component with a ContextMenu method whose label matches, that method
            // runs, one frame passes and the search stops.
            foreach (var (target, label) in Splits(rest))
            {
                foreach (var obj in target)
                {
                    var m = obj.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(mi => mi.GetCustomAttributes<ContextMenu>().Any(c => c.menuItem == label));
                    if (m == null) continue;
                    try { m.Invoke(obj, null); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                    PlayerLoop.Run(PlayerLoop.FrameTime);
                    return;
                }
            }
            Console.WriteLine($"no menu: {rest}");
        }

        private static System.Collections.Generic.IEnumerable<(object[] target, string label)> Splits(string rest)
        {
            var words = rest.Split(' ');
            // i is the number of words given to the path, so the label always keeps at least one
            // word. "Shop Panel Reset All" tries "Shop Panel Reset" with "All", then "Shop Panel"
            // with "Reset All", then "Shop" with "Panel Reset All".
            for (int i = words.Length - 1; i >= 1; i--)
            {
                var path = string.Join(" ", words.Take(i));
                var label = string.Join(" ", words.Skip(i));
                // When an asset and an object share a path, both are offered, the asset first.
                var asset = Scenes.Asset(path);
                if (asset != null) yield return (new object[] { asset }, label);
                var go = TryFind(path);
                if (go != null) yield return (go.GetComponents<Component>().Cast<object>().ToArray(), label);
            }
        }

        public class PathException : Exception { public PathException(string m) : base(m) { } }

        /// <summary>
        /// Find throws PathException, which Execute turns into a printed "no object" line; TryFind
        /// returns null instead.
        /// </summary>
        public static GameObject Find(string path) => TryFind(path) ?? throw new PathException($"no object: {path}");

        /// <summary>Names from a scene root joined by '/'; a segment #N is the N-th child.</summary>
        public static GameObject TryFind(string path)
        {
            // For example, "Canvas/#0/Label" takes the root named Canvas, then its first child,
            // then that child's child named Label. A leading #N picks the N-th root in
            // SceneObjects order.
            var parts = path.Split('/');
            var roots = PlayerLoop.SceneObjects().Where(g => g.transform.parent == null).ToList();
            // An out-of-range root #N gives null through ElementAtOrDefault. A root "#x" that is
            // not a number throws FormatException, reported as a bad command, whereas a child "#x"
            // falls back to matching by name.
            Transform t = (parts[0].StartsWith("#") ? roots.ElementAtOrDefault(int.Parse(parts[0].Substring(1))) : roots.FirstOrDefault(g => g.name == parts[0]))?.transform;
            for (int i = 1; i < parts.Length && t != null; i++)
            {
                var p = parts[i];
                // Once a segment matches nothing, t becomes null and the loop stops, so the whole
                // path gives null. Among children with duplicate names, the first one wins.
                t = p.StartsWith("#") && int.TryParse(p.Substring(1), out int n)
                    ? (n < t.childCount ? t.GetChild(n) : null)
                    : t.Cast<Transform>().FirstOrDefault(c => c.name == p);
            }
            return t?.gameObject;
        }
    }
}
