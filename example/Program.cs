// The Unity player's part: sets the player up, loads Main and turns typed commands into input, one frame after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Last coordinates from touch or move; lift takes none and ends the touch here, for
        /// example at (100, 200) after "touch 100 200", or at (0, 0) before any touch.
        /// </summary>
        static Vector2 last;

        public static void Main(string[] args)
        {
            Start(args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "ObviZoData"));
            string line;
            // Ends when the player has quit, when input runs out or when a line reads quit, with
            // spaces around it allowed; a command that throws is printed and reading goes on.
            while (!Player.HasQuit && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    Command(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        // Sets the player up as the device would, with its data in dataPath, and loads Main.
        public static void Start(string dataPath)
        {
            Player.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
            Player.PersistentDataPath = dataPath;
            // Created before anything runs, so the folder exists even on a first run.
            Directory.CreateDirectory(Player.PersistentDataPath);
            Player.RegisterScene("Main", MainScene.Build);
            Player.RegisterScene("ConnectDotsGame", ConnectDotsScene.Build);
            Servers.FeedbackServer.Serve();
            Servers.CloudinaryServer.Accounts[MainScene.CloudinaryKey] = MainScene.CloudinarySecret;
            Servers.CloudinaryServer.Serve();
            // This comes after the rest of the setup, so the paths, both scenes and both servers
            // are in place while Main is built and runs its first frame.
            Player.LoadScene("Main");
            Player.Frame();
        }

        // One typed command, then one frame.
        public static void Command(string line)
        {
            // Blank lines run no frame; if Run throws, the frame is skipped as well and Main's
            // loop prints the exception.
            if (line.Trim().Length > 0)
            {
                // At most three words: verb, object path and the rest. The rest keeps its spaces,
                // so "type Canvas/Field hello world" types "hello world", and a path ends at its
                // first space.
                Run(line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries));
                Player.Frame();
            }
        }

        /// <summary>
        /// Invariant culture, so "0.5" parses alike on every machine; bad text throws
        /// FormatException.
        /// </summary>
        static float F(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        static void Run(string[] a)
        {
            // Empty for a lone verb; unless some object's path is empty too, Find then fails and
            // the verb is reported as unknown.
            string arg = a.Length > 1 ? a[1] : "";
            if (a[0] == "screen")
            {
                Dictionary<GameObject, string> paths = Paths();
                // Prints one line per active, unhidden object with an enabled Text or UILabel, in
                // Player.Objects order; an enabled Text wins over a UILabel.
                foreach (GameObject go in Player.Objects.Where(g => g.activeInHierarchy && !Hidden(g.transform)))
                {
                    Text t = go.GetComponent<Text>();
                    UILabel l = go.GetComponent<UILabel>();
                    if (t != null && t.enabled || l != null && l.enabled)
                    {
                        Console.WriteLine(paths[go] + ": " + (t != null && t.enabled ? t.text : l.text));
                    }
                }
                return;
            }
            if (a[0] == "touch" || a[0] == "move")
            {
                // A missing y throws here before last changes.
                last = new Vector2(F(arg), F(a[2]));
                Player.Touch(a[0] == "touch" ? TouchPhase.Began : TouchPhase.Moved, last.x, last.y);
                return;
            }
            if (a[0] == "lift")
            {
                Player.Touch(TouchPhase.Ended, last.x, last.y);
                return;
            }
            if (a[0] == "key")
            {
                if (arg == "escape")
                {
                    Player.Key(KeyCode.Escape);
                }
                else
                {
                    Console.WriteLine("Unknown key: " + arg);
                }
                return;
            }
            if (a[0] == "wait")
            {
                Player.Wait(F(arg));
                return;
            }
            GameObject o = Find(arg);
            if (o == null)
            {
                // With a path given, only the missing object is reported, even if the verb is
                // unknown too.
                Console.WriteLine(a.Length > 1 ? "No object at path " + arg : "Unknown command: " + string.Join(" ", a));
                return;
            }
            Button b = o.GetComponent<Button>();
            Image img = o.GetComponent<Image>();
            switch (a[0])
            {
                case "tap":
                    // A Button is tapped only if its object is active, it is interactable and an
                    // enabled Image is on the same object; otherwise "Nothing to tap" is printed.
                    if (b != null && o.activeInHierarchy && img != null && img.enabled && b.interactable)
                    {
                        b.onClick.Invoke();
                    }
                    else if (b == null && o.activeInHierarchy && o.GetComponentsInChildren<MonoBehaviour>().Any(m => m.gameObject == o && m.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null))
                    {
                        // This is reached only without a Button, when some script on this object
                        // itself, not on a child, has an OnClick method, public or not, such as
                        // Clickable's private one.
                        o.SendMessage("OnClick");
                    }
                    else
                    {
                        Console.WriteLine("Nothing to tap at " + arg);
                    }
                    break;
                case "press":
                case "release":
                    // No activity check; press sends true, release false.
                    o.SendMessage("OnPress", a[0] == "press");
                    break;
                case "type":
                    InputField f = Get<InputField>(o, arg);
                    // Appends one character at a time, each a separate change to text; with no
                    // InputField or no text, nothing is typed.
                    foreach (char c in f != null && a.Length > 2 ? a[2] : "")
                    {
                        f.text = f.text + c;
                    }
                    break;
                case "toggle":
                    Toggle tg = Get<Toggle>(o, arg);
                    if (tg != null)
                    {
                        tg.isOn = !tg.isOn;
                    }
                    break;
                case "scroll":
                    ScrollRect s = Get<ScrollRect>(o, arg);
                    if (s == null)
                    {
                        break;
                    }
                    // Only the vertical normalized position changes. One extra frame then runs
                    // with velocity (0, 500) before the velocity is zeroed, so scroll runs two
                    // frames, counting the one after the command.
                    s.normalizedPosition = new Vector2(s.normalizedPosition.x, F(a[2]));
                    s.velocity = new Vector2(0, 500);
                    Player.Frame();
                    s.velocity = Vector2.zero;
                    break;
                case "show":
                    Show(o);
                    break;
                default:
                    Console.WriteLine("Unknown command: " + a[0]);
                    break;
            }
        }

        // Under a page that its animation keeps hidden, or on a canvas that a camera renders into a texture.
        static bool Hidden(Transform t)
        {
            // Starts at the object itself and climbs to the root, so a match anywhere above hides
            // it; only Animator layer 0 is checked.
            for (; t != null; t = t.parent)
            {
                Animator a = t.GetComponent<Animator>();
                Camera c = t.GetComponent<Camera>();
                if (a != null && a.GetCurrentAnimatorStateInfo(0).IsName("PageHidden") || c != null && c.targetTexture != null)
                {
                    return true;
                }
            }
            return false;
        }

        static T Get<T>(GameObject o, string path) where T : Component
        {
            T c = o.GetComponent<T>();
            if (c == null)
            {
                Console.WriteLine("No " + typeof(T).Name + " at " + path);
            }
            return c;
        }

        static void Show(GameObject o)
        {
            Vector3 p = o.transform.position;
            Vector2 s = p;
            // First active camera that draws to the screen, in Player.Objects order.
            Camera cam = Player.Objects.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.targetTexture == null && c.gameObject.activeInHierarchy);
            // RectTransform positions are printed as screen positions unchanged. Other objects map
            // through the camera orthographically, with k world units per pixel: orthographicSize
            // 5 and Screen.height 1000 give k = 0.01, so x = 1 with the camera at x = 0 on an
            // 800-pixel-wide screen prints 1 / 0.01 + 400 = 500. Without a camera, world x and y
            // are printed.
            if (!(o.transform is RectTransform) && cam != null)
            {
                float k = 2 * cam.orthographicSize / Screen.height;
                s = new Vector2((p.x - cam.transform.position.x) / k + Screen.width / 2f, (p.y - cam.transform.position.y) / k + Screen.height / 2f);
            }
            Console.WriteLine(Paths()[o] + ": active " + o.activeInHierarchy + ", world " + p + ", screen " + s);
            Text t = o.GetComponent<Text>();
            Image i = o.GetComponent<Image>();
            RawImage r = o.GetComponent<RawImage>();
            Button b = o.GetComponent<Button>();
            InputField f = o.GetComponent<InputField>();
            Toggle tg = o.GetComponent<Toggle>();
            UILabel l = o.GetComponent<UILabel>();
            UIWidget w = o.GetComponent<UIWidget>();
            if (t != null) Console.WriteLine("  Text \"" + t.text + "\" enabled " + t.enabled + " color " + t.color);
            if (i != null) Console.WriteLine("  Image enabled " + i.enabled + " sprite " + (i.sprite != null ? i.sprite.name : "none") + " color " + i.color);
            if (r != null) Console.WriteLine("  RawImage enabled " + r.enabled + " texture " + (r.texture != null ? r.texture.name + " " + r.texture.width + "x" + r.texture.height : "none"));
            if (b != null) Console.WriteLine("  Button interactable " + b.interactable);
            if (f != null) Console.WriteLine("  InputField \"" + f.text + "\"");
            if (tg != null) Console.WriteLine("  Toggle isOn " + tg.isOn);
            // UISprite, UITexture and UILabel print their own type name; only a UILabel adds its
            // text.
            if (w != null) Console.WriteLine("  " + w.GetType().Name + (l != null ? " \"" + l.text + "\"" : "") + " enabled " + w.enabled + " color " + w.color);
        }

        // Each object's path from its scene root; a name repeated among siblings gets [n] from the second on.
        static Dictionary<GameObject, string> Paths()
        {
            Dictionary<GameObject, string> paths = new Dictionary<GameObject, string>();
            // The null key holds the scene roots, the first entries the stack pops.
            ILookup<Transform, GameObject> children = Player.Objects.ToLookup(g => g.transform.parent);
            Stack<(Transform, string)> todo = new Stack<(Transform, string)>();
            todo.Push((null, ""));
            while (todo.Count > 0)
            {
                (Transform parent, string prefix) = todo.Pop();
                // Counts are per parent, so three siblings named Item become Item, Item[1] and
                // Item[2], while equal names under different parents get no index.
                Dictionary<string, int> seen = new Dictionary<string, int>();
                foreach (GameObject g in children[parent])
                {
                    int n = seen.GetValueOrDefault(g.name);
                    seen[g.name] = n + 1;
                    paths[g] = prefix + g.name + (n > 0 ? "[" + n + "]" : "");
                    // Depth-first; the child's path plus a slash is the prefix for its own
                    // children.
                    todo.Push((g.transform, paths[g] + "/"));
                }
            }
            return paths;
        }

        public static GameObject Find(string path)
        {
            // Paths are rebuilt on every call; the match is exact and case-sensitive, and an
            // unknown path gives null.
            return Paths().FirstOrDefault(p => p.Value == path).Key;
        }
    }
}
