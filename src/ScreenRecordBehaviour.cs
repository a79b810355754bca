/*
 * Screen recording through ScreenRecordAndroid. Nothing in this version starts a recording; the
 * manager stops it when the app pauses.
 */
using UnityEngine;

public class ScreenRecordBehaviour : MonoBehaviour
{
    public void StopScreenRecording()
    {
        ScreenRecordAndroid.StopRecoding();
        Debug.Log("ScreenRecordBehaviour: recording stopped");
    }
}
