/*
 * Plays a GIF on this object's Renderer by wrapping an ISARGifPlayer and feeding the player's
 * native texture handle into a Unity Texture2D each frame. Load sets the path, initializes the
 * player once, creates a placeholder texture (hiding the renderer) and loads the GIF; any failure
 * disables the component. Update starts playback on the first playing frame, then on later frames
 * binds the texture to the material and refreshes it from the external handle. PlayGif, PauseGif
 * and OnApplicationPause only toggle mIsplaying, and DeinitGifPlayer, also run from OnDestroy,
 * releases the player and the texture.
 */
using UnityEngine;
using System;

public class GIFPlayBehaviour : MonoBehaviour {
    private Texture2D mGifTexture;
    private ISARGifPlayer mGifPlayer;

    private bool mIsInited;
    private bool mIsReady;
    private bool mIsplaying;

    public bool isRepeatPlay = false;

    private bool readyToPlay = false;

    private bool mTextureHasAssign = false;

    void Awake()
    {
        mGifPlayer = new ISARGifPlayer();
    }

    /// <summary>
    /// The path is set on every call, but init and LoadGif run only while mIsInited is false, so
    /// later calls just update mIsplaying without reloading.
    /// </summary>
    public void Load(string filePath, bool playImmediately)
    {
        mGifPlayer.SetGifFilePath(filePath);

        if (!mIsInited)
        {
            if (!mGifPlayer.InitPlayer())
            {
                enabled = false;
                return;
            }

            // The texture is created before LoadGif so the failure branch below has something to
            // destroy; it also hides the renderer until a real frame exists.
            InitGifTexture();

            if (!mGifPlayer.LoadGif())
            {
                mGifPlayer.DeinitPlayer();
                UnityEngine.Object.Destroy(mGifTexture);
                enabled = false;
                return;
            }

            mIsInited = true;
        }

        mIsplaying = playImmediately;
    }

    private void Update()
    {
        if (mIsInited && mIsplaying)
        {
            // The first playing frame only starts playback; the texture is first touched on the
            // next frame, once mIsReady is true.
            if (!mIsReady)
            {
                mGifPlayer.StartPlayGif();
                mIsReady = true;
            }
            else
            {
                IntPtr externalTexture = mGifPlayer.getExternalTexture();
                // A zero handle means no frame is available yet, so the renderer stays hidden and
                // the material is left alone.
                if (externalTexture != IntPtr.Zero) 
                {
                    // Reassigning and re-enabling happen once, when the first real frame arrives;
                    // the comparison keeps later frames from touching the material again.
                    if (this.GetComponent<Renderer>().material.mainTexture != mGifTexture)
                    {
                        GetComponent<Renderer>().enabled = true;
                        this.GetComponent<Renderer>().material.mainTexture = mGifTexture;
                    }

                    mGifTexture.UpdateExternalTexture(externalTexture);
                } 
            }
        }
    }

    public void Rewind()
    {
        // Before playback has started, rewinding is ignored.
        if (mIsReady)
        {
            mGifPlayer.Rewind();
        }
    }

    public void LoadGifReadyToPlay()
    {
        InitGifTexture();
        readyToPlay = true;
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Pause and resume only act after playback has started; before that, mIsplaying is
            // left as Load set it.
            if (mIsReady)
            {
                PauseGif();
            }
        }
        else
        {
            if (mIsReady)
            {
                PlayGif();
            }
        }
    }

    public void PlayGif()
    {
        mIsplaying = true;
    }

    public void PauseGif()
    {
        mIsplaying = false;
    }

    private void InitGifTexture()
    {
        // The 2x2 size is only a placeholder, because the content comes from the external texture
        // handle.
        mGifTexture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
        mGifTexture.filterMode = FilterMode.Bilinear;
        mGifTexture.wrapMode = TextureWrapMode.Clamp;
        this.GetComponent<Renderer>().enabled = false;
    }

    void OnDestroy() {
        DeinitGifPlayer();
    }
   

    public void DeinitGifPlayer()
    {
        // The guard makes repeated calls no-ops, so an explicit deinit followed by OnDestroy
        // releases the player and texture only once.
        if (mIsInited)
        {
            mIsInited = false;
            mIsReady = false;
            mGifPlayer.DeinitPlayer();
            UnityEngine.Object.Destroy(mGifTexture);
            mGifTexture = null;

            readyToPlay = false;
        }
    }
}
