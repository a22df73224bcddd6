// Starts the app as the example does, each test in a new data folder, and keeps what it prints.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObviZo.Tests
{
    /// <summary>
    /// Every test drives the one app process through these statics, which is why parallel test runs
    /// are turned off for the assembly.
    /// </summary>
    static class Game
    {
        /// <summary>
        /// Console output since the last Start; NoErrors and the tests search it.
        /// </summary>
        public static StringWriter Log;
        /// <summary>
        /// The data folder of the current run, a new folder under the temp path.
        /// </summary>
        public static string Data;

        // A fresh process of the app: the player and the statics that src/ and the plug-ins keep are reset first.
        public static void Start(string userSave = null)
        {
            Player.Reset();
            Player.ClearServers();
            Subscription.ActiveSubscriptions.Clear();
            Syvelix.ObviZo.NewsstandController.returningFromGame = false;
            BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            // Every static delegate field of these two managers is set to null, so handlers added
            // by objects of an earlier run are dropped.
            foreach (Type t in new[] { typeof(SubscriptionManager), typeof(Prime31.FacebookManager) })
            {
                foreach (FieldInfo f in t.GetFields(statics).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
                {
                    f.SetValue(null, null);
                }
            }
            // These static collections are emptied through their own Clear method, found by
            // reflection.
            foreach ((Type t, string name) in new[] { (typeof(Syvelix.ObviZo.BackButton), "visibleButtons"),
                (typeof(Syvelix.ObviZo.ImageDatabase), "loadQueue"), (typeof(Syvelix.ObviZo.ImageDatabase), "loadedImages") })
            {
                object c = t.GetField(name, statics).GetValue(null);
                c.GetType().GetMethod("Clear").Invoke(c, null);
            }
            // sharingFinished starts each run as true.
            typeof(Syvelix.ObviZo.FacebookIntegration).GetField("sharingFinished", statics).SetValue(null, true);
            // A GUID in N form, 32 hex digits, gives each run its own folder.
            Data = Path.Combine(Path.GetTempPath(), "obvizo-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Data);
            if (userSave != null)
            {
                // A given user.save is written before the app starts, so it is in the folder from
                // the start.
                File.WriteAllText(Path.Combine(Data, "user.save"), userSave);
            }
            Log = new StringWriter();
            // From here on, console output goes to Log, including whatever Example.Program.Start
            // prints.
            Console.SetOut(Log);
            Example.Program.Start(Data);
        }

        // Typed commands, as a user gives them to the example; each runs one frame.
        public static void Do(params string[] commands)
        {
            foreach (string command in commands)
            {
                Example.Program.Command(command);
            }
        }

        public static T Get<T>(string path) where T : Component
        {
            GameObject o = Example.Program.Find(path);
            // A missing object fails the test with its path in the message.
            Assert.True(o != null, "no object at " + path);
            return o.GetComponent<T>();
        }

        public static string Text(string path)
        {
            return Get<UnityEngine.UI.Text>(path).text;
        }

        public static bool Active(string path)
        {
            GameObject o = Example.Program.Find(path);
            // Missing objects and objects under an inactive parent both read as inactive.
            return o != null && o.activeInHierarchy;
        }

        public static void NoErrors()
        {
            // Any "Error: " printed since Start fails the test.
            Assert.DoesNotContain("Error: ", Log.ToString());
        }
    }
}
