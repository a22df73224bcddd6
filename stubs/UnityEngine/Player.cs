// The Unity player's part: scenes, frames, lifecycle messages, input of the next frame (host-facing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Player
    {
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "ObviZoData");
        public static int ScreenWidth = 720, ScreenHeight = 1280;
        public static event Action AfterFrame;

        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static List<GameObject> all = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> toDestroy = new List<Object>();
        internal static List<GameObject> built;
        internal static string pendingLevel;
        internal static AsyncOperation pendingLevelOp;
        internal static int frame, hold;
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static bool HasQuit { get; internal set; }
        public static IEnumerable<GameObject> Objects => all.Where(g => !g.destroyed).ToList();

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void LoadScene(string name)
        {
            foreach (GameObject go in all.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.keep)
                {
                    Kill(go, true);
                }
            }
            all.RemoveAll(g => g.destroyed);
            Application.loadedLevelName = name;
            built = new List<GameObject>();
            try
            {
                scenes[name]();
            }
            finally
            {
                List<GameObject> made = built;
                built = null;
                foreach (GameObject go in made)
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        Refresh(c);
                    }
                }
            }
        }

        public static void Frame()
        {
            frame++;
            // Each frame advances time by a fixed step, 1/targetFrameRate or 1/30 of a second when
            // no rate is set, instead of the measured frame time Unity reports.
            Time.deltaTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
            Time.now += Time.deltaTime;
            Input.Advance();
            Triggers.Step();
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            foreach (GameObject go in all.ToArray())
            {
                scripts.AddRange(go.components.OfType<MonoBehaviour>());
            }
            foreach (MonoBehaviour m in scripts)
            {
                if (m.onEnabled && !m.started && !m.destroyed)
                {
                    m.started = true;
                    Send(m, "Start", null);
                }
            }
            // Only Start and Update are sent in a frame; FixedUpdate and LateUpdate, which Unity
            // also calls, never reach scripts here.
            foreach (MonoBehaviour m in scripts)
            {
                if (m.onEnabled && m.started && !m.destroyed)
                {
                    Send(m, "Update", null);
                }
            }
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && co.Ready())
                {
                    co.Step();
                }
            }
            coroutines.RemoveAll(co => co.done);
            for (int i = 0; i < toDestroy.Count; i++)
            {
                Object o = toDestroy[i];
                if (o is GameObject)
                {
                    Kill((GameObject)o, true);
                }
                else if (o is Component)
                {
                    // Destroying a Transform is silently ignored here, where Unity logs an error
                    // and keeps the component.
                    if (!(o is Transform))
                    {
                        KillComponent((Component)o, true);
                        ((Component)o).gameObject.components.Remove((Component)o);
                    }
                }
                else
                {
                    o.destroyed = true;
                }
            }
            toDestroy.Clear();
            all.RemoveAll(g => g.destroyed);
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                AsyncOperation op = pendingLevelOp;
                pendingLevel = null;
                LoadScene(level);
                op.isDone = true;
            }
            if (AfterFrame != null)
            {
                AfterFrame();
            }
        }

        public static void Wait(float seconds)
        {
            double end = Time.now + seconds - 1e-5;
            while (Time.now < end)
            {
                Frame();
            }
        }

        public static void Touch(TouchPhase phase, float x, float y)
        {
            Input.nextTouch = new UnityEngine.Touch { phase = phase, position = new Vector2(x, y) };
        }

        public static void Key(KeyCode key)
        {
            Input.nextKeys.Add(key);
        }

        public static void Button(string name, bool down)
        {
            (down ? Input.nextButtonsDown : Input.nextButtonsUp).Add(name);
        }

        public static void Reset()
        {
            foreach (GameObject go in all)
            {
                Kill(go, false);
            }
            all.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            Triggers.contacts.Clear();
            Input.Clear();
            pendingLevel = null;
            pendingLevelOp = null;
            built = null;
            hold = 0;
            frame = 0;
            Time.now = 0;
            Time.deltaTime = 0;
            HasQuit = false;
            Application.targetFrameRate = -1;
            Application.loadedLevelName = "";
        }

        internal static void Add(GameObject go)
        {
            all.Add(go);
            if (built != null)
            {
                built.Add(go);
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Refresh(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                RefreshTree(child.gameObject);
            }
        }

        internal static void Refresh(Component c)
        {
            if (built != null || hold > 0 || c.destroyed || c.gameObject.destroyed)
            {
                return;
            }
            if (!c.awoken && c.gameObject.activeInHierarchy)
            {
                c.awoken = true;
                Send(c, "Awake", null);
            }
            if (c is MonoBehaviour && !c.gameObject.activeInHierarchy)
            {
                ((MonoBehaviour)c).StopAllCoroutines();
            }
            bool on = c.awoken && c.IsEnabled && c.gameObject.activeInHierarchy && !c.destroyed;
            if (on != c.onEnabled)
            {
                c.onEnabled = on;
                Send(c, on ? "OnEnable" : "OnDisable", null);
            }
        }

        static void Kill(GameObject go, bool callbacks)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Kill(child.gameObject, callbacks);
            }
            foreach (Component c in go.components.ToArray())
            {
                KillComponent(c, callbacks);
            }
            go.destroyed = true;
            if (go.transform.parent != null)
            {
                go.transform.parent.children.Remove(go.transform);
            }
        }

        static void KillComponent(Component c, bool callbacks)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c is MonoBehaviour)
            {
                ((MonoBehaviour)c).StopAllCoroutines();
            }
            if (callbacks && c.onEnabled)
            {
                c.onEnabled = false;
                Send(c, "OnDisable", null);
            }
            if (callbacks && c.awoken)
            {
                Send(c, "OnDestroy", null);
            }
            c.destroyed = true;
        }

        internal static void Send(Component c, string name, object arg)
        {
            if (!(c is MonoBehaviour))
            {
                return;
            }
            MethodInfo m;
            Type type = c.GetType();
            if (!methods.TryGetValue((type, name), out m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                }
                methods[(type, name)] = m;
            }
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }
}
