// Stand-in for Unity's Input, Touch, TouchPhase and KeyCode: the player sets the input of each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began, Moved, Stationary, Ended, Canceled
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319
    }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public static class Input
    {
        internal static Touch? nextTouch, touch;
        internal static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        internal static HashSet<string> nextButtonsDown = new HashSet<string>(), nextButtonsUp = new HashSet<string>(), buttonsDown = new HashSet<string>(), buttonsUp = new HashSet<string>();

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => touch.HasValue ? 1 : 0;

        /// <summary>
        /// index is ignored because there is never more than one touch; with no touch, reading
        /// touch.Value throws.
        /// </summary>
        public static Touch GetTouch(int index)
        {
            return touch.Value;
        }

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        public static bool GetButtonDown(string name) => buttonsDown.Contains(name);
        public static bool GetButtonUp(string name) => buttonsUp.Contains(name);

        internal static void Advance()
        {
            if (nextTouch.HasValue)
            {
                touch = nextTouch;
            }
            else if (touch.HasValue && (touch.Value.phase == TouchPhase.Ended || touch.Value.phase == TouchPhase.Canceled))
            {
                touch = null;
            }
            else if (touch.HasValue)
            {
                touch = new Touch { position = touch.Value.position, phase = TouchPhase.Stationary };
            }
            nextTouch = null;
            if (touch.HasValue)
            {
                mousePosition = touch.Value.position;
            }
            keysUp = keysDown;
            keysDown = nextKeys;
            nextKeys = new HashSet<KeyCode>();
            buttonsDown = nextButtonsDown;
            buttonsUp = nextButtonsUp;
            nextButtonsDown = new HashSet<string>();
            nextButtonsUp = new HashSet<string>();
        }

        internal static void Clear()
        {
            nextTouch = touch = null;
            mousePosition = Vector3.zero;
            nextKeys.Clear();
            nextButtonsDown.Clear();
            nextButtonsUp.Clear();
            Advance();
            Advance();
        }
    }
}
