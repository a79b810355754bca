/*
 * Declares the shared vocabulary of the viewer. It holds touch-callback delegate shapes and the
 * enums for play, touch, action, animation, music and tracking. It also defines the pose and
 * template-size structs passed by reference to native code, and the interface through which
 * managed code drives the native camera and tracking layer.
 */
using System;

public delegate void CallbackTouchEvent();
public delegate void CallbackTouchEvent<T>(T arg1);
public delegate void CallbackTouchEvent<T, U>(T arg1, U arg2);
public delegate void CallbackTouchEvent<T, U, V>(T arg1, U arg2, V arg3);
//red-packet game event callback (EventManager)
public delegate void EventHandler(object obj);

public enum ARPlayMode
{
    MODE_COMMON,
    MODE_CACHE,
    MODE_DEPEND_ON,
    MODE_XML,
}
public enum TouchModel
{
    MODE_NEED_LONGCLICK,                        //for AR play, click or double click will not trigger action event
    MODE_NOTNEED_LONGCLICK,                      //for AR play, click or double click will trigger action event
    MODE_NOTNEED_LONGCLICK_AND_SURPPORT_PAGING, //for AR play, click or double click will trigger action event and support page control
}
public enum ThemeARModel
{
   AR_MODE_FROM_SEARCH = 0x00,         //from search
   AR_MODE_FROM_OTHER = 0x01           //from other
}

/// <summary>
/// Theme life-cycle states in order (compared with &lt; and &gt;); the int goes to the app.
/// </summary>
public enum ARThemeStatus
{
    STATUS_UNINIT = 0,
    STATUS_CAMERA,
    STATUS_SEARCH,
    STATUS_INIT,
    STATUS_WAITTING_INFOMATION,
    STATUS_LOAD_INFOMATION,
    STATUS_LOAD_FINISHED,
}
public enum ThemeMode
{
    AR_MODE,                //tracked AR theme
    UnAR_MODE,              //non-AR theme, the camera turns round it
    FOUREIGHT_PANORAMIC,    //panoramic
}

/// <summary>
/// NONE is -1 so that CALL starts at 0 and the rest count up from it; for example, LINK is 1, GEO
/// is 2 and VIDEO is 4.
/// </summary>
public enum ActionType
{
    NONE = -1,
    CALL = 0,
    LINK,
    GEO,
    EXPAND,
    VIDEO,
    THREE_D,
    MUSIC,
    ALBUM,
    APP_DOWNLOAD,
    PICTURE,
    TEXT,
    TRIGGER,
    GRAPH,
    LINE,
    VIDEO_EXT,
    JUMP_PAGE,
    REDPACKET,
    TEXTURE_CHANGE,
    PLAY_ANIMATION,
    NOWDIGETS_ACTION,
    WATCH_COMPONENT,
    LOOK_NEAR,
    FORM_CONTENT,
    WIDGET_CONTENT_ACTION,
    SHARE_ACTION,
    Custom_ACTION
}

public enum AnimationType
{
   NONE = 0,
   POSITION ,
   SCALE ,
   ROTATE ,
   COLOR ,
   UV_ANIMATION_ERASE,
   UV_ANIMATION_CUT,
   UV_OFFSET,
   UV_SCALE ,
   PATH,
   SCALE_DISAPPEAR
}

public enum MusicType
{
    MUSICTYPE_NONE = 0,
    MUSICTYPE_DEFAULT,
    MUSICTYPE_CUSTOM
}

/// <summary>
/// Media kind of a widget, cast from the JSON media_type int. PICTURE becomes IMAGE on load.
/// </summary>
public enum Widget_Type
{
    PICTURE,
    IMAGE,
    GIFIMAGE,
    REDPACKET,
    MODEL,
    VIDEO,
    MUSIC,
    CUSTOM,
    CUSTOM_SHAPE,
    TEXTCONTROL,
    SEQUENCE,
    LIGHT,
    PARTICLE,
}

/// <summary>
/// The order matters: READY, PLAYING and PAUSED are &gt;= ERROR; STOP is the default.
/// </summary>
public enum MusicPlayStatus
{
    STOP,
    ERROR,
    READY,
    PLAYING,
    PAUSED,
}

public enum ImageLoopType
{
    ACTION = 0,     //once through
    LOOP = 1,       //loop
    PINGPONG = 2,   //ping-pong
}

public enum AnimationDirection
{
    NONE = 0,
}

/// <summary>
/// This enum has no access modifier, so it is internal and cannot be used outside this assembly.
/// </summary>
enum TouchStatus {
    none=0,//未进行任何操作
    Click=1,//点击一次
    DoubleClick=2,//双击
    LongClick=3,//长按
    LongClickHold=4,//长按保持
    Drag=5,//拖动
    Scale=6,//缩放
    Rotate=7,//旋转
    /// <summary>
    /// Each full-screen value is its plain gesture plus 7; for example, Click 1 becomes 8 and
    /// Rotate 7 becomes 14.
    /// </summary>
    Click_FullScreen=8,//全屏点击一次
    DoubleClick_FullScreen=9,//全屏双击
    LongClick_FullScreen=10,//全屏长按
    LongClickHold_FullScreen=11,//全屏长按保持
    Drag_FullScreen=12,//全屏拖动
    Scale_FullScreen=13,//全屏缩放
    Rotate_FullScreen=14,//全屏旋转
    Click_RaycastEvent=15,//Raycast点击
}
public enum TouchType{
    Model=0,//资源
    Theme=1,//主题包
}

public enum TrackMode
{
    FIX = 0,        //0    固定模式，一直在屏幕上面不消失
    SLAM = 1,       //1    即时定位模式
    IMAGE = 2,      //2    目标跟随模式
    ALL,
    MarkerLess,
    NULL,
    CLOUD_ID,
}

public enum TrackingStatus
{
    LOST = 0,         //0 跟丢了，找不到trackable
    TRACKING = 1,       //1 跟住了，在跟踪图像
    SLAMTRACKING = 2,   //即时定位状态
}

/// <summary>
/// The layout is sequential with Pack = 1, so the fields are laid out with no padding; the native
/// layer must use the same order.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
public struct PoseData {
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 1)]
    public int status;
    /// <summary>
    /// The marshaller copies exactly 3 floats for position and 4 for orientation inline, so the
    /// managed arrays must have at least those lengths.
    /// </summary>
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 3)]
    public float[] position;
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4)]
    public float[] orientation;
}

public struct TempSize {
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 1)]
    public float width;
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 1)]
    public float height;
};

internal struct ISARMacros
{
    /// <summary>
    /// "__Internal" is Unity's P/Invoke library name for native code statically linked into the
    /// app, as on iOS.
    /// </summary>
    public const string PLATFORM_DLL = "__Internal";
}

public interface IISARWrapper
{
    int ARCameraInitCamera(int camera);
    int ARCameraDeinitCamera();
    int ARCameraStart();
    int ARCameraStop();
    int ARCameraSetFlashTorchMode(int on);
    int ARCameraSetFocusMode(int focusMode);
    IntPtr ARCameraUpdateTexture();
    
    IntPtr ARCameraUpdateTexture_y();
    IntPtr ARCameraUpdateTexture_uv();
    float [] GetProjectionMatrixForAndroid(float nearClip, float farClip, int screenOrientation);
    /// <summary>
    /// The native layer fills the caller's PoseData in place through the ref parameter instead of
    /// returning a new value.
    /// </summary>
    void ISARUpdateCameraPose(ref PoseData poseData);
    bool ISARLoadTempLate(string filePath);
    void ISARGetTempSize(ref TempSize tempSize);
    
    void StartAR();
    void StopAR();
    bool ISARIsRun();
}
