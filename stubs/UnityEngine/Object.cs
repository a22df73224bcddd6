// Stand-in for Unity's Object: names, Unity's null for destroyed objects, Destroy, DontDestroyOnLoad, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal string objName = "";
        internal bool destroyed;

        public string name
        {
            get { Component c = this as Component; return c != null ? c.gameObject.objName : objName; }
            set { Component c = this as Component; if (c != null) c.gameObject.objName = value; else objName = value; }
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = ReferenceEquals(x, null) || x.destroyed, yn = ReferenceEquals(y, null) || y.destroyed;
            return xn || yn ? xn && yn : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && destroyed);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Player.toDestroy.Add(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component).gameObject;
            go.keep = true;
        }

        public static Object Instantiate(Object original)
        {
            GameObject src = original as GameObject;
            Component srcComp = original as Component;
            if (src == null && srcComp == null)
            {
                // A null original throws NullReferenceException here, whereas Unity's Instantiate
                // throws ArgumentException; other objects that are neither GameObject nor
                // Component get only a shallow MemberwiseClone.
                return (Object)original.MemberwiseClone();
            }
            src = src ?? srcComp.gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Player.hold++;
            GameObject copy = CopyTree(src, map);
            // The clone is always made active here, while Unity's Instantiate keeps the source's
            // active state, so an inactive original gives an inactive clone.
            copy.activeSelfValue = true;
            copy.objName = src.objName + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            Player.hold--;
            Player.RefreshTree(copy);
            return srcComp != null ? (Object)map[srcComp] : copy;
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.objName);
            go.tag = src.tag;
            go.activeSelfValue = src.activeSelfValue;
            map[src] = go;
            foreach (Component c in src.components)
            {
                Component n = c is Transform ? (c is RectTransform ? go.AddComponent<RectTransform>() : go.transform) : go.AddComponent(c.GetType());
                map[c] = n;
                if (c is Behaviour)
                {
                    ((Behaviour)n).enabledValue = ((Behaviour)c).enabledValue;
                }
            }
            ((Transform)map[src.transform]).CopyLocal(src.transform);
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(go.transform);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            Assembly stubs = typeof(Object).Assembly;
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool own = t.Assembly == stubs;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || (!own && (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))))
                    {
                        continue;
                    }
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType)
            {
                return v;
            }
            object mapped;
            if (v is Object)
            {
                return map.TryGetValue(v, out mapped) ? mapped : v;
            }
            Type t = v.GetType();
            if (v is Array)
            {
                Array a = (Array)v, n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    n.SetValue(CopyValue(a.GetValue(i), map), i);
                }
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object o in (IList)v)
                {
                    n.Add(CopyValue(o, map));
                }
                return n;
            }
            if (v is Events.UnityEventBase)
            {
                Events.UnityEventBase e = (Events.UnityEventBase)Activator.CreateInstance(t);
                foreach (Events.PersistentCall call in ((Events.UnityEventBase)v).persistentCalls)
                {
                    e.persistentCalls.Add(new Events.PersistentCall { target = (Object)CopyValue(call.target, map), method = call.method });
                }
                return e;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && t.GetConstructor(Type.EmptyTypes) != null)
            {
                object n = Activator.CreateInstance(t);
                CopyFields(v, n, map);
                return n;
            }
            // Reference values of other types, such as a Dictionary, end up shared with the source
            // here; Unity does not copy such fields, so its clone keeps the value its own
            // initializer gave.
            return v;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
