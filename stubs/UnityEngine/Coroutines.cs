// Stand-in for Unity's coroutine types: YieldInstruction, Coroutine, WaitForSeconds, AsyncOperation.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Jumps from 0 to 1 when done, where Unity reports values in between while it loads.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal object wait;
        internal double until;
        internal int frame = -1;

        internal void Step()
        {
            frame = Player.frame;
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                done = true;
                owner.coroutines.Remove(this);
                return;
            }
            wait = routine.Current;
            if (wait is WaitForSeconds)
            {
                until = Time.now + ((WaitForSeconds)wait).seconds;
            }
        }

        internal bool Ready()
        {
            if (frame == Player.frame)
            {
                return false;
            }
            if (wait is WaitForSeconds)
            {
                return Time.now >= until - 1e-5;
            }
            if (wait is Coroutine)
            {
                return ((Coroutine)wait).done;
            }
            PropertyInfo p = wait == null ? null : wait.GetType().GetProperty("isDone");
            return p == null || (bool)p.GetValue(wait);
        }
    }
}
