using System;
using System.Collections.Generic;

namespace Torbedex.Util
{
    /// <summary>
    /// Named game events such as GameManager.EVENT_UNLOCK_CONTENT: listeners register by name and a
    /// dispatch calls every listener of that name, in the order they were added.
    /// </summary>
    public static class EventDispatcher
    {
        private static Dictionary<string, List<Action>> m_Listeners = new Dictionary<string, List<Action>>();

        public static void AddEventListener(string eventName, Action listener)
        {
            if (!m_Listeners.ContainsKey(eventName))
            {
                m_Listeners[eventName] = new List<Action>();
            }
            m_Listeners[eventName].Add(listener);
        }

        public static void RemoveEventListener(string eventName, Action listener)
        {
            if (m_Listeners.ContainsKey(eventName))
            {
                m_Listeners[eventName].Remove(listener);
            }
        }

        public static void DispatchEvent(string eventName)
        {
            if (!m_Listeners.ContainsKey(eventName))
            {
                return;
            }
            // A copy, so listeners may remove themselves while the event runs.
            foreach (Action listener in m_Listeners[eventName].ToArray())
            {
                listener();
            }
        }
    }
}
