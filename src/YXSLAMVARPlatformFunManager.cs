/*
 * Bridges to the Android tracking engine through one Java object, fetched lazily from a static
 * field and cached, and forwards start, status, pose and gyro calls to it.
 */
using UnityEngine;

public class YXSLAMVARPlatformFunManager
{
	private static AndroidJavaObject javaObj = null;

	private static AndroidJavaObject GetJavaObject ()
	{
		if (javaObj == null) {
			AndroidJavaClass isarCamera = new AndroidJavaClass ("com.nortavio.ar.unity.ISARCamera");
			javaObj = isarCamera.GetStatic<AndroidJavaObject> ("sISARCamera");
		}
		return javaObj;
	}

	public static int U2ARStartARWithPoint (float x, float y, float screenW, float screenH)
	{
		return GetJavaObject ().Call<int> ("startARWithPoint", x, y, screenW, screenH);
	}

	public static void U2ARUpdateCameraPoseSLAM (ref PoseData poseData)
	{
		poseData.status = GetJavaObject ().Call<int> ("getStatus");
		// The arrays returned by Java replace whatever the PoseData held before.
		poseData.position = GetJavaObject ().Call<float[]> ("getSlamPosition");
		poseData.orientation = GetJavaObject ().Call<float[]> ("getSlamOrientation");
	}

	public static int U2ARProcessImage ()
	{
		// Processing an image only reads the engine's status; callers treat zero or more as
		// tracking.
		return GetJavaObject ().Call<int> ("getStatus");
	}

	public static void U2ARSetIASRGyroAttitude (Quaternion q)
	{
		float[] qArry = new float[]{ q [0], q [1], q [2], q [3] };
		// The cast passes the whole array as a single Java argument.
		GetJavaObject ().Call ("SetIASRGyroAttitude", (object)qArry);
	}

	public static int ISARGetTrackMode ()
	{
		return GetJavaObject ().Call<int> ("getTrackMode");
	}
}
