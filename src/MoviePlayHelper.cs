/*
 * Drives one Java video player object of class ISARVideoPlayerHelper. Each method forwards a
 * single call to it, and status ints are cast into MediaPlayState. SetVideoName only stores the
 * path, and LoadVideo sends it, so the name must be set before loading. Each helper instance owns
 * its own Java object and does not share it with other helpers.
 */
using UnityEngine;

public class MoviePlayHelper
{
    /// <summary>
    /// Java status ints are cast straight to these members, so the numbers must match the app's
    /// codes; an int outside 0-7 becomes an unnamed enum value.
    /// </summary>
    public enum MediaPlayState
    {
        NOT_READY = 0,
        ERROR = 1,
        READY = 2,
        PLAYING = 3,
        PAUSED = 4,
        STOPPED = 5,
        REACHED_END = 6,
        PLAYING_FULLSCREEN = 7,
    };

    /// <summary>
    /// LoadVideo sends this to Java as its int value.
    /// </summary>
    public enum MediaPlayType
    {
        ON_TEXTURE = 0,
        FULLSCREEN = 1,
        ON_TEXTURE_FULLSCREEN = 2,
    };

    /// <summary>
    /// LoadVideo passes this as its first argument; it is null if SetVideoName was never called.
    /// </summary>
    private string mVideoPath;

    private AndroidJavaObject javaObj;

    public MoviePlayHelper()
    {
    }

    public void SetVideoName(string videoPath)
    {
        mVideoPath = videoPath;
    }

    public bool InitPlayer()
    {
        return GetJavaObject().Call<bool>("InitPlayer");
    }

    public bool DeinitPlayer()
    {
        return GetJavaObject().Call<bool>("DeinitPlayer");
    }

    public bool LoadVideo(MediaPlayType mediaType, bool playImmediately, float seekPosition, bool loop)
    {
        // The argument order (path, type as int, play flag, seek, loop) must match the Java
        // method's parameters.
        return GetJavaObject().Call<bool>("LoadVideo", mVideoPath, (int)mediaType, playImmediately, seekPosition, loop);
    }

    public MediaPlayState GetVideoStatus()
    {
        return (MediaPlayState)GetJavaObject().Call<int>("GetVideoStatus");
    }

    public MediaPlayState UpdateMyVideoData()
    {
        return (MediaPlayState)GetJavaObject().Call<int>("UpdateMyVideoData");
    }

    public bool VideoIsPlayableOnTexture()
    {
        return GetJavaObject().Call<bool>("VideoIsPlayableOnTexture");
    }

    public void SetVideoMyTextureID(int textureID)
    {
        GetJavaObject().Call("SetVideoMyTextureID", textureID);
    }

    public void VideoSeekTo(float position)
    {
        GetJavaObject().Call("VideoSeekTo", position);
    }

    public bool PlayVideo(bool fullScreen, float seekPosition)
    {
        return GetJavaObject().Call<bool>("PlayVideo", fullScreen, seekPosition);
    }

    public void PauseVideo()
    {
        GetJavaObject().Call("PauseVideo");
    }

    public void OnPauseVideo()
    {
        GetJavaObject().Call("OnPauseVideo");
    }

    public float GetCurrentPlayPosition()
    {
        return GetJavaObject().Call<float>("GetCurrentPlayPosition");
    }

    public void ISARVideoPauseApplication(bool pause)
    {
        GetJavaObject().Call("ISARVideoPauseApplication", pause);
    }

    public int GetVideoTextureWidth()
    {
        return GetJavaObject().Call<int>("GetVideoTextureWidth");
    }

    public int GetVideoTextureHeight()
    {
        return GetJavaObject().Call<int>("GetVideoTextureHeight");
    }

    /// <summary>
    /// The object is created on the first call, with no constructor arguments, and reused by every
    /// later call of this instance.
    /// </summary>
    AndroidJavaObject GetJavaObject()
    {
        if (javaObj == null)
        {
            javaObj = new AndroidJavaObject("com.nortavio.ar.unity.ISARVideoPlayerHelper");
        }

        return javaObj;
    }
}
