/*
 * Keeps a name-keyed table of handlers, each taking a Hashtable of arguments. Init or Clear must
 * create the table before any Subscribe.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameEventManager : Singleton<GameEventManager>
{
    Dictionary<string, List<Action<Hashtable>>> eventTable;

    public void Init()
    {
        eventTable = new Dictionary<string, List<Action<Hashtable>>>();
    }

   

    public void Clear()
    {
        eventTable = new Dictionary<string, List<Action<Hashtable>>>();
    }
        
    // A subscription to hear events
    public void Subscribe(string evt, Action<Hashtable> func)
    {
        if (!eventTable.ContainsKey(evt))
        {
            eventTable[evt] = new List<Action<Hashtable>>();
        }

        // Duplicates are allowed, so adding the same handler twice makes it run twice per
        // dispatch.
        eventTable[evt].Add(func);
    }

    public void Unsubscribe(string evt, Action<Hashtable> func)
    {
        if (eventTable.ContainsKey(evt))
        {
            eventTable[evt].Remove(func);
        }
    }

    public void Dispatch(string evt, Hashtable args = null)
    {
        if (eventTable.ContainsKey(evt))
        {
            // Handlers run in the order they subscribed. A handler that subscribes or unsubscribes
            // this same event while it runs changes the list being enumerated, and List's
            // enumerator throws an exception on that.
            foreach (Action<Hashtable> func in eventTable[evt])
            {
                func(args);
            }
        }
    }
}
