/*
 * Wraps an Android Java GIF player object through Unity's AndroidJavaObject, and each public
 * method forwards to a private Impl method that makes one Java call. GetJavaObject creates the
 * Java object lazily, so InitPlayer only forces its creation, and DeinitPlayer stops playback,
 * unregisters the instance and drops the reference, which a later call recreates. The static
 * Instances map, keyed by an integer id, lets GifReadyToPlay find the right player and run its
 * ReadyToPlayAction. RegisterReadyActionInInstances assigns that id and adds the entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ISARGifPlayer
{
    private IntPtr mGifPlayerPtr = IntPtr.Zero;

    /// <summary>
    /// Assigned only by RegisterReadyActionInInstances; a player that never registers keeps 0.
    /// </summary>
    private int uuid;

    public delegate void RegisterGifReadyToPlay();
    public RegisterGifReadyToPlay ReadyToPlayAction;

    private static int playerCount = 0;

    /// <summary>
    /// An empty marker attribute whose constructor ignores its type argument; it only tags methods
    /// such as GifReadyToPlay with the callback delegate they match.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute( Type t ) {}
    }

    public delegate void GifReadyToPlayCallBack(int original_uuid);
    private static Dictionary<int, ISARGifPlayer> instances;
    /// <summary>
    /// Created on first access and shared by all players.
    /// </summary>
    public static Dictionary<int, ISARGifPlayer> Instances
    {
        get{
            if (instances == null)
                instances = new Dictionary<int, ISARGifPlayer>();
            return instances;
        }
    }

    public bool InitPlayer()
    {
        return InitPlayerImpl();
    }

    public bool DeinitPlayer()
    {
        StopImpl();
        // Removal happens only when the entry is this instance, so an unregistered player with the
        // default id 0 cannot remove a different player stored under 0.
        if (Instances.ContainsKey(uuid) && Instances[uuid] == this) Instances.Remove(uuid);
        return DeinitPlayerImpl();
    }

    private string mGifFilePath;
    public void SetGifFilePath(string filePath)
    {
        mGifFilePath = filePath;
    }

    public bool LoadGif()
    {      
        return LoadGifImpl();
    }

    public bool SetGifTextureID(int textureID)
    {      
        return SetGifTextureIDImpl(textureID);
    }

    public IntPtr getExternalTexture()
    {      
        return getExternalTextureImpl();
    }

    public void BundExternalTexture(IntPtr texture)
    {      
        BundExternalTextureImpl(texture);
    }

    public bool StartPlayGif()
    {       
        return StartPlayGifImpl();
    }

    public bool Stop()
    {       
        return StopImpl();       
    }

    public void Rewind()
    {
        RewindImpl();
    }
      
    [ISARGifPlayer.MonoPInvokeCallback(typeof(ISARGifPlayer.GifReadyToPlayCallBack))]
    public void GifReadyToPlay(int original_uuid)
    {
        // The lookup uses the passed id rather than this, so the callback reaches the registered
        // player whichever instance receives it; unknown ids are ignored.
        if(Instances.ContainsKey(original_uuid))
        {
            var player = Instances[original_uuid];
            if(player.ReadyToPlayAction!=null)
                player.ReadyToPlayAction();
        }
    }

    public void RegisterReadyActionInInstances(RegisterGifReadyToPlay action)
    {
        ReadyToPlayAction = action;
        uuid = playerCount;
        // The modulo keeps the counter from overflowing: at int.MaxValue - 1 the next value is 0.
        // Dictionary.Add throws if the new id is still registered.
        playerCount = (playerCount + 1)%int.MaxValue;
        Instances.Add(uuid, this);
    }
    
    
    private AndroidJavaObject javaObj;


    private AndroidJavaObject GetJavaObject()
    {       
        // The object is created once per player and again after DeinitPlayerImpl clears the field.
        if (javaObj == null) 
        {          
            javaObj = new AndroidJavaObject("com.nortavio.ar.unity.ISARGIFPlayer");
        }      
        
        return javaObj;
    }

    private void BundExternalTextureImpl(IntPtr texture)
    {
        GetJavaObject().Call<bool>("BundExternalTexture", mGifPlayerPtr, texture);
    }
    
    private bool InitPlayerImpl()
    {
        // Creating the Java object is the only init step, so success means GetJavaObject returned
        // a non-null object.
        if (GetJavaObject () == null) {
            return false;
        } else {
            return true;
        }
    }
    
    private bool DeinitPlayerImpl()
    {
        // Only the managed reference is dropped; the next call through GetJavaObject builds a new
        // Java object.
        javaObj = null;
        return true;
    }
    
    private bool LoadGifImpl()
    {
        
        return GetJavaObject().Call<bool>("LoadGifDataWithPath", mGifFilePath);
        
    }
    
    private bool SetGifTextureIDImpl(int textureID)
    {
        return GetJavaObject().Call<bool>("SetGifTextureId", textureID);
    }
    
    private IntPtr getExternalTextureImpl()
    {
        // The Java side returns an int handle that is widened into an IntPtr; GIFPlayBehaviour
        // treats zero as no frame yet.
        int ptr = GetJavaObject().Call<int>("GetExternalTexture");
        return new IntPtr(ptr);
    }
    
    private bool StartPlayGifImpl()
    {
        return GetJavaObject().Call<bool>("StartPlay");
    }
    
    private bool StopImpl()
    {
        return GetJavaObject().Call<bool>("StopPlay");
    }

    private void RewindImpl()
    {
        GetJavaObject().Call("RewindGIF");
    }

}
