/*
 * The device camera as the scripts see it: open in a direction, start, stop, close, flash and
 * focus. Instance is the one ISARCameraImpl, which hands the work on to ISARWrapper.
 */
public abstract class ISARCamera
{
    // DEFAULT and BACK come before FRONT: ISARBehaviour compares them with <.
    public enum CameraDirection
    {
        CAMERA_DEFAULT = 0,
        CAMERA_BACK = 1,
        CAMERA_FRONT = 2,
    }

    public enum FocusMode
    {
        FOCUS_MODE_NORMAL = 0,
        FOCUS_MODE_TRIGGERAUTO = 1,
        FOCUS_MODE_CONTINUOUSAUTO = 2,
        FOCUS_MODE_INFINITY = 3,
        FOCUS_MODE_MACRO = 4,
    }

    private static ISARCamera sInstance = null;

    public static ISARCamera Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new ISARCameraImpl();
            }
            return sInstance;
        }
    }

    // The direction of the camera last opened; kept after Deinit so a resume reopens the same one.
    public CameraDirection arCameraDirection { get; protected set; }

    public abstract bool Init(CameraDirection direction);
    public abstract bool Deinit();
    public abstract bool Start();
    public abstract bool Stop();
    public abstract bool CameraIsRun();
    public abstract bool SetFlashTorchMode(bool on);
    public abstract bool SetFocusMode(FocusMode mode);
}
