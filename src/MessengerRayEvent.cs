/*
 * Keeps a table of ray-event callbacks keyed first by event name and then by GameObject, so each
 * object holds its own combined delegate for each event. AddListener checks that the signature
 * matches, combines the handler into the table and marks the object's RaycastEventData entry in
 * RaycastAutoEvent so it receives click events. RemoveListener reverses these steps and removes
 * entries that become empty. Broadcast looks up the delegate for the given object and invokes it.
 * The helper component, created when the class is first used, calls Cleanup after each scene load,
 * and Cleanup drops every event not marked permanent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

static internal class MessengerRayEvent {
    public class BroadcastException : System.Exception {
        public BroadcastException(string msg)
            : base(msg) {
        }
    }

    public class ListenerException : System.Exception {
        public ListenerException(string msg)
            : base(msg) {
        }
    }

    /// <summary>
    /// This initializer creates a GameObject with the helper component the first time the class is
    /// initialized; that component survives scene loads and triggers Cleanup.
    /// </summary>
    private static MessengerHelperClickRaycastEvent messengerHelper =  new GameObject("MessengerHelperClickRaycastEvent").AddComponent<MessengerHelperClickRaycastEvent>();
    /// <summary>
    /// The outer key is the event name and the inner key the target object; a null value inside
    /// means the object has no handler left.
    /// </summary>
    public static Dictionary<string, Dictionary<GameObject, Delegate>> eventTable = new Dictionary<string, Dictionary<GameObject, Delegate>>();
    /// <summary>
    /// Events listed here survive Cleanup; adding the same name twice keeps a duplicate, which
    /// makes no difference to the lookup in Cleanup.
    /// </summary>
    public static List<string> permanentMessages = new List<string>();

    public static void MarkAsPermanent(string eventType) {
        permanentMessages.Add(eventType);
    }


    public static void Cleanup() {
        List<string> markedRemoves = new List<string>();

        // Removals are collected first because removing from a Dictionary while iterating over it
        // throws InvalidOperationException.
        foreach (var kvPair in eventTable) {
            bool wasFound = false;

            foreach (var msg in permanentMessages) {
                if (kvPair.Key == msg) {
                    wasFound = true;
                    break;
                }
            }

            if (!wasFound)
                markedRemoves.Add(kvPair.Key);
        }

        foreach (var removal in markedRemoves)
            eventTable.Remove(removal);
    }


    public static void PrintEventTable() {
    }

    /// <summary>
    /// Creates the event and object slots with null so the combine step that follows has something
    /// to read. It throws only when a non-null stored delegate has a different delegate type, for
    /// example a one-argument callback already stored when a two-argument one is added.
    /// </summary>
    public static void OnListenerAdding(string eventType, Delegate listenerBeingAdded, GameObject go) {
        if (!eventTable.ContainsKey(eventType)) {
            eventTable.Add(eventType, new Dictionary<GameObject, Delegate>());
        }
        if (!eventTable[eventType].ContainsKey(go))
        {
            eventTable[eventType].Add(go, null);
        }
        Delegate d = eventTable[eventType][go];
        if (d != null) {
            if (d.GetType() != listenerBeingAdded.GetType()) {
                throw new ListenerException(string.Format("Attempting to add listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being added has type {2}", eventType, d.GetType().Name, listenerBeingAdded.GetType().Name));
            }
        }
    }

    /// <summary>
    /// Throws if the event or object was never registered, if the stored delegate is already null,
    /// or if its type differs from the one being removed.
    /// </summary>
    public static void OnListenerRemoving(string eventType, Delegate listenerBeingRemoved, GameObject go) {
        if (eventTable.ContainsKey(eventType) && eventTable[eventType].ContainsKey(go))
        {
            Delegate d = eventTable[eventType][go];

            if (d == null) {
                throw new ListenerException(string.Format("Attempting to remove listener with for event type \"{0}\" but current listener is null.", eventType));
            } else if (d.GetType() != listenerBeingRemoved.GetType()) {
                throw new ListenerException(string.Format("Attempting to remove listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being removed has type {2}", eventType, d.GetType().Name, listenerBeingRemoved.GetType().Name));
            }
        } else {
            throw new ListenerException(string.Format("Attempting to remove listener for type \"{0}\" but Messenger doesn't know about this event type.", eventType));
        }
    }

    /// <summary>
    /// Removing the last handler leaves null after delegate subtraction, so the object's slot is
    /// deleted. When no objects remain, the event is set to null, and the check that follows then
    /// removes it from the table.
    /// </summary>
    public static void OnListenerRemoved(string eventType, GameObject go) {
        if (eventTable[eventType][go] == null) {
            eventTable[eventType].Remove(go);
        }
        if (eventTable[eventType].Count == 0) {
            eventTable[eventType] = null;
        }
        if (eventTable[eventType] == null)
            eventTable.Remove(eventType);
    }

    public static void OnBroadcasting(string eventType)
    {
    }

    public static BroadcastException CreateBroadcastSignatureException(string eventType) {
        return new BroadcastException(string.Format("Broadcasting message \"{0}\" but listeners have a different signature than the broadcaster.", eventType));
    }

    /// <summary>
    /// Finds this object's RaycastEventData by reference, creating the list or a new entry as
    /// needed, and sets the flag for the event. This method never adds a second entry for the same
    /// object.
    /// </summary>
    public static void OnTouchListenerAdding(string eventType, GameObject go)
    {      
        if(RaycastAutoEvent.listRaycastEventData == null)
        {
            RaycastAutoEvent.listRaycastEventData = new List<RaycastEventData>();
        }

        for (int i = 0; i < RaycastAutoEvent.listRaycastEventData.Count; i++)
        {
            if (RaycastAutoEvent.listRaycastEventData[i].go == go)
            {
                SetTouchStatus(eventType, RaycastAutoEvent.listRaycastEventData[i], true);
                return;
            }
        }

        RaycastEventData red = new RaycastEventData();
        red.go = go;
        SetTouchStatus(eventType, red, true);
        RaycastAutoEvent.listRaycastEventData.Add(red);
    }

    private static void SetTouchStatus(string eventType, RaycastEventData red, bool b)
    {
        // Only Raycast_Event_Click maps to a flag; any other event name leaves the entry
        // unchanged.
        if (eventType.Equals("Raycast_Event_Click"))
        {
            red.isClick = b;
        }
    }

    /// <summary>
    /// Clears the flag once go has no handler left for the event, but keeps the entry in the list,
    /// so a later add finds it and reuses it.
    /// </summary>
    public static void OnTouchListenerRemoving(string eventType, GameObject go)
    {
        if(RaycastAutoEvent.listRaycastEventData != null)
        {
            for (int i = 0; i < RaycastAutoEvent.listRaycastEventData.Count; i++)
            {
                if (RaycastAutoEvent.listRaycastEventData[i].go == go)
                {
                    SetTouchStatus(eventType, RaycastAutoEvent.listRaycastEventData[i], eventTable.ContainsKey(eventType) && eventTable[eventType].ContainsKey(go));                   
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Do-nothing callbacks used when a caller passes a null handler, so the object is still
    /// registered and marked for the event.
    /// </summary>
    public static void OnCallBack(GameObject go) {
    }

    public static void OnCallBack<U>(GameObject go, U obj)
    {
    }
    public static void OnCallBack<U, V>(GameObject go, U obj, V obj2)
    {
    }

    /// <summary>
    /// The type parameter T is not used; the handler type fixes the signature. The steps run as
    /// check, combine, then mark the raycast entry, so a signature mismatch throws before anything
    /// changes.
    /// </summary>
    public static void AddListener<T>(string eventType, CallbackTouchEvent<GameObject> handler, GameObject go) {
        if(handler == null)
        {
            handler = new CallbackTouchEvent<GameObject>(OnCallBack);
        }

        OnListenerAdding(eventType, handler,go);
        eventTable[eventType][go] = (CallbackTouchEvent<GameObject>)eventTable[eventType][go] + handler;
        OnTouchListenerAdding(eventType,go);
    }

    public static void AddListener<T, U>(string eventType, CallbackTouchEvent<GameObject, U> handler, GameObject go) {
        if (handler == null)
        {
            handler = new CallbackTouchEvent<GameObject, U>(OnCallBack);
        }
        OnListenerAdding(eventType, handler,go);
        eventTable[eventType][go] = (CallbackTouchEvent<GameObject, U>)eventTable[eventType][go] + handler;
        OnTouchListenerAdding(eventType, go);
    }


    public static void AddListener<T, U, V>(string eventType, CallbackTouchEvent<GameObject, U, V> handler, GameObject go) {
        if (handler == null)
        {
            handler = new CallbackTouchEvent<GameObject, U, V>(OnCallBack);
        }
        OnListenerAdding(eventType, handler,go);
        eventTable[eventType][go] = (CallbackTouchEvent<GameObject, U, V>)eventTable[eventType][go] + handler;
        OnTouchListenerAdding(eventType, go);
    }

    /// <summary>
    /// A null handler builds a new delegate from OnCallBack, and delegate subtraction matches on
    /// target and method, so this removes a do-nothing handler that was added the same way.
    /// OnListenerRemoved prunes the table before the raycast flag is cleared.
    /// </summary>
    public static void RemoveListener<T>(string eventType, CallbackTouchEvent<GameObject> handler, GameObject go) {
        if (handler == null)
        {
            handler = new CallbackTouchEvent<GameObject>(OnCallBack);
        }
        OnListenerRemoving(eventType, handler, go);
        eventTable[eventType][go] = (CallbackTouchEvent<GameObject>)eventTable[eventType][go] - handler;
        OnListenerRemoved(eventType, go);
        OnTouchListenerRemoving(eventType,go );
    }

    public static void RemoveListener<T, U>(string eventType, CallbackTouchEvent<GameObject, U> handler, GameObject go) {
        if (handler == null)
        {
            handler = new CallbackTouchEvent<GameObject, U>(OnCallBack);
        }
        OnListenerRemoving(eventType, handler,go);
        eventTable[eventType][go] = (CallbackTouchEvent<GameObject, U>)eventTable[eventType][go] - handler;
        OnListenerRemoved(eventType, go);
        OnTouchListenerRemoving(eventType, go);
    }

    public static void RemoveListener<T, U, V>(string eventType, CallbackTouchEvent<GameObject, U, V> handler, GameObject go) {
        if (handler == null)
        {
            handler = new CallbackTouchEvent<GameObject, U, V>(OnCallBack);
        }

        OnListenerRemoving(eventType, handler,go);
        eventTable[eventType][go] = (CallbackTouchEvent<GameObject, U, V>)eventTable[eventType][go] - handler;
        OnListenerRemoved(eventType, go);
        OnTouchListenerRemoving(eventType, go);
    }

    public static void Broadcast<T>(string eventType, GameObject arg1) {
        OnBroadcasting(eventType);

        // A missing event name or a null inner table both throw, so broadcasting an event that
        // nobody registered is an error rather than a no-op.
        if (eventTable.TryGetValue(eventType, out Dictionary<GameObject, Delegate> dic))
        {
            if (dic == null)
            {
                throw CreateBroadcastSignatureException(eventType);
            }
        }
        else
        {
            throw CreateBroadcastSignatureException(eventType);
        }


        Delegate d;
        // Unlike a missing event name, an object with no entry is skipped without error; a stored
        // delegate with another signature, or a null one, throws.
        if (eventTable[eventType].TryGetValue(arg1, out d))
        {
            CallbackTouchEvent<GameObject> callback = d as CallbackTouchEvent<GameObject>;

            if (callback != null) {
                callback(arg1);
            } else {
                throw CreateBroadcastSignatureException(eventType);
            }
        }
    }

    public static void Broadcast<T, U>(string eventType, GameObject arg1, U arg2) {
        OnBroadcasting(eventType);

        if (eventTable.TryGetValue(eventType, out Dictionary<GameObject, Delegate> dic))
        {
            if (dic == null)
            {
                throw CreateBroadcastSignatureException(eventType);
            }
        }
        else
        {
            throw CreateBroadcastSignatureException(eventType);
        }


        Delegate d;
        if (eventTable[eventType].TryGetValue(arg1, out d))
        {
            CallbackTouchEvent<GameObject, U> callback = d as CallbackTouchEvent<GameObject, U>;

            if (callback != null) {
                callback(arg1, arg2);
            } else {
                throw CreateBroadcastSignatureException(eventType);
            }
        }
    }


    public static void Broadcast<T, U, V>(string eventType, GameObject arg1, U arg2, V arg3) {
        OnBroadcasting(eventType);

        if (eventTable.TryGetValue(eventType, out Dictionary<GameObject, Delegate> dic))
        {
            if (dic == null)
            {
                throw CreateBroadcastSignatureException(eventType);
            }
        }
        else
        {
            throw CreateBroadcastSignatureException(eventType);
        }


        Delegate d;
        if (eventTable[eventType].TryGetValue(arg1, out d)) {
            CallbackTouchEvent<GameObject, U, V> callback = d as CallbackTouchEvent<GameObject, U, V>;

            if (callback != null) {
                callback(arg1, arg2, arg3);
            } else {
                throw CreateBroadcastSignatureException(eventType);
            }
        }
    }
}
