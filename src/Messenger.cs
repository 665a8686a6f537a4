using System;
using System.Collections.Generic;

public static class Messenger
{
    static Dictionary<string, Action> m_Events = new Dictionary<string, Action>();

    public static void AddListener(string eventType, Action handler)
    {
        Action listeners;
        m_Events.TryGetValue(eventType, out listeners);
        m_Events[eventType] = listeners + handler;
    }

    public static void RemoveListener(string eventType, Action handler)
    {
        Action listeners;
        if (m_Events.TryGetValue(eventType, out listeners))
            m_Events[eventType] = listeners - handler;
    }

    public static void Broadcast(string eventType)
    {
        Action listeners;
        if (m_Events.TryGetValue(eventType, out listeners) && listeners != null)
            listeners();
    }
}
