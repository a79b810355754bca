/*
 * A shared named-event table that maps each type string to one handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventManager
{
   static public EventManager Single = new EventManager();

    Dictionary<string, EventHandler> dict = new Dictionary<string, EventHandler>();

    public void addEvent(string type, EventHandler eventHs = null)
    {
        // Only the first handler registered for a type is kept; a call without one registers nothing,
        // later calls for that type are ignored, and removal drops the whole entry.
        if (eventHs != null && !dict.ContainsKey(type))
        {
            dict[type] = eventHs;
        }
    }

    public void removeEvent(string type)
    {
        if (dict.ContainsKey(type))
        {            
            dict.Remove(type);
        }
    }

    public void dispatcherEvent(string type, object obj = null)
    {
        if (dict.ContainsKey(type))
        {
            dict[type](obj);
        }
    }
}
