// Stand-in for Unity's AndroidJavaObject/AndroidJavaClass: there is no Java here, so calls are logged and kept in Calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public static List<string> Calls = new List<string>();
        string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        /// <summary>
        /// Only a field fetched as AndroidJavaObject gives a value, a new object named after the
        /// field; any other type gives its default, where Unity reads the Java field.
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            object field = typeof(T) == typeof(AndroidJavaObject) ? new AndroidJavaObject(className + "." + fieldName) : null;
            return field == null ? default(T) : (T)field;
        }

        /// <summary>
        /// Call and CallStatic only log the call and add it to Calls, where Unity invokes the Java
        /// method.
        /// </summary>
        public void Call(string methodName, params object[] args)
        {
            Log(methodName, args);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Log(methodName, args);
        }

        void Log(string methodName, object[] args)
        {
            string call = className + "." + methodName + "(" + string.Join(", ", args) + ")";
            Calls.Add(call);
            Debug.Log("AndroidJava: " + call);
        }

        public override string ToString()
        {
            return className;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
