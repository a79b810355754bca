/*
 * Static wrappers that start native markerless tracking from a touch point, poll its status, read
 * the camera pose into one shared PoseData, and decide whether an object may be dragged given the
 * tracking mode.
 */
using UnityEngine;

public class YXSLAMVARManager : MonoBehaviour {

    /// <summary>
    /// Set only by StartAR; CheckSLAMTracking reads the pose only while it is true.
    /// </summary>
    public static bool mIsTracking = false;
    /// <summary>
    /// Reused by every UpdateCameraPoseSLAM call, so callers get the same instance back each time.
    /// </summary>
    static PoseData poseData = new PoseData();

    /// <summary>
    /// 开启识别
    /// </summary>
    public static int StartAR(Vector2 touchPoint)
    {
        int result = YXSLAMVARPlatformFunManager.U2ARStartARWithPoint(touchPoint.x, touchPoint.y, Screen.width, Screen.height);
        if (result >= 0)
        {
            mIsTracking = true;
            UtilDebug.Log("VAR start point init success");
        }
        else {
            mIsTracking = false;
            UtilDebug.Log("VAR start point init failed");
        }
        return result;
    }
	public static int TrackingAR ()
	{

		return YXSLAMVARPlatformFunManager.U2ARProcessImage ();
	}


    /// <summary>
    /// 获取ISAR的跟踪类型
    /// </summary>
    /// <returns></returns>
    public static TrackMode ISARGetTrackMode()
    {
        // mode is fixed at 2, so the first branch always runs and trackMode is set to
        // (TrackMode)2.
        int mode = 2;
        if (mode <= 2)
        {
            MyISARUnity.trackMode = (TrackMode)mode;
            return (TrackMode)mode;
        }
        else {
            MyISARUnity.trackMode = TrackMode.FIX;
            return TrackMode.FIX;
        }
    }

    public static PoseData UpdateCameraPoseSLAM()
    {
		if (poseData.orientation == null || poseData.orientation.Length != 4)
        {
            poseData.orientation = new float[4];
        }
        YXSLAMVARPlatformFunManager.U2ARUpdateCameraPoseSLAM(ref poseData);
        return poseData;
    }

    /// <summary>
    /// 判断obj是否能够拖动
    /// IMAGE状态下可以拖动；其他状态下全屏触摸对象不能拖动
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static bool bSlamISCanDrag(GameObject obj)
    {
        bool bSlamISCanDrag = true;

        // Calling ISARGetTrackMode also writes MyISARUnity.trackMode. Outside IMAGE mode, only the
        // full-screen touch object is refused.
        if (ISARGetTrackMode() == TrackMode.IMAGE)
        {
            bSlamISCanDrag = true;
        }
        else
        {
            if (obj == MessengerTouch.FULL_SCREEN_TOUCH_GO)
            {
                bSlamISCanDrag = false;
            }
            else
            {
                bSlamISCanDrag = true;
            }
        }

        return bSlamISCanDrag;
    }
}
