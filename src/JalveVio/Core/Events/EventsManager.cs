/*
 * Passes each sent event to every listener in the order they were added. SendEvent loops over a
 * copy, so a listener added during a send is first called on the next event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JalveVio.Core.Events
{
    public class EventsManager : MonoBehaviour
    {
        public static EventsManager Instance => FindObjectOfType<EventsManager>();

        readonly List<Action<object>> listeners = new List<Action<object>>();

        public void AddListener(Action<object> listener)
        {
            listeners.Add(listener);
        }

        public void SendEvent(object uiEvent)
        {
            foreach (var listener in listeners.ToArray())
            {
                listener(uiEvent);
            }
        }
    }
}
