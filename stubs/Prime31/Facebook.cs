// Stand-in for Prime31's Facebook plug-in on Android: a social-service stand-in that logs each dialog and completes it the next frame with a post URL.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public static class FacebookAndroid
    {
        public static Dictionary<string, string> LastDialogParameters;
        static int posts;

        public static void init(bool printKeyHash)
        {
            Debug.Log("Facebook: init");
        }

        public static void showDialog(string method, Dictionary<string, string> parameters)
        {
            foreach (KeyValuePair<string, string> p in parameters)
            {
                Debug.Log("Facebook: " + method + " " + p.Key + "=" + p.Value);
            }
            LastDialogParameters = parameters;
            // Unlike the plug-in, nothing is shown and every dialog succeeds, raising this
            // numbered URL once Player.frame differs from its value at the call; the failure
            // events never fire.
            string url = "fbconnect://success?post_id=" + ++posts;
            int frame = Player.frame;
            Action done = null;
            done = () =>
            {
                if (Player.frame != frame)
                {
                    Player.AfterFrame -= done;
                    FacebookManager.Raise(url);
                }
            };
            Player.AfterFrame += done;
        }
    }

    public static class FacebookManager
    {
        public static event Action<string> dialogCompletedWithUrlEvent;
        public static event Action<string> dialogFailedEvent;
        public static event Action<string> loginFailedEvent;

        internal static void Raise(string url)
        {
            dialogCompletedWithUrlEvent?.Invoke(url);
        }
    }
}
