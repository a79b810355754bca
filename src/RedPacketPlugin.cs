/*
 * Forwards events of a red-packet session from C# to the Android activity hosting the Unity
 * player, with one Java method call per event. Each wrapper gets the activity through
 * GetJavaObject and skips the call when none is found. The activity must define a Java method for
 * each name called here, taking matching arguments.
 */
using UnityEngine;

public class RedPacketPlugin
{

    /// <summary>
    /// Kept after the first lookup that succeeds; a null result is looked up again on the next
    /// call.
    /// </summary>
    private static AndroidJavaObject javaObj = null;

    private static AndroidJavaObject GetJavaObject()
    {
        if (javaObj == null)
        {
            // The activity comes from the static currentActivity field of the Java UnityPlayer
            // class, read through JNI.
            var UCPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            javaObj = UCPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        }
        return javaObj;
    }

    public static void RedPacketAuthorizationRequest(string redPacketData)
    {
        var activity = GetJavaObject();
        if (activity != null)
        {
            // The data string goes to Java unchanged, as a single String argument.
            activity.Call("ISARRedPacketAuthorizationRequest", redPacketData);
        }
    }

    public static void RedPacketStarted()
    {
        var activity = GetJavaObject();
        if (activity != null)
        {
            activity.Call("ISARRedPacketStarted");
        }
    }

    public static void RedPacketEnded()
    {
        var activity = GetJavaObject();
        if (activity != null)
        {
            activity.Call("ISARRedPacketEnded");
        }
    }

    public static void RedPacketTimeUpdate(int time)
    {
        var activity = GetJavaObject();
        if (activity != null)
        {
            // The int is passed as a Java int, so the Java method must take one int parameter.
            activity.Call("ISARRedPacketTimeUpdate", time);
        }
    }

    public static void RedPacketCatchedSomething(int type, float amount)
    {
        var activity = GetJavaObject();
        if (activity != null)
        {
            // Arguments are matched by position, so the Java method must take an int followed by a
            // float.
            activity.Call("ISARRedPacketCatchedSomething", type, amount);
        }
    }

    public static void RedPacketLastThreeTimes(int times)
    {
        var activity = GetJavaObject();
        if (activity != null)
        {
            activity.Call("ISARRedPacketLastThreeTimes", times);
        }
    }

    public static void RedPacketCatchStatus(int status)
    {
        var activity = GetJavaObject();
        if (activity != null)
        {
            // Like the other wrappers, a missing activity makes this a no-op rather than an error.
            activity.Call("ISARRedPacketCatchStatus", status);
        }
    }
}
