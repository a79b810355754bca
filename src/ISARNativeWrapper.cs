/*
 * The camera and tracker of the Android app: every IISARWrapper member is one call on the Java
 * object com.nortavio.ar.unity.ISARCamera.sISARCamera, fetched once and kept.
 */
using System;
using UnityEngine;

public class ISARNativeWrapper : IISARWrapper
{
    /// <summary>
    /// Null until the first GetJavaObject call; from then on every member talks to this one Java
    /// object.
    /// </summary>
    private AndroidJavaObject javaObj = null;

    /// <summary>
    /// Reads the static field sISARCamera once and caches it. If the field reads as null, javaObj
    /// stays null and the read is tried again on the next call.
    /// </summary>
    private AndroidJavaObject GetJavaObject()
    {
        if (javaObj == null)
        {
            AndroidJavaClass isarCamera = new AndroidJavaClass("com.nortavio.ar.unity.ISARCamera");
            javaObj = isarCamera.GetStatic<AndroidJavaObject>("sISARCamera");
        }
        return javaObj;
    }

    public int ARCameraInitCamera(int camera)
    {
        return GetJavaObject().Call<int>("ARCameraInitCamera", camera);
    }

    public int ARCameraDeinitCamera()
    {
        return GetJavaObject().Call<int>("ARCameraDeinitCamera");
    }

    public int ARCameraStart()
    {
        return GetJavaObject().Call<int>("ARCameraStart");
    }

    public int ARCameraStop()
    {
        return GetJavaObject().Call<int>("ARCameraStop");
    }

    public int ARCameraSetFlashTorchMode(int on)
    {
        return GetJavaObject().Call<int>("ARCameraSetFlashTorchMode", on);
    }

    public int ARCameraSetFocusMode(int focusMode)
    {
        return GetJavaObject().Call<int>("ARCameraSetFocusMode", focusMode);
    }

    // The camera image is drawn by the app, not handed to Unity.
    public IntPtr ARCameraUpdateTexture()
    {
        return IntPtr.Zero;
    }

    public IntPtr ARCameraUpdateTexture_y()
    {
        return IntPtr.Zero;
    }

    public IntPtr ARCameraUpdateTexture_uv()
    {
        return IntPtr.Zero;
    }

    /// <summary>
    /// Passes the clip planes and screen orientation to the app and returns its 16 floats. A null
    /// answer or one with fewer than 16 values, for example 12, is logged and replaced by the
    /// identity matrix. An answer longer than 16 is returned unchanged.
    /// </summary>
    public float[] GetProjectionMatrixForAndroid(float nearClip, float farClip, int screenOrientation)
    {
        float[] m = GetJavaObject().Call<float[]>("GetProjectionMatrixForAndroid", nearClip, farClip, screenOrientation);
        if (m == null || m.Length < 16)
        {
            Debug.LogError("ISARNativeWrapper: no projection matrix, using identity");
            m = new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
        }
        return m;
    }

    // Fills the caller's PoseData: status (0 = tracking), position[3], orientation[4]. An array
    // the app does not give leaves the old values.
    public void ISARUpdateCameraPose(ref PoseData poseData)
    {
        // Each field comes from its own Java call. Position and orientation are merged into the
        // caller's arrays by CopyInto, not replaced outright.
        poseData.status = GetJavaObject().Call<int>("getPoseStatus");
        poseData.position = CopyInto(poseData.position, GetJavaObject().Call<float[]>("getPosePosition"), 3);
        poseData.orientation = CopyInto(poseData.orientation, GetJavaObject().Call<float[]>("getPoseOrientation"), 4);
    }

    /// <summary>
    /// Keeps dst if it holds at least length elements, otherwise allocates length zeros, then
    /// copies min(src.Length, length) values. For example, dst null, src {a, b} and length 3 gives
    /// {a, b, 0}; a dst of 5 keeps its last two values.
    /// </summary>
    private static float[] CopyInto(float[] dst, float[] src, int length)
    {
        if (dst == null || dst.Length < length)
        {
            dst = new float[length];
        }
        if (src != null)
        {
            Array.Copy(src, dst, Math.Min(src.Length, length));
        }
        return dst;
    }

    public bool ISARLoadTempLate(string filePath)
    {
        return GetJavaObject().Call<bool>("ISARLoadTempLate", filePath);
    }

    /// <summary>
    /// Width and height are read by two separate Java calls.
    /// </summary>
    public void ISARGetTempSize(ref TempSize tempSize)
    {
        tempSize.width = GetJavaObject().Call<float>("getTempWidth");
        tempSize.height = GetJavaObject().Call<float>("getTempHeight");
    }

    public void StartAR()
    {
        GetJavaObject().Call("StartAR");
    }

    public void StopAR()
    {
        GetJavaObject().Call("StopAR");
    }

    public bool ISARIsRun()
    {
        return GetJavaObject().Call<bool>("ISARIsRun");
    }
}
