// Stand-in for the Unity engine (UnityEngine): finds and calls script methods by name (Unity messages,
// SendMessage, Invoke, StartCoroutine(string)).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The instance method with that name and at most one parameter, searched up the class chain.</summary>
        internal static MethodInfo Find(Type type, string name)
        {
            MethodInfo found;
            if (cache.TryGetValue((type, name), out found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                    {
                        if (found == null || m.GetParameters().Length < found.GetParameters().Length)
                        {
                            found = m;
                        }
                    }
                }
            }
            cache[(type, name)] = found;
            return found;
        }

        /// <summary>Calls the method if it exists (logging exceptions as Unity does); returns its result.</summary>
        internal static object Call(Object target, string name, object arg, bool logMissing)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null)
            {
                if (logMissing)
                {
                    Debug.LogError("Method '" + name + "' not found in " + target.GetType().Name);
                }
                return null;
            }
            return Invoke(target, m, arg);
        }

        internal static object Invoke(Object target, MethodInfo m, object arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                args = new[] { arg == null && pt.IsValueType ? Activator.CreateInstance(pt) : arg };
            }
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        /// <summary>SendMessage/BroadcastMessage: every script on the active targets that has the method.</summary>
        internal static void Send(IEnumerable<GameObject> targets, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in targets)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    MethodInfo m;
                    if (c is MonoBehaviour && !c.destroyed && (m = Find(c.GetType(), name)) != null)
                    {
                        received = true;
                        object result = Invoke(c, m, value);
                        if (result is IEnumerator)
                        {
                            Coroutine.Start((MonoBehaviour)c, (IEnumerator)result, null);
                        }
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }
    }
}
