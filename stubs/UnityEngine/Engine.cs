// Stand-in for the Unity engine's frame loop and its static services: Engine runs Start, Update,
// coroutines, Invoke, tweens and the end-of-frame Destroy in real time; Time, Input, Application,
// PlayerPrefs (kept in PlayerPrefs.txt in the working folder), JsonUtility and the inspector attributes.
using System.Diagnostics;
using System.Reflection;
using System.Text.Json;
using DG.Tweening;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<MonoBehaviour> behaviours = new();
        internal static readonly List<Coroutine> routines = new();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new();
        internal static readonly List<Tween> tweens = new();
        internal static readonly List<GameObject> doomed = new();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();

        /// <summary>Exceptions the scripts threw; the engine reports them and goes on, as Unity does.</summary>
        public static readonly List<Exception> Errors = new();

        public static bool Pending => routines.Count + invokes.Count + tweens.Count + doomed.Count > 0
            || behaviours.Any(b => b.awoken && !b.started && b.isActiveAndEnabled);

        /// <summary>
        /// Calls only Start and Update on behaviours, while Unity also runs LateUpdate, FixedUpdate
        /// and other messages each frame.
        /// </summary>
        public static void Frame()
        {
            Time.Tick();
            foreach (var b in behaviours.ToList())
                if (b.awoken && !b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            foreach (var b in behaviours.ToList())
                if (b.started && b.isActiveAndEnabled) Call(b, "Update");
            foreach (var r in routines.ToList())
                if (r.owner == null || !r.owner.gameObject.activeInHierarchy || r.Step()) routines.Remove(r);
            foreach (var i in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(i);
                if (i.owner != null) Call(i.owner, i.method);
            }
            foreach (var t in tweens.ToList())
            {
                bool done;
                try { done = t.target is Object o && o == null || t.Tick(Time.deltaTime); }
                catch (Exception e) { Report(e); done = true; }
                if (done) tweens.Remove(t);
            }
            Input.mouseScrollDelta = Vector2.zero;
            foreach (var go in doomed.ToList()) Kill(go);
            doomed.Clear();
        }

        /// <summary>Runs frames in real time until nothing is pending, or for at least the given seconds.</summary>
        public static void RunUntilIdle(float minSeconds = 0, float maxSeconds = 30)
        {
            float start = Time.time;
            do
            {
                Frame();
                Thread.Sleep(10);
            } while ((Pending || Time.time - start < minSeconds) && Time.time - start < maxSeconds);
        }

        static void Kill(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Transform child in go.transform) Kill(child.gameObject);
            foreach (var c in go.components)
            {
                if (c is MonoBehaviour m)
                {
                    if (m.awoken) Call(m, "OnDestroy");
                    behaviours.Remove(m);
                }
                c.destroyed = true;
            }
            go.destroyed = true;
            go.transform.SetParent(null);
        }

        internal static void Call(object target, string name)
        {
            var key = (target.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
                methods[key] = method = target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            // A Start that returns IEnumerator is invoked and its enumerator dropped, so it does
            // not run as a coroutine as it would in Unity.
            try { method?.Invoke(target, null); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        public static void Report(Exception e)
        {
            Errors.Add(e);
            Console.Error.WriteLine(e);
        }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static float lastFrame;
        /// <summary>Real time, also between frames, so a wait started by a typed command keeps its length.</summary>
        public static float time => (float)clock.Elapsed.TotalSeconds;
        /// <summary>At most 0.05 s, so the first frame after a pause does not jump a tween to its end.</summary>
        public static float deltaTime { get; private set; }

        internal static void Tick()
        {
            deltaTime = Math.Min(time - lastFrame, 0.05f);
            lastFrame = time;
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
    }

    public static class Application
    {
        /// <summary>Set by Quit; the player ends when it sees it.</summary>
        public static bool quitRequested { get; private set; }
        /// <summary>
        /// Only sets the flag, while Unity's Quit shuts the player down itself.
        /// </summary>
        public static void Quit() => quitRequested = true;
    }

    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";

        static Dictionary<string, string> Load() => File.Exists(FileName)
            ? File.ReadAllLines(FileName).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue = 0) =>
            Load().TryGetValue(key, out var value) && int.TryParse(value, out var n) ? n : defaultValue;

        public static void SetInt(string key, int value)
        {
            var prefs = Load();
            prefs[key] = value.ToString();
            // Rewrites the whole file on each call, while Unity keeps set values in memory until
            // PlayerPrefs.Save or quitting.
            File.WriteAllLines(FileName, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Private fields marked SerializeField are left unset and public properties are filled
        /// here, while Unity's JsonUtility fills those fields and skips properties.
        /// </summary>
        static readonly JsonSerializerOptions options = new() { IncludeFields = true };
        /// <summary>Fills the public fields by name; keys with no field are skipped.</summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;
        public static float Sin(float f) => MathF.Sin(f);
        public static float Max(float a, float b) => MathF.Max(a, b);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}
