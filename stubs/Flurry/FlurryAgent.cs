// Stand-in for the Flurry analytics plug-in: logs the session and each event and keeps the events.
using System.Collections.Generic;
using UnityEngine;

namespace Syvelix.PlayKids
{
    public static class FlurryAgent
    {
        public static List<string> Events = new List<string>();

        public static void StartSession(string apiKey)
        {
            Debug.Log("Flurry: session " + apiKey);
        }

        public static void LogEvent(string eventName, bool timed)
        {
            Debug.Log("Flurry: " + eventName);
            Events.Add(eventName);
        }
    }
}
