/*
 * Drives an alpha video player that lives on the Java side, through Unity's AndroidJavaObject
 * bridge. Each public method forwards to a private method that calls a named method on one Java
 * helper object, which is created on first use and reused. The calls convert results on the way:
 * an int becomes a bool, and a status code becomes a MediaPlayState. Video paths are only stored
 * by setVideosPath and are first sent to Java by LoadVideo, so they must be set before loading.
 */
using System;
using UnityEngine;

public class AlphaVideoPlayHelper
{
    /// <summary>
    /// The casts in GetVideoStatus and UpdateAlphaVideoPlayerData map the Java int codes straight
    /// onto these values, so this numbering must match the Java side; a code outside 0 to 6 becomes
    /// an unnamed enum value.
    /// </summary>
    public enum MediaPlayState
    {
        NOT_READY = 0,
        ERROR=1,
        READY = 2,
        PLAYING = 3,
        PAUSED = 4,
        STOPPED = 5,
        REACHED_END = 6,
    };

    private string mRGBVideoPath;
    private string mAlphaVideoPath;


    private AndroidJavaObject javaObj;

    IntPtr mVideoPlayerPtr = System.IntPtr.Zero;

    public AlphaVideoPlayHelper()
    {
    }

    /// <summary>
    /// Only stores the paths; nothing reaches Java until LoadVideo, which passes null for any path
    /// not yet set.
    /// </summary>
    public void setVideosPath(string videoPath, string alphaVideoPath)
    {
        mRGBVideoPath = videoPath;
        mAlphaVideoPath = alphaVideoPath;
    }

    /// <summary>
    /// Succeeds when the Java init call returns a non-zero int.
    /// </summary>
    public bool InitPlayer()
    {
        return ISARVideoPlayerInit();
    }

    public bool DeinitPlayer()
    {
        return (ISARVideoPlayerDeinit());
    }

    /// <summary>
    /// loopType is forwarded to Java as a raw int, together with the two stored paths.
    /// </summary>
    public bool LoadVideo(int loopType)
    {
        return ISARVideoPlayerLoad(mRGBVideoPath, mAlphaVideoPath,loopType);
    }

    public bool UnloadVideo()
    {
        return ISARVideoPlayerUnload();
    }

    public void Pause()
    {
        ISARVideoPause();
    }

    public void Play()
    {
        ISARVideoPlay();
    }

    public void Rewind()
    {
        ISARRewindVideo();
    }

    public MediaPlayState GetVideoStatus()
    {
        return (MediaPlayState) ISARVideoPlayerGetStatus();
    }

    public MediaPlayState UpdateAlphaVideoPlayerData()
    {
        return (MediaPlayState)ISARUpdateAlphaVideoData();
    }

    public IntPtr GetExternalTextureRGB()
    {
        return getExternalTextureRGB();
    }

    public IntPtr GetExternalTextureAlpha()
    {
        return getExternalTextureAlpha();
    }

    public void SetAlphaVideoTextureID(int rgbTextureID_y,int rgbTextureID_uv,int alphaTextureID_y,int alphaTextureID_uv)
    {
        ISARAlphaVideoPlayerSetAlphaVideoTextureID(rgbTextureID_y,rgbTextureID_uv,alphaTextureID_y,alphaTextureID_uv);
    }
    /// <summary>
    /// Every wrapper call goes through this single lazily created instance, so Java-side player
    /// state persists between calls for the life of this helper.
    /// </summary>
    AndroidJavaObject GetJavaObject()
    {
        if (javaObj == null)
        {
            javaObj = new AndroidJavaObject("com.nortavio.ar.unity.ISARAlphaVideoPlayerHelper");
        }

        return javaObj;
    }

    /// <summary>
    /// Hands the Activity that Unity exposes as currentActivity to the Java helper's setActivity.
    /// </summary>
    private void videoPlayerSetActivity()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        GetJavaObject().Call("setActivity", activity);
    }

    bool ISARVideoPlayerInit()
    {
        int nativePlayer = GetJavaObject().Call<int>("InitAlphaVideoPlayer");
        return (nativePlayer!=0);
    }

    /// <summary>
    /// mVideoPlayerPtr is reset to zero whatever the Java call returns.
    /// </summary>
    bool ISARVideoPlayerDeinit()
    {
        bool destorySucess =GetJavaObject().Call<bool>("DeinitAlphaVideoPlayer");

        mVideoPlayerPtr = IntPtr.Zero;

        return destorySucess;
    }

    bool ISARVideoPlayerLoad(string videoPath,string alphaVideoPath,int loopType)
    {
        return GetJavaObject().Call<bool>("LoadAlphaVideoWithURL", videoPath, alphaVideoPath,loopType);
    }

    bool ISARVideoPlayerUnload()
    {
        return GetJavaObject().Call<bool>("UnloadAlphaVideoPlayer");
    }

    void ISARVideoPause()
    {
        GetJavaObject().Call("PauseAlphaVideo");
    }

    void ISARVideoPlay()
    {
       GetJavaObject().Call("PlayAlphaVideo");
    }

    void ISARRewindVideo()
    {
        GetJavaObject().Call("RewindAlphaVideo");
    }

    int ISARVideoPlayerGetStatus()
    {
       return GetJavaObject().Call<int>("GetAlphaVideoPlayStatus");
    }

    IntPtr getExternalTextureRGB(){
        return GetJavaObject().Call<IntPtr>("GetExternalTextureRGB");
    }

    IntPtr getExternalTextureAlpha(){
       return GetJavaObject().Call<IntPtr>("GetExternalTextureAlpha");
    }

    void ISARAlphaVideoPlayerSetAlphaVideoTextureID(int rgbTextureID_y,int rgbTextureID_uv,int alphaTextureID_y,int alphaTextureID_uv){
        GetJavaObject().Call("setAlphaVideoTextureID",rgbTextureID_y,rgbTextureID_uv,alphaTextureID_y,alphaTextureID_uv);
    }

    int ISARUpdateAlphaVideoData()
    {
       return GetJavaObject().Call<int>("UpdateAlphaVideoData");
    }
}
