// Replaces NGUI: EventDelegate, one entry of the callback lists that widgets and tweens run: a C# callback, or a method named on a script (bound by name, as the game's menu buttons are).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    /// <summary>The script and the name of its method, for an entry bound by name (kept when the object is copied).</summary>
    [SerializeField] MonoBehaviour script;
    [SerializeField] string handler;

    Callback callback;

    EventDelegate(Callback callback)
    {
        this.callback = callback;
    }

    public EventDelegate(MonoBehaviour script, string handler)
    {
        this.script = script;
        this.handler = handler;
    }

    /// <summary>Calls the callback, or the script's method of that name (taking no arguments).</summary>
    void Run()
    {
        if (callback != null)
        {
            callback();
            return;
        }
        if (script == null || string.IsNullOrEmpty(handler))
        {
            return;
        }
        for (Type type = script.GetType(); type != null; type = type.BaseType)
        {
            MethodInfo method = type.GetMethod(handler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (method != null)
            {
                method.Invoke(script, null);
                return;
            }
        }
        Debug.LogError("No method '" + handler + "' on " + script.GetType());
    }

    /// <summary>Runs the entries the list holds when it is called, in order.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (EventDelegate entry in list.ToArray())
        {
            if (entry != null)
            {
                entry.Run();
            }
        }
    }

    /// <summary>Makes the callback the list's only entry.</summary>
    public static void Set(List<EventDelegate> list, Callback callback)
    {
        if (list != null)
        {
            list.Clear();
            list.Add(new EventDelegate(callback));
        }
    }

    /// <summary>Adds the callback unless the list holds it already.</summary>
    public static void Add(List<EventDelegate> list, Callback callback)
    {
        if (list != null && list.FindIndex(e => e != null && e.Holds(callback)) < 0)
        {
            list.Add(new EventDelegate(callback));
        }
    }

    /// <summary>Takes the callback out of the list.</summary>
    public static void Remove(List<EventDelegate> list, Callback callback)
    {
        if (list != null)
        {
            list.RemoveAll(e => e != null && e.Holds(callback));
        }
    }

    bool Holds(Callback other)
    {
        return callback != null && callback.Equals(other);
    }
}
