// Stand-in for Unity's Application, Time, Screen, SystemInfo, Debug and their enums.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11
    }

    public enum UserAuthorization
    {
        WebCam = 1, Microphone = 2
    }

    public static class Application
    {
        /// <summary>
        /// Always reports Android, whatever the host.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static int targetFrameRate { get; set; } = -1;
        public static string loadedLevelName { get; internal set; } = "";

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Player.PersistentDataPath);
                return Player.PersistentDataPath;
            }
        }

        public static void Quit()
        {
            Player.HasQuit = true;
        }

        public static void LoadLevel(string name)
        {
            LoadLevelAsync(name);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            if (!Player.scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return op;
            }
            Player.pendingLevel = name;
            Player.pendingLevelOp = op;
            return op;
        }

        /// <summary>
        /// Authorization is granted at once and without asking; HasUserAuthorization always answers
        /// true.
        /// </summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            return new AsyncOperation { isDone = true };
        }

        public static bool HasUserAuthorization(UserAuthorization mode)
        {
            return true;
        }
    }

    public static class Time
    {
        internal static double now;
        public static float deltaTime { get; internal set; }
        public static float time => (float)now;
    }

    public static class Screen
    {
        public static int width => Player.ScreenWidth;
        public static int height => Player.ScreenHeight;
    }

    public static class SystemInfo
    {
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string deviceModel => Environment.MachineName;
    }

    public static class Debug
    {
        public static bool isDebugBuild => true;

        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }
}
