using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace TallaZa.Start
{
    /// <summary>
    /// What the person holding the phone does, one action a line: `tap <path>`, `drag <path> <dx> <dy>`,
    /// `type <path> <text>`, `wait <seconds>`, `away`, `screen`, `state`, `quit`. Paths are object names from the root, as GameObject.Find takes them.
    /// A finger on an NGUI collider (a window's button, whose camera sends NGUI events) gives UICamera's press, release
    /// and click; on anything the tap manager's cameras receive (the town, its icons, the HUD) it gives the
    /// FingerGestures tap or drag, through the recognizers and raycasts the code registers.
    /// </summary>
    public static class Actions
    {
        /// <summary>Frames a drag lasts.</summary>
        const int DragFrames = 10;

        /// <summary>Does one action; false when the player quits.</summary>
        public static bool Do(string line)
        {
            var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            Console.WriteLine("> " + line.Trim());
            string rest = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : "";
            switch (words[0])
            {
                case "tap": Tap(rest); break;
                case "drag":
                    // The path may hold spaces: the two numbers are the last two words.
                    int y = rest.LastIndexOf(' '), x = y < 0 ? -1 : rest.LastIndexOf(' ', y - 1);
                    float dx, dy;
                    if (x < 0 || !Number(rest.Substring(x + 1, y - x - 1), out dx) || !Number(rest.Substring(y + 1), out dy))
                        Console.WriteLine("start: drag <object path> <dx> <dy>");
                    else
                        Drag(rest.Substring(0, x).TrimEnd(), dx, dy);
                    break;
                case "type":
                    // The text (a word) typed on the phone's keyboard into the field at the path.
                    int space = rest.LastIndexOf(' ');
                    if (space < 0) Console.WriteLine("start: type <object path> <text>");
                    else Type(rest.Substring(0, space).TrimEnd(), rest.Substring(space + 1));
                    break;
                case "wait":
                    float seconds;
                    if (words.Length != 2 || !Number(words[1], out seconds)) Console.WriteLine("start: wait <seconds>");
                    else GamePlayer.RunUntil(() => EngineLoop.HasQuit, (int)Math.Ceiling(seconds / EngineLoop.FrameTime));
                    break;
                case "away":
                    // The app leaves the screen (another app, a page it opened) and the player comes back to it.
                    EngineLoop.Pause(true);
                    EngineLoop.Pause(false);
                    GamePlayer.Frame();
                    break;
                case "screen": Console.Write(Screen()); break;
                case "state": Console.WriteLine(State()); break;
                case "quit": return false;
                default: Console.WriteLine("start: unknown action '" + words[0] + "' (tap, drag, type, wait, away, screen, state, quit)"); break;
            }
            return !EngineLoop.HasQuit;
        }

        static bool Number(string s, out float value)
        {
            return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        static GameObject Target(string path)
        {
            // Objects that share a path are told apart by their number: `<path>#2` is the second (as `screen` lists them).
            int hash = path.LastIndexOf('#'), n;
            if (hash < 0 || !int.TryParse(path.Substring(hash + 1), out n) || n < 1) { hash = path.Length; n = 1; }
            List<GameObject> named;
            var go = Shown().TryGetValue(path.Substring(0, hash), out named) && n <= named.Count ? named[n - 1] : null;
            if (go == null) Console.WriteLine("start: no object '" + path + "' on the screen");
            // A finger reaches an object only through its collider, while that is switched on, and a window's while NGUI hears it.
            var collider = go == null ? null : go.GetComponent<Collider>();
            bool off = go != null && (collider != null && !collider.enabled || TownCamera(go) == null && !Heard(go, Modal()));
            if (off) Console.WriteLine("start: '" + path + "' takes no taps");
            return off ? null : go;
        }

        /// <summary>
        /// Whether NGUI hands a finger on the object to it: no modal loading overlay (`modal`) covers the screen, and a
        /// window's layer camera is on and takes events on its layer (its `eventReceiverMask`, which the game empties while
        /// it has the UI off).
        /// </summary>
        static bool Heard(GameObject go, LoadingAnimation modal)
        {
            if (modal != null && !go.transform.IsChildOf(modal.transform)) return false;
            var layer = go.GetComponentInParent<SE9UILayer>();
            var events = layer == null ? null : layer.uiCamera;
            return events == null || events.enabled && events.gameObject.activeInHierarchy && (events.eventReceiverMask & (1 << layer.gameObject.layer)) != 0;
        }

        /// <summary>The loading overlay shown whose mask takes the touches (a modal one's), or null.</summary>
        static LoadingAnimation Modal()
        {
            return UnityEngine.Object.FindObjectsOfType(typeof(LoadingAnimation)).Cast<LoadingAnimation>()
                .FirstOrDefault(o => o.gameObject.activeInHierarchy && o.GetComponentsInChildren<Collider>(false).Any(c => c.enabled));
        }

        /// <summary>Text typed into a field: its input's text, or the label that shows it.</summary>
        static void Type(string path, string text)
        {
            var go = Target(path);
            if (go == null) return;
            var input = go.GetComponent<UIInput>();
            var label = go.GetComponent<UILabel>();
            if (input != null) input.text = text;
            else if (label != null) label.text = text;
            else Console.WriteLine("start: '" + path + "' takes no text");
        }

        /// <summary>A finger put on the object and lifted.</summary>
        public static void Tap(string path)
        {
            var go = Target(path);
            if (go == null) return;
            var camera = TownCamera(go);
            var uncovered = new List<Collider>();
            var position = camera == null ? ScreenPoint(go) : FingerOn(go, camera, uncovered);
            Put(position, TouchPhase.Began);
            if (camera == null)
            {
                go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                var gesture = new TapGesture { Position = position, StartPosition = position, Selection = go, StartSelection = go };
                foreach (TapRecognizer r in UnityEngine.Object.FindObjectsOfType(typeof(TapRecognizer))) r.Raise(gesture);
            }
            GamePlayer.Frame();
            Lift(position, uncovered);
        }

        /// <summary>A finger put on the object, moved by (dx, dy) screen pixels over a few frames, and lifted.</summary>
        public static void Drag(string path, float dx, float dy)
        {
            var go = Target(path);
            if (go == null) return;
            var step = new Vector2(dx, dy) / DragFrames;
            var camera = TownCamera(go);
            var uncovered = new List<Collider>();
            var start = camera == null ? ScreenPoint(go) : FingerOn(go, camera, uncovered);
            if (camera == null) go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            for (int i = 0; i <= DragFrames; i++)
            {
                var position = start + step * i;
                Put(position, i == 0 ? TouchPhase.Began : TouchPhase.Moved);
                if (camera == null && i > 0) go.SendMessage("OnDrag", step, SendMessageOptions.DontRequireReceiver);
                if (camera != null)
                {
                    var gesture = new DragGesture
                    {
                        Phase = i == 0 ? ContinuousGesturePhase.Started : ContinuousGesturePhase.Updated, DeltaMove = i == 0 ? Vector2.zero : step,
                        StartPosition = start, Position = position, StartSelection = go, Selection = go, ElapsedTime = i * EngineLoop.FrameTime,
                    };
                    foreach (DragRecognizer r in UnityEngine.Object.FindObjectsOfType(typeof(DragRecognizer))) r.Raise(gesture);
                }
                GamePlayer.Frame();
            }
            var end = start + step * DragFrames;
            if (camera == null) go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            else
            {
                var ended = new DragGesture { Phase = ContinuousGesturePhase.Ended, StartPosition = start, Position = end, StartSelection = go, Selection = go };
                foreach (DragRecognizer r in UnityEngine.Object.FindObjectsOfType(typeof(DragRecognizer))) r.Raise(ended);
            }
            Lift(end, uncovered);
        }

        /// <summary>The finger as the engine's input shows it this frame (the first touch, the mouse's left button).</summary>
        static void Put(Vector2 position, TouchPhase phase)
        {
            Input.Finger = new Touch { position = position, phase = phase, tapCount = 1, deltaTime = EngineLoop.FrameTime };
        }

        /// <summary>The finger lifted: its last frame on the screen, then none; what was set aside for it comes back.</summary>
        static void Lift(Vector2 position, List<Collider> uncovered)
        {
            Put(position, TouchPhase.Ended);
            GamePlayer.Frame();
            Input.Finger = null;
            Cover(uncovered);
        }

        /// <summary>Where the object is on the screen, as the camera of its UI root sees it.</summary>
        static Vector2 ScreenPoint(GameObject go)
        {
            var camera = OwnCamera(go);
            return camera == null ? Vector2.zero : (Vector2)camera.WorldToScreenPoint(go.transform.position);
        }

        /// <summary>
        /// The tap manager's camera that shows the object (the town, its icons and the HUD are seen through them), or
        /// null for an object whose touches NGUI takes (a window's widgets, on a layer camera that is no tap receiver).
        /// </summary>
        static Camera TownCamera(GameObject go)
        {
            var taps = TapManager.Instance;
            if (taps == null || !taps.isActiveAndEnabled || taps.tapReceiverCameras == null) return null;
            var own = OwnCamera(go);
            return own != null && taps.tapReceiverCameras.Contains(own) ? own : null;
        }

        /// <summary>The camera of the object's UI root: the nearest camera beside it or beside one of its parents.</summary>
        static Camera OwnCamera(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
                foreach (Transform sibling in (IEnumerable<Transform>)(t.parent != null ? t.parent.Cast<Transform>() : Enumerable.Empty<Transform>()))
                {
                    var camera = sibling.GetComponent<Camera>();
                    if (camera != null && camera.enabled && sibling.gameObject.activeInHierarchy && (camera.cullingMask & (1 << go.layer)) != 0) return camera;
                }
            return null;
        }

        /// <summary>
        /// Where on the screen a finger touches the object: its collider's centre as its camera sees it. The blank
        /// placeholders have no layout (they sit where the code puts them, many at one spot), so what the tap manager's
        /// cameras would meet before the object there is set aside until the finger is lifted (`uncovered`).
        /// </summary>
        static Vector2 FingerOn(GameObject go, Camera own, List<Collider> uncovered)
        {
            var collider = go.GetComponent<Collider>();
            Vector2 point = own.WorldToScreenPoint(collider != null ? collider.bounds.center : go.transform.position);
            foreach (var camera in TapManager.Instance.tapReceiverCameras.Where(c => c != null))
            {
                var hits = Physics.RaycastAll(camera.ScreenPointToRay(point), Mathf.Infinity, camera.cullingMask).OrderBy(h => h.distance).Select(h => h.collider).ToList();
                int reached = hits.FindIndex(c => c.gameObject == go);
                foreach (var c in reached < 0 ? hits : hits.Take(reached)) { Physics.PassedThrough.Add(c); uncovered.Add(c); }
                if (reached >= 0) break;
            }
            return point;
        }

        static void Cover(List<Collider> uncovered)
        {
            foreach (var c in uncovered) Physics.PassedThrough.Remove(c);
        }

        /// <summary>
        /// What the player sees: each window SE9UIManager shows, layer by layer from the back, with its labels' texts
        /// and the objects in it that take a tap; the tutorial finger; then what else takes a tap (the HUD, the town),
        /// each with its labels' texts.
        /// </summary>
        public static string Screen()
        {
            var text = new StringBuilder();
            var listed = new HashSet<GameObject>();
            var paths = Shown();
            var modal = Modal();
            var manager = SE9UIManager.Instance;
            if (manager != null && manager.Layers != null)
                foreach (var layer in manager.Layers.Where(l => l != null))
                    foreach (var shown in layer.GetComponentsInChildren<MonoBehaviour>(false).Where(b => b is SE9UIWindow || b is SE9UIListView))
                    {
                        var window = shown as SE9UIWindow;
                        text.Append("window ").Append(layer.name).Append(": ").Append(Path(shown.gameObject)).Append(" (").Append(shown.GetType().Name);
                        if (window != null) text.Append(", ").Append(window.State);
                        text.AppendLine(")");
                        Labels(text, shown);
                        foreach (var c in shown.GetComponentsInChildren<Collider>(false))
                            if (c.enabled && listed.Add(c.gameObject) && Heard(c.gameObject, modal)) text.Append("  tap ").AppendLine(Tappable(c.gameObject, paths));
                    }
            // The side panel a tap on the town opens (a building's, a resident's), with its labels' texts.
            foreach (LSPanel panel in UnityEngine.Object.FindObjectsOfType(typeof(LSPanel)))
                if (panel.IsShown)
                {
                    text.Append("side panel: ").Append(Path(panel.gameObject)).Append(" (").Append(panel.GetType().Name).AppendLine(")");
                    Labels(text, panel);
                }
            // The tutorial finger, while it shows, and what it points at.
            var tutor = UnityEngine.Object.FindObjectOfType(typeof(Tutor)) as Tutor;
            const System.Reflection.BindingFlags own = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            var finger = tutor == null ? null : typeof(Tutor).GetField("finger", own).GetValue(tutor) as Transform;
            var pointed = tutor == null ? null : typeof(Tutor).GetField("currentTarget", own).GetValue(tutor) as Transform;
            if (finger != null && finger.gameObject.activeInHierarchy && pointed != null) text.Append("tutorial finger: at ").AppendLine(Path(pointed.gameObject));
            var others = UnityEngine.Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>()
                .Where(c => c.enabled && c.gameObject.activeInHierarchy && !listed.Contains(c.gameObject) && (TownCamera(c.gameObject) != null || Heard(c.gameObject, modal)))
                .GroupBy(c => Tappable(c.gameObject, paths)).OrderBy(g => g.Key, StringComparer.Ordinal).ToList();
            if (others.Count > 0) text.AppendLine("elsewhere:");
            foreach (var other in others)
            {
                text.Append("  tap ").AppendLine(other.Key);
                Labels(text, other.First());
            }
            return text.ToString();
        }

        /// <summary>The texts of its labels shown, those drawn with the system font (a player's name) among them.</summary>
        static void Labels(StringBuilder text, Component shown)
        {
            foreach (var label in shown.GetComponentsInChildren<UIWidget>(false))
            {
                var said = label is UILabel ? ((UILabel)label).text : label is UISysFontLabel ? ((UISysFontLabel)label).Text : null;
                if (label.enabled && !string.IsNullOrEmpty(said)) text.Append("  label ").Append(label.name).Append(": ").AppendLine(said.Replace("\n", " / "));
            }
        }

        /// <summary>The game state, the area, the player's level, coins, marbles and hearts, the carnival while it is open, and the buildings (name and level).</summary>
        public static string State()
        {
            var text = new StringBuilder("state: game ").Append(LSGameManager.GameState);
            var context = LSGameManager.GameContext;
            // While the game (re)launches, its player or town may not be loaded yet.
            if (context == null || context.Player == null || context.Street == null || context.Street.PlayerBuildings == null)
                return text.Append(", no player").ToString();
            var player = context.Player;
            text.Append(", scene ").Append(LSGameManager.CurrentScene)
                .Append(", level ").Append((int)player.Level)
                .Append(", coins ").Append(player.Coin)
                .Append(", marbles ").Append((int)player.Marble)
                .Append(", hearts ").Append((int)player.Heart);
            // The carnival, while it is open (the sky, the music and the draining melody gauge show it).
            var carnival = UnityEngine.Object.FindObjectOfType(typeof(Carnival)) as Carnival;
            if (carnival != null && carnival.IsCarnivalOpen) text.Append(", carnival open");
            var buildings = context.Street.PlayerBuildings.Select(b => (b.BuildingData != null ? b.BuildingData.Name : "?") + " " + b.Level).ToList();
            text.Append(", buildings ").Append(buildings.Count);
            if (buildings.Count > 0) text.Append(": ").Append(string.Join(", ", buildings));
            return text.ToString();
        }

        /// <summary>The objects shown (active in the hierarchy) by path, each path's in the order they came into being.</summary>
        static Dictionary<string, List<GameObject>> Shown()
        {
            var shown = new Dictionary<string, List<GameObject>>();
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
            {
                List<GameObject> named;
                var path = Path(t.gameObject);
                if (!shown.TryGetValue(path, out named)) shown[path] = named = new List<GameObject>();
                named.Add(t.gameObject);
            }
            return shown;
        }

        /// <summary>The path a tap takes to reach the object: its path, with its number where others share it.</summary>
        static string Tappable(GameObject go, Dictionary<string, List<GameObject>> shown)
        {
            var path = Path(go);
            int n = shown[path].IndexOf(go) + 1;
            return n > 1 ? path + "#" + n : path;
        }

        /// <summary>The object's path from the root, as GameObject.Find takes it.</summary>
        public static string Path(GameObject go)
        {
            var names = new List<string>();
            for (var t = go.transform; t != null; t = t.parent) names.Add(t.name);
            names.Reverse();
            return string.Join("/", names);
        }
    }
}
