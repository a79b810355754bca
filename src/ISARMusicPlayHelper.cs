/*
 * Drives a native Android music player through Java interop for one widget ID. Every public method
 * passes through GetJavaObject, which caches a player object found under musicID or creates and
 * hands one to MyISARUnity. Teardown clears that cache.
 */
using UnityEngine;

public class ISARMusicPlayHelper
{
	public string musicURL;
	public string musicID;

	//定义java类
	private AndroidJavaObject javaObj;

	//构造方法
	public  ISARMusicPlayHelper()
	{
		
	}

	/// <summary>
	/// The ID must be stored before the init call, because GetJavaObject looks the player up by
	/// musicID.
	/// </summary>
	public bool ISARMusicPlayerInit(string musicURLString, string widgetID, bool autoPlay)
	{
		musicURL = musicURLString;
		musicID = widgetID;
		return ISARMusicPlayerInitImpl(musicURLString, autoPlay);
	}

	public bool ISARLoadMusic(bool repeat)
	{
		return ISARLoadMusicImpl(repeat);
	}

	public void ISARPlayMusic()
	{
		ISARPlayMusicImpl();
	}

	public void ISARPauseMusic()
	{
		ISARPauseMusicImpl();
	}

	public void ISARDeinitMusicPlayer()
	{
		ISARDeinitMusicPlayerImpl();
	}

	/// <summary>
	/// On the first use it asks MyISARUnity for an object under musicID. Only when none comes back
	/// does it build a new player and register it under that ID.
	/// </summary>
	private AndroidJavaObject GetJavaObject()
	{
		if (javaObj == null)
		{
			javaObj = MyISARUnity.GetObjectWithURL(musicID);
			if (javaObj == null)
			{
				javaObj = new AndroidJavaObject("com.nortavio.ar.unity.ISARMusicPlayer", new object[0]);

				var paramObjectsList = new System.Collections.Generic.Dictionary<string, AndroidJavaObject>();
				paramObjectsList.Add(musicID, javaObj);
				MyISARUnity.AddJavaObjectToList(paramObjectsList);

			}
		}
		return javaObj;
	}

	private bool ISARMusicPlayerInitImpl(string musicURL, bool autoPlay)
	{
		return GetJavaObject().Call<bool>("MusicPlayerInit", new object[] { musicURL, autoPlay });
	}

	private bool ISARLoadMusicImpl(bool repeat)
	{
		return GetJavaObject().Call<bool>("LoadMusic", new object[] { repeat });
	}

	private void ISARPlayMusicImpl()
	{
		GetJavaObject().Call("PlayMusic");
	}

	private void ISARPauseMusicImpl()
	{
		GetJavaObject().Call("PauseMusic");
	}

	/// <summary>
	/// Clearing the cache and the entry means a later call builds a new player instead of reusing
	/// this one.
	/// </summary>
	private void ISARDeinitMusicPlayerImpl()
	{
		GetJavaObject().Call("DeinitMusic");
		javaObj = null;
		MyISARUnity.RemoveObjectWithURL(musicID);
	}
}
