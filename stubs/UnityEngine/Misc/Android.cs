// Stand-in for UnityEngine.AndroidJavaClass (Unity engine API): written from the game's calls. There is no Java
// runtime here: static calls are recorded (tests read AndroidJavaClass.Calls) and logged.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaClass
    {
        /// <summary>Stand-in-only: "class.method" of every static call made.</summary>
        public static readonly List<string> Calls = new List<string>();
        readonly string m_className;
        public AndroidJavaClass(string className) { m_className = className; }
        public void CallStatic(string methodName, params object[] args)
        {
            Calls.Add(m_className + "." + methodName);
            Debug.Log("AndroidJavaClass " + m_className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }
    }
}
