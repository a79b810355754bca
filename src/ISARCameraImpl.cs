/*
 * The camera behind ISARCamera.Instance. Every verb goes to ISARWrapper.Instance (a negative
 * answer is a failure); the class keeps the direction, whether the camera is open and whether it
 * runs. CAMERA_DEFAULT opens the back camera.
 */
using UnityEngine;

public class ISARCameraImpl : ISARCamera
{
    /// <summary>
    /// Set once ARCameraStart has succeeded and cleared by Stop; Start and Stop use it to skip
    /// repeated wrapper calls.
    /// </summary>
    private bool mCameraIsRun = false;

    public bool mCameraIsInit { get; private set; }

    public ISARCameraImpl()
    {
        // Back until an Init succeeds with another direction.
        arCameraDirection = CameraDirection.CAMERA_BACK;
    }

    public override bool Init(CameraDirection direction)
    {
        // Because DEFAULT is mapped first, Init(DEFAULT) while the back camera is open returns
        // true without reopening it.
        if (direction == CameraDirection.CAMERA_DEFAULT)
        {
            direction = CameraDirection.CAMERA_BACK;
        }
        if (mCameraIsInit)
        {
            if (direction == arCameraDirection)
            {
                return true;
            }
            // A different direction closes the open camera first; if the new open then fails, no
            // camera is open and arCameraDirection still names the old one.
            Deinit();
        }
        if (ISARWrapper.Instance.ARCameraInitCamera((int)direction) < 0)
        {
            Debug.LogError("ISARCamera: cannot open camera " + direction);
            return false;
        }
        arCameraDirection = direction;
        mCameraIsInit = true;
        Debug.Log("ISARCamera: opened " + direction);
        return true;
    }

    public override bool Deinit()
    {
        if (!mCameraIsInit)
        {
            return true;
        }
        // The camera is stopped before it is closed, and the flag is cleared before the wrapper
        // answers, so a failed close still counts as closed.
        Stop();
        mCameraIsInit = false;
        Debug.Log("ISARCamera: closed " + arCameraDirection);
        return ISARWrapper.Instance.ARCameraDeinitCamera() >= 0;
    }

    public override bool Start()
    {
        // Start needs a successful Init; a second Start while the camera runs returns true without
        // calling the wrapper.
        if (!mCameraIsInit)
        {
            return false;
        }
        if (!mCameraIsRun)
        {
            if (ISARWrapper.Instance.ARCameraStart() < 0)
            {
                Debug.LogError("ISARCamera: cannot start camera");
                return false;
            }
            mCameraIsRun = true;
        }
        return true;
    }

    public override bool Stop()
    {
        if (!mCameraIsRun)
        {
            return true;
        }
        // Cleared before the wrapper call, so a failing stop still leaves the camera counted as
        // stopped.
        mCameraIsRun = false;
        return ISARWrapper.Instance.ARCameraStop() >= 0;
    }

    public override bool CameraIsRun()
    {
        return mCameraIsRun;
    }

    public override bool SetFlashTorchMode(bool on)
    {
        // Returns false without calling the wrapper when no camera is open.
        return mCameraIsInit && ISARWrapper.Instance.ARCameraSetFlashTorchMode(on ? 1 : 0) >= 0;
    }

    public override bool SetFocusMode(FocusMode mode)
    {
        return mCameraIsInit && ISARWrapper.Instance.ARCameraSetFocusMode((int)mode) >= 0;
    }
}
