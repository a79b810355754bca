/*
 * Keeps a registry of touch-gesture handlers keyed first by event name and then by GameObject, and
 * calls the handlers of one GameObject when a gesture is broadcast for it. AddListener lets
 * OnListenerAdding create empty slots and check the delegate type, combines the handler into its
 * slot, then sets the matching gesture flag on that object's TouchDatas in FingerUtils.
 * RemoveListener runs the mirror path: it checks, subtracts the delegate, prunes empty entries and
 * clears the flag. Full-screen handlers share one sentinel GameObject as their key. A persistent
 * helper object drops every event type not marked permanent after each level load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
internal static class MessengerTouch {
    /// <summary>
    /// Runs once, in the static initializer on first use of the class, so the helper object that
    /// triggers Cleanup exists as soon as anything registers.
    /// </summary>
    private static  MessengerHelperClick messengerHelper = new GameObject("MessengerHelperClick").AddComponent<MessengerHelperClick>();
    /// <summary>
    /// Each value is a multicast delegate, so several handlers on the same object and event run in
    /// the order they were added.
    /// </summary>
    public static Dictionary<string, Dictionary<GameObject, Delegate>> eventTable = new Dictionary<string, Dictionary<GameObject, Delegate>>();
    public static List<string> permanentMessages = new List<string>();
    /// <summary>
    /// Sentinel key for full-screen listeners: a broadcast reaches them only when this object is
    /// passed as arg1.
    /// </summary>
    public static GameObject FULL_SCREEN_TOUCH_GO = new GameObject("FullScreenTouchGameObject");
    /// <summary>
    /// Duplicates are allowed and do no harm, because Cleanup only tests whether a name is present.
    /// </summary>
    public static void MarkAsPermanent(string eventType) {
        permanentMessages.Add(eventType);
    }
    /// <summary>
    /// Keys are collected first and removed afterwards, because removing from a Dictionary while
    /// enumerating it throws. Only eventTable is changed here.
    /// </summary>
    public static void Cleanup() {
        List<string> messagesToRemove = new List<string>();
        foreach (KeyValuePair<string, Dictionary<GameObject, Delegate>> pair in eventTable) {
            bool wasFound = false;
            foreach (string message in permanentMessages) {
                if (pair.Key == message) {
                    wasFound = true;
                    break;
                }
            }
            if (!wasFound) {
                messagesToRemove.Add(pair.Key);
            }
        }
        foreach (string message in messagesToRemove) {
            eventTable.Remove(message);
        }
    }
    public static void PrintEventTable() {
    }
    public class BroadcastException : Exception {
        public BroadcastException(string msg) : base(msg) {
        }
    }
    public class ListenerException : Exception {
        public ListenerException(string msg) : base(msg) {
        }
    }
    /// <summary>
    /// Leaves a slot for eventType and go, holding null if it is new, so the caller's cast and +
    /// work. A null slot cast to the delegate type stays null, and null + handler gives handler.
    /// Throws if the slot already holds a delegate of another type.
    /// </summary>
    public static void OnListenerAdding(string eventType, Delegate listenerBeingAdded, GameObject go) {
        if (!eventTable.ContainsKey(eventType)) {
            eventTable.Add(eventType, new Dictionary<GameObject, Delegate>());
        }
        if (!eventTable[eventType].ContainsKey(go)) {
            eventTable[eventType].Add(go, null);
        }
        Delegate d = eventTable[eventType][go];
        if (d != null && d.GetType() != listenerBeingAdded.GetType()) {
            throw new ListenerException(string.Format("Attempting to add listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being added has type {2}", eventType, d.GetType().Name, listenerBeingAdded.GetType().Name));
        }
    }
    /// <summary>
    /// Throws unless the slot exists, holds a delegate and has the same delegate type, so removing
    /// a handler that was never added fails before anything is changed.
    /// </summary>
    public static void OnListenerRemoving(string eventType, Delegate listenerBeingRemoved, GameObject go) {
        if (eventTable.ContainsKey(eventType) && eventTable[eventType].ContainsKey(go)) {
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
    /// Prunes from the inside out. For example, if go's last handler was just subtracted, its slot
    /// is null, so go is dropped. If that left the event with no objects, the event name is removed
    /// too, and a later Broadcast of it throws.
    /// </summary>
    public static void OnListenerRemoved(string eventType, GameObject go) {
        if (eventTable[eventType][go] == null) {
            eventTable[eventType].Remove(go);
        }
        if (eventTable[eventType].Count == 0) {
            eventTable[eventType] = null;
        }
        if (eventTable[eventType] == null) {
            eventTable.Remove(eventType);
        }
    }
    public static void OnBroadcasting(string eventType) {
    }
    public static BroadcastException CreateBroadcastSignatureException(string eventType) {
        return new BroadcastException(string.Format("Broadcasting message \"{0}\" but listeners have a different signature than the broadcaster.", eventType));
    }
    /// <summary>
    /// Reuses the first TouchDatas whose go matches. Otherwise it creates one, appends it to the
    /// list and indexes it in dicListener_ByGo, overwriting any older entry for that object.
    /// </summary>
    public static void OnTouchListenerAdding(string eventType, GameObject go) {
        if (FingerUtils.dicListener_TouchDatas == null) {
            FingerUtils.dicListener_TouchDatas = new List<TouchDatas>();
        }
        for (int i = 0; i < FingerUtils.dicListener_TouchDatas.Count; i++) {
            if (FingerUtils.dicListener_TouchDatas[i].go == go) {
                SetTouchStatus(eventType, FingerUtils.dicListener_TouchDatas[i], true);
                return;
            }
        }
        TouchDatas td = new TouchDatas();
        td.go = go;
        SetTouchStatus(eventType, td, true);
        FingerUtils.dicListener_TouchDatas.Add(td);
        if (!FingerUtils.dicListener_ByGo.ContainsKey(go)) {
            FingerUtils.dicListener_ByGo.Add(go, td);
        } else {
            FingerUtils.dicListener_ByGo[go] = td;
        }
    }
    /// <summary>
    /// Enabling stores the name as both key and value. Disabling keeps the key but nulls its value,
    /// so a disabled gesture still shows up as a key with a null value.
    /// </summary>
    private static void SetTouchEventType(string eventType, TouchDatas td, bool b) {
        if (b) {
            if (td.eventType == null) {
                td.eventType = new Dictionary<string, string>();
            }
            if (td.eventType.ContainsKey(eventType)) {
                td.eventType[eventType] = eventType;
            } else {
                td.eventType.Add(eventType, eventType);
            }
        } else if (td.eventType != null && td.eventType.ContainsKey(eventType)) {
            td.eventType[eventType] = null;
        }
    }
    /// <summary>
    /// Names other than the seven listed are only recorded in td.eventType, and no flag changes.
    /// </summary>
    private static void SetTouchStatus(string eventType, TouchDatas td, bool b) {
        SetTouchEventType(eventType, td, b);
        if (eventType.Equals("Event_Click")) {
            td.isClick = b;
        } else if (eventType.Equals("Event_DoubleClick")) {
            td.isDoubleClick = b;
        } else if (eventType.Equals("Event_LongClick")) {
            td.isLongClick = b;
        } else if (eventType.Equals("Event_LongClickHold")) {
            td.isLongClickHold = b;
        } else if (eventType.Equals("Event_Drag")) {
            td.isDrag = b;
        } else if (eventType.Equals("Event_Scale")) {
            td.isScale = b;
        } else if (eventType.Equals("Event_Rotate")) {
            td.isRotate = b;
        }
    }
    /// <summary>
    /// Clears the flag on the first TouchDatas for go once go has no handler left for the event. The
    /// entry itself stays in both FingerUtils collections.
    /// </summary>
    public static void OnTouchListenerRemoving(string eventType, GameObject go) {
        if (FingerUtils.dicListener_TouchDatas != null) {
            for (int i = 0; i < FingerUtils.dicListener_TouchDatas.Count; i++) {
                if (FingerUtils.dicListener_TouchDatas[i].go == go) {
                    SetTouchStatus(eventType, FingerUtils.dicListener_TouchDatas[i], eventTable.ContainsKey(eventType) && eventTable[eventType].ContainsKey(go));
                    break;
                }
            }
        }
    }
    /// <summary>
    /// No-op default used when a null handler is passed. RemoveListener builds a delegate to this
    /// same method, and delegates compare equal by method and target, so that default can be
    /// removed again.
    /// </summary>
    public static void OnCallBack(GameObject go) {
    }
    public static void OnCallBack<U>(GameObject go, U obj) {
    }
    public static void OnCallBack<U, V>(GameObject go, U obj, V obj2) {
    }
    /// <summary>
    /// Registers under the shared sentinel object instead of a scene object.
    /// </summary>
    public static void AddListenerFullScreen<T>(string eventType, CallbackTouchEvent<GameObject> handler) {
        AddListener<T>(eventType, handler, FULL_SCREEN_TOUCH_GO);
    }
    public static void AddListener<T>(string eventType, CallbackTouchEvent<GameObject> handler, GameObject go) {
        if (handler == null) {
            handler = new CallbackTouchEvent<GameObject>(OnCallBack);
        }
        OnListenerAdding(eventType, handler, go);
        // + appends the new handler to any already in the slot.
        eventTable[eventType][go] = (CallbackTouchEvent<GameObject>)eventTable[eventType][go] + handler;
        OnTouchListenerAdding(eventType, go);
    }
    /// <summary>
    /// Same path as the one-argument overload, for handlers that take one extra value.
    /// OnListenerAdding rejects mixing delegate shapes on one slot.
    /// </summary>
    public static void AddListener<T, U>(string eventType, CallbackTouchEvent<GameObject, U> handler, GameObject go) {
        if (handler == null) {
            handler = new CallbackTouchEvent<GameObject, U>(OnCallBack);
        }
        OnListenerAdding(eventType, handler, go);
        eventTable[eventType][go] = (CallbackTouchEvent<GameObject, U>)eventTable[eventType][go] + handler;
        OnTouchListenerAdding(eventType, go);
    }
    /// <summary>
    /// Same path again, for handlers that take two extra values.
    /// </summary>
    public static void AddListener<T, U, V>(string eventType, CallbackTouchEvent<GameObject, U, V> handler, GameObject go) {
        if (handler == null) {
            handler = new CallbackTouchEvent<GameObject, U, V>(OnCallBack);
        }
        OnListenerAdding(eventType, handler, go);
        eventTable[eventType][go] = (CallbackTouchEvent<GameObject, U, V>)eventTable[eventType][go] + handler;
        OnTouchListenerAdding(eventType, go);
    }
    /// <summary>
    /// Removes a handler from the sentinel object's slot.
    /// </summary>
    public static void RemoveListenerFullScreen<T>(string eventType, CallbackTouchEvent<GameObject> handler) {
        RemoveListener<T>(eventType, handler, FULL_SCREEN_TOUCH_GO);
    }
    public static void RemoveListener<T>(string eventType, CallbackTouchEvent<GameObject> handler, GameObject go) {
        if (handler == null) {
            handler = new CallbackTouchEvent<GameObject>(OnCallBack);
        }
        OnListenerRemoving(eventType, handler, go);
        // Delegate.Remove takes out the last occurrence of handler, so a handler added twice needs
        // two removals. A null result is pruned by OnListenerRemoved.
        eventTable[eventType][go] = (CallbackTouchEvent<GameObject>)Delegate.Remove(eventTable[eventType][go], handler);
        OnListenerRemoved(eventType, go);
        // Runs after the delegate and empty entries are gone.
        OnTouchListenerRemoving(eventType, go);
    }
    /// <summary>
    /// Mirror of the two-argument AddListener.
    /// </summary>
    public static void RemoveListener<T, U>(string eventType, CallbackTouchEvent<GameObject, U> handler, GameObject go) {
        if (handler == null) {
            handler = new CallbackTouchEvent<GameObject, U>(OnCallBack);
        }
        OnListenerRemoving(eventType, handler, go);
        eventTable[eventType][go] = (CallbackTouchEvent<GameObject, U>)Delegate.Remove(eventTable[eventType][go], handler);
        OnListenerRemoved(eventType, go);
        OnTouchListenerRemoving(eventType, go);
    }
    /// <summary>
    /// Mirror of the three-argument AddListener.
    /// </summary>
    public static void RemoveListener<T, U, V>(string eventType, CallbackTouchEvent<GameObject, U, V> handler, GameObject go) {
        if (handler == null) {
            handler = new CallbackTouchEvent<GameObject, U, V>(OnCallBack);
        }
        OnListenerRemoving(eventType, handler, go);
        eventTable[eventType][go] = (CallbackTouchEvent<GameObject, U, V>)Delegate.Remove(eventTable[eventType][go], handler);
        OnListenerRemoved(eventType, go);
        OnTouchListenerRemoving(eventType, go);
    }
    /// <summary>
    /// arg1 is both the lookup key and the callback's first argument. If no one is registered for
    /// eventType at all, this throws. If the event exists but arg1 has no slot, nothing happens.
    /// For example, broadcasting "Event_Click" for object A when only object B listens for it does
    /// nothing.
    /// </summary>
    public static void Broadcast<T>(string eventType, GameObject arg1) {
        OnBroadcasting(eventType);
        Dictionary<GameObject, Delegate> dict;
        if (eventTable.TryGetValue(eventType, out dict)) {
            if (dict == null) {
                throw CreateBroadcastSignatureException(eventType);
            }
        } else {
            throw CreateBroadcastSignatureException(eventType);
        }
        Delegate d;
        if (eventTable[eventType].TryGetValue(arg1, out d)) {
            CallbackTouchEvent<GameObject> callBack = d as CallbackTouchEvent<GameObject>;
            if (callBack != null) {
                callBack(arg1);
            } else {
                // Reached when the stored delegate has a different shape, such as one registered
                // through the two-argument AddListener.
                throw CreateBroadcastSignatureException(eventType);
            }
        }
    }
    /// <summary>
    /// Same lookup and error rules as the one-argument Broadcast, and arg2 is passed through
    /// unchanged.
    /// </summary>
    public static void Broadcast<T, U>(string eventType, GameObject arg1, U arg2) {
        OnBroadcasting(eventType);
        Dictionary<GameObject, Delegate> dict;
        if (eventTable.TryGetValue(eventType, out dict)) {
            if (dict == null) {
                throw CreateBroadcastSignatureException(eventType);
            }
        } else {
            throw CreateBroadcastSignatureException(eventType);
        }
        Delegate d;
        if (eventTable[eventType].TryGetValue(arg1, out d)) {
            CallbackTouchEvent<GameObject, U> callBack = d as CallbackTouchEvent<GameObject, U>;
            if (callBack != null) {
                callBack(arg1, arg2);
            } else {
                throw CreateBroadcastSignatureException(eventType);
            }
        }
    }
    /// <summary>
    /// Same rules again, passing arg2 and arg3 through.
    /// </summary>
    public static void Broadcast<T, U, V>(string eventType, GameObject arg1, U arg2, V arg3) {
        OnBroadcasting(eventType);
        Dictionary<GameObject, Delegate> dict;
        if (eventTable.TryGetValue(eventType, out dict)) {
            if (dict == null) {
                throw CreateBroadcastSignatureException(eventType);
            }
        } else {
            throw CreateBroadcastSignatureException(eventType);
        }
        Delegate d;
        if (eventTable[eventType].TryGetValue(arg1, out d)) {
            CallbackTouchEvent<GameObject, U, V> callBack = d as CallbackTouchEvent<GameObject, U, V>;
            if (callBack != null) {
                callBack(arg1, arg2, arg3);
            } else {
                throw CreateBroadcastSignatureException(eventType);
            }
        }
    }
}
/// <summary>
/// Persists across scene loads and empties the non-permanent registrations after each one.
/// </summary>
public sealed class MessengerHelperClick : MonoBehaviour {
    private void Awake() {
        DontDestroyOnLoad(gameObject);
    }
    /// <summary>
    /// Unity calls this after a scene load. The level index is not used.
    /// </summary>
    public void OnLevelWasLoaded(int unused) {
        MessengerTouch.Cleanup();
    }
}
