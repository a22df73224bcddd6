// Stand-in for Unity's GameObject: components, activity, tag, messages and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keep;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            objName = name;
            Player.Add(this);
            AddComponent<Transform>();
        }

        public Transform transform { get; internal set; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted, where Unity throws for a tag that is not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy
        {
            get { return activeSelfValue && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue != value)
            {
                activeSelfValue = value;
                Player.RefreshTree(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (transform != null && typeof(Transform).IsAssignableFrom(type))
            {
                return type == typeof(RectTransform) && !(transform is RectTransform) ? transform.ToRect() : transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is Transform)
            {
                transform = (Transform)c;
            }
            Player.Refresh(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (c is T)
                {
                    list.Add((T)(object)c);
                }
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Collect(list, includeInactive);
            }
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour)
                {
                    Player.Send(c, methodName, value);
                }
            }
        }

        /// <summary>
        /// Compares the whole name only, so a path with '/' finds nothing, where Unity's Find also
        /// accepts hierarchy paths.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Player.all)
            {
                if (go.objName == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
