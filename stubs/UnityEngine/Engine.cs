// Stand-in for the Unity engine: the scene, its frames and the engine's static services.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The engine's part that Unity does out of sight: the scene's objects and its frames.</summary>
    public static class Engine
    {
        internal struct Pending { public MonoBehaviour owner; public string method; public float at; }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Pending> invokes = new List<Pending>();
        internal static List<Object> toDestroy = new List<Object>();
        internal static bool started;
        internal static int frameCount;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public const float deltaTime = 1 / 50f;
        public static bool quit;
        public static IReadOnlyList<GameObject> Objects => objects;

        /// <summary>Drops the scene and every engine state, for a new start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects) go.destroyed = true;
            objects = new List<GameObject>();
            coroutines.Clear(); invokes.Clear(); toDestroy.Clear(); Resources.assets.Clear();
            started = quit = false;
            frameCount = 0;
            Input.Reset();
            AudioListener.volume = 1f;
            PlayerPrefs.path = null;
        }

        /// <summary>Takes a built object and its children out of the scene, as a prefab.</summary>
        public static GameObject Asset(GameObject go)
        {
            foreach (Transform t in Hierarchy(go.transform)) { t.gameObject.asset = true; objects.Remove(t.gameObject); }
            return go;
        }

        /// <summary>The scene's start: Awake and OnEnable of active objects, in creation order.</summary>
        public static void Start()
        {
            started = true;
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray()) Awaken(c);
        }

        /// <summary>One frame: input, Start, Update, Invoke, coroutines, then Destroy.</summary>
        public static void Frame()
        {
            frameCount++;
            Input.Apply();
            List<Behaviour> live = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Behaviour>()).ToList();
            foreach (Behaviour b in live)
                if (b && b.enabled && !b.started && b.gameObject.activeInHierarchy) { b.started = true; Call(b, "Start"); }
            foreach (Behaviour b in live)
                if (b && b.enabled && b.started && b.gameObject.activeInHierarchy) Call(b, "Update");
            foreach (Pending p in invokes.Where(p => Reached(p.at)).ToList())
            {
                invokes.Remove(p);
                if (p.owner) Call(p.owner, p.method);
            }
            foreach (Coroutine co in coroutines.ToList())
                if (!co.done && co.owner && co.Ready()) co.Step();
            coroutines.RemoveAll(co => co.done || !co.owner);
            foreach (Object o in toDestroy.ToList()) Kill(o);
            toDestroy.Clear();
        }

        /// <summary>Whether the frames' time has come to a moment, within float rounding.</summary>
        internal static bool Reached(float at) => Time.time >= at - 1e-5f;

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo m))
                methods[(type, name)] = m = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return m;
        }

        /// <summary>Calls a lifecycle or message method by name, as Unity finds them.</summary>
        internal static void Call(Component c, string name) => Method(c.GetType(), name)?.Invoke(c, null);

        internal static void SendMessage(GameObject go, string name)
        {
            foreach (Component c in go.components.ToArray()) Call(c, name);
        }

        internal static IEnumerable<Transform> Hierarchy(Transform t) => new[] { t }.Concat(t.children.ToArray().SelectMany(Hierarchy));

        internal static List<Behaviour> Behaviours(GameObject go) =>
            Hierarchy(go.transform).Where(t => t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.components.OfType<Behaviour>()).ToList();

        internal static void Awaken(Component c)
        {
            if (!(c is Behaviour b) || b.awoken) return;
            b.awoken = true;
            Call(b, "Awake");
            if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static void Wake(GameObject go)
        {
            if (!started || !go.activeInHierarchy) return;
            foreach (Behaviour b in Behaviours(go))
                if (!b.awoken) Awaken(b);
                else if (b.enabled) Call(b, "OnEnable");
        }

        internal static void Sleep(List<Behaviour> wereActive)
        {
            foreach (Behaviour b in wereActive)
                if (b.awoken && b.enabled) Call(b, "OnDisable");
            coroutines.RemoveAll(co => !co.owner || !co.owner.gameObject.activeInHierarchy);
        }

        internal static void Kill(Object o)
        {
            if (!o) return;
            // A destroyed component is only marked and removed, with no OnDisable or OnDestroy
            // call, while Unity sends OnDisable and OnDestroy to a destroyed active MonoBehaviour.
            if (o is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); return; }
            GameObject go = (GameObject)o;
            List<Behaviour> active = Behaviours(go);
            Sleep(active);
            foreach (Behaviour b in active) if (b.awoken) Call(b, "OnDestroy");
            go.transform.SetParent(null, false);
            foreach (Transform t in Hierarchy(go.transform).ToList()) { t.gameObject.destroyed = true; objects.Remove(t.gameObject); }
        }

        /// <summary>
        /// Clones the whole hierarchy: public fields are copied, references into the hierarchy (also in
        /// lists) point at the clones, private fields keep their initialisers.
        /// </summary>
        internal static Object Clone(Object original, bool wake = true)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(src.transform, null, map);
            root.name = src.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                {
                    var to = (Component)pair.Value;
                    if (from is Behaviour fb) ((Behaviour)to).enabled = fb.enabled;
                    foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                        f.SetValue(to, Remap(f.GetValue(from), map));
                }
            if (wake) Wake(root);
            return map[original];
        }

        static GameObject CloneTree(Transform t, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject from = t.gameObject;
            var go = new GameObject(from.name, from.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
                { tag = from.tag, layer = from.layer };
            go.SetActive(from.activeSelf);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = t.localPosition;
            go.transform.localRotation = t.localRotation;
            go.transform.localScale = t.localScale;
            map[from] = go;
            map[t] = go.transform;
            foreach (Component c in from.components)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in t.children) CloneTree(child, go.transform, map);
            return go;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object to) ? to : o;
            if (!(value is IList list) || !value.GetType().IsGenericType) return value;
            var copy = (IList)Activator.CreateInstance(value.GetType());
            foreach (object item in list) copy.Add(Remap(item, map));
            return copy;
        }

        public static void Pointer(Vector3 screen, bool pressed) => Input.pending.Add((screen, pressed));
        public static void Key(KeyCode key) => Input.pendingKeys.Add(key);
    }

    public static class Time
    {
        /// <summary>
        /// Time moves a fixed 1/50 second per frame, counted from the frame number, while Unity
        /// uses real elapsed time. For example, after 100 frames Time.time is 2.
        /// </summary>
        public static float time => Engine.frameCount / 50f;
        public static float deltaTime => Engine.deltaTime;
        /// <summary>
        /// This is the same frame-counted time, while Unity's realtimeSinceStartup follows the real
        /// clock.
        /// </summary>
        public static float realtimeSinceStartup => time;
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        internal static List<(Vector3, bool)> pending = new List<(Vector3, bool)>();
        internal static List<KeyCode> pendingKeys = new List<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();
        static bool pressed;
        static GameObject pressedOn;

        public static Vector3 mousePosition { get; private set; }
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void Reset()
        {
            pending.Clear(); pendingKeys.Clear(); down.Clear();
            pressed = false; pressedOn = null; mousePosition = Vector3.zero;
        }

        /// <summary>Pressing sends OnMouseDown to the collider under the pointer; releasing sends OnMouseUp to it.</summary>
        internal static void Apply()
        {
            down = new HashSet<KeyCode>(pendingKeys);
            pendingKeys.Clear();
            foreach ((Vector3 pos, bool press) in pending.ToList())
            {
                mousePosition = pos;
                if (press && !pressed)
                {
                    pressedOn = Physics2D.At(Camera.main.ScreenToWorldPoint(pos), ~0)?.gameObject;
                    if (pressedOn) Engine.SendMessage(pressedOn, "OnMouseDown");
                }
                else if (!press && pressed && pressedOn) Engine.SendMessage(pressedOn, "OnMouseUp");
                pressed = press;
            }
            pending.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 720 by 1280, while Unity reports the actual window or display
        /// size.
        /// </summary>
        public static int width => 720;
        public static int height => 1280;
    }

    public static class Application
    {
        /// <summary>The stand-in is the player, never the editor.</summary>
        public static bool isPlaying => true;
        /// <summary>
        /// Quit only prints and sets Engine.quit, while Unity closes the player.
        /// </summary>
        public static void Quit() { Console.WriteLine("quit"); Engine.quit = true; }
        /// <summary>
        /// OpenURL only prints the URL, while Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("open url: " + url);
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Kept in the file that the setting UNITY_PLAYERPREFS names (PlayerPrefs.txt by default).</summary>
    public static class PlayerPrefs
    {
        internal static string path;
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values
        {
            get
            {
                string file = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? "PlayerPrefs.txt";
                if (path == file) return values;
                path = file;
                values = File.Exists(file)
                    ? File.ReadAllLines(file).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1])
                    : new Dictionary<string, string>();
                return values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            // The whole file is rewritten on every Set, so values are written at once, while Unity
            // keeps changes in memory until PlayerPrefs.Save or quitting.
            File.WriteAllLines(path, values.Select(p => p.Key + "\t" + p.Value));
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int def) => Values.TryGetValue(key, out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : def;
        public static float GetFloat(string key, float def) => Values.TryGetValue(key, out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : def;
        public static string GetString(string key) => Values.TryGetValue(key, out string v) ? v : string.Empty;
    }

    /// <summary>Returns what the scene registered under a path.</summary>
    public static class Resources
    {
        internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static void Add(string path, Object asset) => assets[path] = asset;
        public static Object Load(string path, Type type) =>
            assets.TryGetValue(path, out Object o) && type.IsInstanceOfType(o) ? o : null;
    }

    /// <summary>A real HTTP GET; HttpClient takes its proxy from HTTP_PROXY.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly System.Threading.Tasks.Task<HttpResponseMessage> request;
        byte[] body;
        public string error { get; private set; }

        public WWW(string url) { request = client.GetAsync(url); }

        internal void Finish()
        {
            if (body != null || error != null) return;
            try
            {
                HttpResponseMessage response = request.Result;
                body = response.Content.ReadAsByteArrayAsync().Result;
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) { error = e.GetBaseException().Message; body = Array.Empty<byte>(); }
        }

        public string text { get { Finish(); return System.Text.Encoding.UTF8.GetString(body); } }

        /// <summary>Blank, with the size that a PNG header gives (8x8 otherwise).</summary>
        public Texture2D texture
        {
            get
            {
                Finish();
                bool png = body.Length >= 24 && body[1] == 'P' && body[2] == 'N' && body[3] == 'G';
                return png ? new Texture2D(BigEndian(16), BigEndian(20)) : new Texture2D(8, 8);
            }
        }

        int BigEndian(int at) => body[at] << 24 | body[at + 1] << 16 | body[at + 2] << 8 | body[at + 3];
    }

    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
}
