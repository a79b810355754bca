/*
 * Wraps a native video encoder. OpenEncoder opens it at a frame size, AddFrameBuffer passes each
 * frame's bytes with its index, and EndRecord closes it.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class ScreenRecordAndroid {
    [DllImport("NortavioRecorder")]
    private static extern void openEncoder(int width, int height);

    [DllImport("NortavioRecorder")]
    private static extern void encodeVideo(IntPtr ptr ,int frameIndex);

    [DllImport("NortavioRecorder")]
    private static extern void closeEncoder();

    public static void OpenEncoder(string videoFilePath,int width,int height)
    {
        openEncoder(width, height);
    }

    public static void AddFrameBuffer(byte[] bytes,int frameIndex)
    {
        // Pins the array so the garbage collector cannot move it while native code reads it; the
        // pin is released right after encodeVideo returns.
        GCHandle pixelHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
        IntPtr pixelPointer = pixelHandle.AddrOfPinnedObject();

        encodeVideo(pixelPointer, frameIndex);

        pixelPointer = IntPtr.Zero;
        if (pixelHandle.IsAllocated)
        {
            pixelHandle.Free();
        }
    }

    public static void EndRecord()
    {
        closeEncoder();
    }

    public static void StartRecording()
    {
    }
    public static void StopRecoding()
    {
    }

}
