// Stand-in for Unity's animation: Animator driven by a small RuntimeAnimatorController of timed states, legacy Animation, AnimationCurve.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public class State
        {
            public string name, trigger, next;
            public float length;

            public State(string name, string trigger, float length, string next)
            {
                this.name = name;
                this.trigger = trigger;
                this.length = length;
                this.next = next;
            }
        }

        public List<State> states = new List<State>();
        public string initialState;

        internal State Find(string name)
        {
            return states.Find(s => s.name == name);
        }
    }

    public struct AnimatorStateInfo
    {
        string name;

        internal AnimatorStateInfo(string name)
        {
            this.name = name;
        }

        public bool IsName(string name)
        {
            return this.name == name;
        }
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController controller;
        string state;
        float time;
        int trigger;
        bool triggered;

        public Animator()
        {
            Player.AfterFrame += Step;
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                state = value == null ? null : value.initialState;
                time = 0;
            }
        }

        public static int StringToHash(string name)
        {
            byte[] b = Encoding.UTF8.GetBytes(name);
            return (int)Texture2D.Crc(b, 0, b.Length);
        }

        public void SetTrigger(int id)
        {
            trigger = id;
            triggered = true;
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        /// <summary>
        /// layerIndex is ignored, so every layer reports the one current state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(state);
        }

        void Step()
        {
            if (destroyed)
            {
                Player.AfterFrame -= Step;
            }
            if (controller == null || !enabled || !gameObject.activeInHierarchy)
            {
                return;
            }
            // A trigger that no state names is dropped on this step, where Unity's Animator keeps
            // a trigger set until a transition uses it.
            if (triggered)
            {
                triggered = false;
                RuntimeAnimatorController.State s = controller.states.Find(x => x.trigger != null && StringToHash(x.trigger) == trigger);
                if (s != null)
                {
                    state = s.name;
                    time = 0;
                    return;
                }
            }
            time += Time.deltaTime;
            RuntimeAnimatorController.State current = controller.Find(state);
            if (current != null && current.next != null && time >= current.length)
            {
                state = current.next;
                time = 0;
            }
        }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class AnimationState
    {
        Animation animation;

        internal AnimationState(Animation animation)
        {
            this.animation = animation;
        }

        public string name { get { return animation.clip.name; } }
        public float speed { get { return animation.speed; } set { animation.speed = value; } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        internal float speed = 1;
        float time;
        bool playing;

        public Animation()
        {
            Player.AfterFrame += Step;
        }

        public AnimationClip clip { get; set; }
        public bool isPlaying { get { return playing; } }

        public bool Play()
        {
            if (!playing)
            {
                time = 0;
            }
            playing = clip != null;
            return playing;
        }

        public IEnumerator GetEnumerator()
        {
            if (clip != null)
            {
                yield return new AnimationState(this);
            }
        }

        void Step()
        {
            if (destroyed)
            {
                Player.AfterFrame -= Step;
            }
            if (playing && enabled && gameObject.activeInHierarchy)
            {
                time += Time.deltaTime * speed;
                playing = time < clip.length;
            }
        }
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }

        public float time { get; set; }
        public float value { get; set; }
    }

    public class AnimationCurve
    {
        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys { get; set; }

        /// <summary>
        /// Values between keys are interpolated linearly, and times outside the keys are clamped to
        /// the end values, where Unity's AnimationCurve follows each key's tangents.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0;
            }
            for (int i = 0; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    if (i == 0)
                    {
                        return keys[0].value;
                    }
                    Keyframe a = keys[i - 1], b = keys[i];
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}
