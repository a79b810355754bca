/*
 * Drives an AlphaVideoPlayHelper that plays a colour video and a matching alpha video. Each frame
 * it copies their native texture handles into two Texture2D objects, which are set as the
 * material's main texture and _AlphaTex. AlphaVideoPlayerStart must come first. Update then polls
 * the helper while mIsPlaying is set, RewindVideo starts polling again, and pause or destroy halt
 * or release the helper.
 */
using UnityEngine;
using System;

// Plays an RGB video and its alpha video (two files) through AlphaVideoPlayHelper onto this object's material.
public class ISARAlphaVideoPlayer : MonoBehaviour {
    // 0 once, 1 loop, 2 ping-pong (widget.loopType)
    public int mVideoLoopType = 0;

    private AlphaVideoPlayHelper mVideoPlayer;
    private Texture2D mRGBTexture;
    private Texture2D mAlphaTexture;

    private bool mIsInited = false;
    private bool mIsPlaying = false;
    private bool mWasPlaying = false;

    public void AlphaVideoPlayerStart(string rgbURL, string alphaURL)
    {
        // A second start releases the previous helper and textures before making new ones.
        if (mIsInited)
        {
            DeinitAlphaVideoPlayer();
        }

        mVideoPlayer = new AlphaVideoPlayHelper();
        mVideoPlayer.setVideosPath(rgbURL, alphaURL);

        // If the native player cannot be created, the component is disabled and mIsInited stays
        // false, so Update and the pause handler do nothing.
        if (!mVideoPlayer.InitPlayer())
        {
            enabled = false;
            return;
        }
        // Set before LoadVideo, so that a failed load still leaves the helper to be released by
        // DeinitAlphaVideoPlayer.
        mIsInited = true;

        InitVideoTextures();

        // mVideoLoopType is read only here, so it must be set before this start call.
        if (!mVideoPlayer.LoadVideo(mVideoLoopType))
        {
            enabled = false;
            return;
        }

        enabled = true;
        mVideoPlayer.Play();
        mIsPlaying = true;
    }

    public void RewindVideo()
    {
        if (mIsInited)
        {
            mVideoPlayer.Rewind();
            // Polling resumes even after the helper has reported an end, an error or a stop.
            mIsPlaying = true;
        }
    }

    void Update()
    {
        if (!mIsInited || !mIsPlaying)
        {
            return;
        }

        AlphaVideoPlayHelper.MediaPlayState state = mVideoPlayer.UpdateAlphaVideoPlayerData();
        if (state == AlphaVideoPlayHelper.MediaPlayState.PLAYING)
        {
            IntPtr rgbTexture = mVideoPlayer.GetExternalTextureRGB();
            IntPtr alphaTexture = mVideoPlayer.GetExternalTextureAlpha();
            if (rgbTexture != IntPtr.Zero)
            {
                mRGBTexture.UpdateExternalTexture(rgbTexture);
            }
            if (alphaTexture != IntPtr.Zero)
            {
                mAlphaTexture.UpdateExternalTexture(alphaTexture);
            }

            Material mat = GetComponent<Renderer>().material;
            // The material is switched only while its main texture is not yet the RGB texture, and
            // the renderer is turned on at that switch.
            if (mat.mainTexture != mRGBTexture)
            {
                mat.mainTexture = mRGBTexture;
                mat.SetTexture("_AlphaTex", mAlphaTexture);
                GetComponent<Renderer>().enabled = true;
            }
        }
        else if (state == AlphaVideoPlayHelper.MediaPlayState.ERROR
            || state == AlphaVideoPlayHelper.MediaPlayState.STOPPED
            || state == AlphaVideoPlayHelper.MediaPlayState.REACHED_END)
        {
            // Polling stops here, and only RewindVideo starts it again.
            mIsPlaying = false;
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (!mIsInited)
        {
            return;
        }

        if (pause)
        {
            // Because the state is remembered, a video that had already ended is not restarted on
            // resume.
            mWasPlaying = mIsPlaying;
            if (mIsPlaying)
            {
                mVideoPlayer.Pause();
                mIsPlaying = false;
            }
        }
        else if (mWasPlaying)
        {
            mVideoPlayer.Play();
            mIsPlaying = true;
        }
    }

    private void InitVideoTextures()
    {
        // 2x2 placeholders; UpdateExternalTexture points them at the helper's native textures each
        // playing frame.
        mRGBTexture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
        mRGBTexture.filterMode = FilterMode.Bilinear;
        mRGBTexture.wrapMode = TextureWrapMode.Clamp;
        mAlphaTexture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
        mAlphaTexture.filterMode = FilterMode.Bilinear;
        mAlphaTexture.wrapMode = TextureWrapMode.Clamp;
    }

    private void DeinitAlphaVideoPlayer()
    {
        if (mIsInited)
        {
            mIsInited = false;
            mIsPlaying = false;
            mVideoPlayer.DeinitPlayer();
            mVideoPlayer = null;
        }
        if (mRGBTexture != null)
        {
            Destroy(mRGBTexture);
            mRGBTexture = null;
        }
        if (mAlphaTexture != null)
        {
            Destroy(mAlphaTexture);
            mAlphaTexture = null;
        }
    }

    void OnDestroy()
    {
        DeinitAlphaVideoPlayer();
    }
}
