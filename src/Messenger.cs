/*
 * Keeps one multicast delegate per event name in a static dictionary, so listeners stay registered
 * across scenes until they are removed. Broadcast calls the listeners in the order they were
 * added.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Named parameterless events. A listener whose object has been destroyed is dropped, not called.
/// </summary>
public static class Messenger
{
    static Dictionary<string, Action> m_Events = new Dictionary<string, Action>();

    public static void AddListener(string eventType, Action handler)
    {
        Action listeners;
        m_Events.TryGetValue(eventType, out listeners);
        // Adding the same handler twice makes it run twice per broadcast. A missing entry gives
        // null, and null plus the handler is just the handler.
        m_Events[eventType] = listeners + handler;
    }

    public static void RemoveListener(string eventType, Action handler)
    {
        Action listeners;
        // Removing the last handler leaves a null value, which Broadcast treats as having no
        // listeners.
        if (m_Events.TryGetValue(eventType, out listeners))
            m_Events[eventType] = listeners - handler;
    }

    public static void Broadcast(string eventType)
    {
        Action listeners;
        if (!m_Events.TryGetValue(eventType, out listeners) || listeners == null)
            return;
        // GetInvocationList returns a copy, so removing entries inside the loop does not disturb
        // it.
        foreach (Action listener in listeners.GetInvocationList())
        {
            // Unity's overloaded == reports a destroyed object as null.
            if (listener.Target is UnityEngine.Object owner && owner == null)
                RemoveListener(eventType, listener);
            else
                listener();
        }
    }
}
