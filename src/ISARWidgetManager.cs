/*
 * Runs one AR widget on its GameObject from data to screen and back. Awake creates an ISARWidget
 * and points its four callbacks at this component. FixedUpdate then compares the shared
 * MyISARUnity.globalTimeLine with each appear group's time window. The first group that falls in
 * its window starts initializationWidget, which clones the widget object, parents it under this
 * transform and sets it up; later ticks launch that group's iTween animations and sound effect.
 * Trigger widgets are instead started from a sibling's TriggerAction through
 * MakeWidgetTriggerAnaimation. Tween completions funnel into AnimationOnComplete, which uses each
 * group's isMadeAnimation flag to tell the parent ISARPageManager when a phase is done and, after
 * the disappear phase, hands over to DestoryWidgetObject and ResetWidgetDataStatus, which clear
 * the flags so the widget can be shown again.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Abstract base for widget managers; the empty virtual methods below are the points where a
/// subclass adds per-type behaviour such as tap handling, post-instantiation work and the
/// ISARWidget load, reload and destroy callbacks.
/// </summary>
public abstract class ISARWidgetManager : MonoBehaviour
{
	[HideInInspector]
	public ISARWidget widget;
	/// <summary>
	/// Written only by ShowWatchComponentDialog, which stores the local position it placed the root
	/// at.
	/// </summary>
	public Vector3    initLoc = Vector3.zero;
	/// <summary>
	/// This class only reads and clears this flag. While it is true, ColorTo tweens from the
	/// current color instead of snapping to the start color, and AnimationOnComplete checks the
	/// disappear groups and tears the widget down once they have all been made.
	/// </summary>
	public bool isDisappearAnimationsPlaying = false;
	/// <summary>
	/// Set by PlayAppearAnimation for non-trigger widgets; it gates FixedUpdate's scheduling and
	/// the media wait loop, and AnimationOnComplete clears it once every appear group has been
	/// made.
	/// </summary>
	public bool isAppearAnimationsPlaying = false;
	
	/// <summary>
	/// Extra seconds added to the end of each group's window so that a group can still start after
	/// initialization took some frames; with startTime 3 and duration 1 the group may start
	/// anywhere from 3 to 6 on the timeline.
	/// </summary>
	private float addWaitInitTime = 2f;
	
	/// <summary>
	/// Creates the data object before any coroutine or FixedUpdate can need it; the delegates let
	/// ISARWidget, which is created with new, report texture failures, load, reload and destroy
	/// events back to this component or to a subclass override.
	/// </summary>
	void Awake()
	{
		widget = new ISARWidget();
		widget.iOSTextureLoadFailedHander = new ISARWidget.IOSTextureLoadFailed(IOSTextureLoadFailed);
		widget.widgetLoadedCompletedHandle = new ISARWidget.WidgetLoadedCompleted(WidgetLoadedCompleted);
		widget.destroyWidgetData = new ISARWidget.DestroyWidgetData(DestroyWidgetData);
		widget.widgetReloadCompleted = new ISARWidget.WidgetReloadCompleted(WidgetReloadCompleted);
	}
	
	public void IOSTextureLoadFailed(string url)
	{
		// ISARWidget is a plain object created with new, so its gray-texture loader is hosted as a
		// coroutine on this MonoBehaviour.
		StartCoroutine(widget.LoadGrayTexture(url));
	}

	/// <summary>
	/// Each appear group can start here only once, because makeAnimation sets isMadeAnimation. A
	/// group whose window passes while initialization is still running is not picked up by this
	/// loop again.
	/// </summary>
	void FixedUpdate()
	{

		if(MyISARUnity.globalTimeLine >= 0 && isAppearAnimationsPlaying)
		{
			// One snapshot of the timeline per tick, so every group is compared against the same
			// time.
			float tempGlobalTimeLine = MyISARUnity.globalTimeLine;
			for(int i = 0; i < widget.widgetAnimations.Count; ++i)
			{
				WidgetGroupAnimation tempGroupAnimation = widget.widgetAnimations[i];
				// The window is [startTime, startTime + duration + addWaitInitTime]; with
				// startTime 2 and duration 0.5 a group is eligible from 2.0 to 4.5.
				if(tempGlobalTimeLine >= tempGroupAnimation.startTime && 
				   tempGlobalTimeLine <= (tempGroupAnimation.startTime + tempGroupAnimation.duration + this.addWaitInitTime) && 
				   !tempGroupAnimation.isMadeAnimation)
				{
					// initializationWidget sets isInitializing before its first yield, so a second
					// group in the same loop sees the flag and does not start a second
					// initialization.
					if(!widget.isInitialized && !widget.isInitializing)
					{
						StartCoroutine(initializationWidget());
					}
					else if(widget.isInitialized)
					{
						makeAnimation(tempGroupAnimation);
						PlaySoundEffect(tempGroupAnimation);

						// Started after the group's sound so it can watch the widget's media
						// player in the frames that follow.
						StartCoroutine("CheckIsChangeWithTrackingStatus", tempGroupAnimation);
					}
				}
			}
		}
	}

	/// <summary>
	/// Waits one frame, then, for an autoplay music or video widget, polls at each end of frame
	/// until the player reports PLAYING and then calls PauseSound once with the theme's
	/// isChangeWithTrackingStatus flag. The loop gives up when the appear phase ends or the
	/// timeline passes the group's window end (startTime + duration + addWaitInitTime).
	/// </summary>
	private IEnumerator CheckIsChangeWithTrackingStatus(WidgetGroupAnimation groupAnimation)
	{
		yield return null;

		if (ISARThemeDerivedManager.Instance != null && gameObject != null) 
		{
            // The widget type is read through this component lookup, while the player components
            // are taken from this instance's widget object.
            var widgetManager = gameObject.GetComponent<ISARWidgetDerivedManager>();
            if (widgetManager != null && widgetManager.widget != null && widgetManager.widget.widgetObject != null) 
			{
				if (widgetManager.widget.widgetType == Widget_Type.MUSIC) 
				{
					var musicPlayer = widget.widgetObject.GetComponent<ISARMusicPlayer>();
                    if (widget.autoPlay && musicPlayer != null) {
					
                        // While the player is not yet PLAYING the loop yields a frame; once it is,
                        // PauseSound runs a single time and the loop breaks.
                        while (isAppearAnimationsPlaying && MyISARUnity.globalTimeLine <= groupAnimation.startTime + groupAnimation.duration + this.addWaitInitTime) 
						{
                            if (musicPlayer.playStatus != MusicPlayStatus.PLAYING) {
								yield return new WaitForEndOfFrame();
                            }
                            else
                            {
								widgetManager.PauseSound(ISARThemeDerivedManager.Instance.isChangeWithTrackingStatus);

								break;
                            }

                        }
					}
				}
				else if(widgetManager.widget.widgetType == Widget_Type.VIDEO) 
				{
					var videoPlayer = widget.widgetObject.GetComponent<ISARVideoPlayer>();
                    if (widget.autoPlay && videoPlayer != null) {
							
                        while (isAppearAnimationsPlaying && MyISARUnity.globalTimeLine <= groupAnimation.startTime + groupAnimation.duration + this.addWaitInitTime) 
                        {
                            if(videoPlayer.CurrentState != MoviePlayHelper.MediaPlayState.PLAYING) {
								yield return new WaitForEndOfFrame();
                            }
                            else
                            {
								widgetManager.PauseSound(ISARThemeDerivedManager.Instance.isChangeWithTrackingStatus);

								break;
                            }

                        }
					}
				}
            }
        }
    }

    /// <summary>
    /// Frame-free form of the check above: it reads the player's state once at call time and may
    /// call PauseSound with the theme flag.
    /// </summary>
    private void CheckIsChangeWithTrackingStatus_OnAnimOver()
    {
        if (ISARThemeDerivedManager.Instance != null && gameObject != null)
        {
            var widgetManager = gameObject.GetComponent<ISARWidgetDerivedManager>();
            if (widgetManager != null && widgetManager.widget != null && widgetManager.widget.widgetObject != null) 
            {
                if (widgetManager.widget.widgetType == Widget_Type.MUSIC) {
                    var musicPlayer = widget.widgetObject.GetComponent<ISARMusicPlayer>();
					if (widget.autoPlay && musicPlayer != null && musicPlayer.playStatus == MusicPlayStatus.PLAYING) 
                    {
						widgetManager.PauseSound(ISARThemeDerivedManager.Instance.isChangeWithTrackingStatus);
					}
				}
                else if (widgetManager.widget.widgetType == Widget_Type.VIDEO) {
                    var videoPlayer = widget.widgetObject.GetComponent<ISARVideoPlayer>();
					if (widget.autoPlay && videoPlayer != null && videoPlayer.CurrentState != MoviePlayHelper.MediaPlayState.PLAYING) 
                    {
						widgetManager.PauseSound(ISARThemeDerivedManager.Instance.isChangeWithTrackingStatus);
					}
				}
			}
		}
	}

    /// <summary>
    /// Trigger widgets never join the timeline; they play only when another widget's TriggerAction
    /// names them.
    /// </summary>
    public void PlayAppearAnimation()
	{
		if(!widget.isTriggerWidget)
		{
			isAppearAnimationsPlaying = true;
		}
	}
	
	/// <summary>
	/// Disappear groups are launched all at once and staggered by iTween's delay rather than by the
	/// timeline. With no disappear groups, or before initialization, AnimationOnComplete is called
	/// directly so the disappear phase can still finish.
	/// </summary>
	public void PlayDisappearAnimations()
	{
		UtilDebug.Log("--PlayDisappearAnimations widget.isInitialized="+widget.isInitialized+"  widget.widgetDisappearAniamtions.Count="+widget.widgetDisappearAniamtions.Count);
		if(widget.isInitialized&&widget.widgetDisappearAniamtions.Count>0)
		{
			for(int i = 0; i < widget.widgetDisappearAniamtions.Count; ++i)
			{
				WidgetGroupAnimation tempGroupAnimation = widget.widgetDisappearAniamtions[i];
				// Copying startTime into delayTime makes a group with startTime 0.5 begin half a
				// second after this call.
				tempGroupAnimation.delayTime = tempGroupAnimation.startTime;
				makeAnimation(tempGroupAnimation);
			}
		}
		else
		{
			AnimationOnComplete();
		}
	}
	
	//播放动画的同时播放音效
	private void PlaySoundEffect(WidgetGroupAnimation groupAnimation)
	{
		// CUSTOM plays the cached clip or loads it first; DEFAULT plays the shared default sound;
		// any other type is silent.
		if (groupAnimation.musicType == MusicType.MUSICTYPE_CUSTOM) {
			if (groupAnimation.soundEffectClip != null) {
				PlayWidgetAudio(groupAnimation.soundEffectClip);
			} else {
				// The first play of a custom effect waits for the download; the clip is then
				// cached on the group, so later plays are immediate.
				StartCoroutine(loadSoundEffect(groupAnimation));
			}
		} else if (groupAnimation.musicType == MusicType.MUSICTYPE_DEFAULT) {
			MyISARUnity.PlayDefaultSound();
		}
	}
	
	private void PlayWidgetAudio(AudioClip audioClip)
	{
		MyISARUnity.PlayCustomAudio(audioClip);
	}
	
	private IEnumerator loadSoundEffect(WidgetGroupAnimation actionGroupAnimation)
	{
		if(actionGroupAnimation.musicType == MusicType.MUSICTYPE_CUSTOM)
		{
			string resourceMD5 = actionGroupAnimation.soundEffectURL;
			string resourcePath = MyISARUnity.ResourceURLLocal(resourceMD5);
			actionGroupAnimation.soundEffectURL = resourcePath;
			
			bool isBreak = false;
			// At most two attempts; the loop breaks early once a clip has been obtained.
			for(int i = 0; i < 2; ++i)
			{
				WWW musicRequest = new WWW(resourcePath);
				yield return musicRequest;
				
				if(musicRequest.error == null)
				{
					actionGroupAnimation.soundEffectClip = musicRequest.audioClip;
					// A request with no error but no clip leaves resourcePath unchanged, so the
					// second attempt repeats the same URL.
					if(actionGroupAnimation.soundEffectClip != null)
					{
						if(MyISARUnity.URLIsRemote(resourcePath))
						{
							string resourceLocalPath = MyISARUnity.GetResourceSavePath(resourceMD5, resourcePath);
							// Saving the bytes lets later loads of the same resource read the
							// local file instead of the network.
							MyISARUnity.WriteDataToFile(resourceLocalPath, musicRequest.bytes);
							actionGroupAnimation.soundEffectURL = "file://" + resourceLocalPath;
						}
						isBreak = true;
					}
				}
				else
				{
					resourcePath = MyISARUnity.GetResourceURLWithMD5(resourceMD5, false);
				}
				// Each request is disposed before the next attempt or before leaving the loop,
				// releasing its download data.
				musicRequest.Dispose();
				musicRequest = null;
				
				if(isBreak) break;
			}
			
			// If both attempts fail the clip stays null and nothing plays.
			if (actionGroupAnimation.soundEffectClip != null) {
				PlayWidgetAudio(actionGroupAnimation.soundEffectClip);
			}
		}
	}
	
	//对象被触发点击事件
	public virtual void WidgetIsBeTouch(bool doubleTap)
	{
	}
	
	/// <summary>
	/// A double tap opens fullscreen when the platform allows it, resuming from the current
	/// position unless the player is in ERROR or NOT_READY; otherwise the player is parked in
	/// MyISARUnity.waitFullScreenVideo. A single tap steps the player according to its state.
	/// </summary>
	protected void VideoTouchAction(bool doubleTap)
	{
		
		ISARVideoPlayer videoPlayer = widget.widgetObject.GetComponent<ISARVideoPlayer>(); 
		if(videoPlayer)
		{
			MoviePlayHelper.MediaPlayState state = videoPlayer.CurrentState;
			
			if(doubleTap)
			{
				if(UnityToPlatform.U2PISARIsVideoAllowFullScreen())
				{
					if(state != MoviePlayHelper.MediaPlayState.ERROR && state != MoviePlayHelper.MediaPlayState.NOT_READY)
						videoPlayer.MyVideoPlayer.PlayVideo(true,videoPlayer.MyVideoPlayer.GetCurrentPlayPosition());
				}
				else
				{
					MyISARUnity.waitFullScreenVideo = videoPlayer;
				}
			}
			else
			{
				// PAUSED, STOPPED and READY resume in place, PLAYING pauses, REACHED_END restarts
				// from position 0, ERROR reloads the video, and any other state is ignored.
				switch(state)
				{
				case MoviePlayHelper.MediaPlayState.PAUSED:
				case MoviePlayHelper.MediaPlayState.STOPPED:
				case MoviePlayHelper.MediaPlayState.READY:
					videoPlayer.MyVideoPlayer.PlayVideo(false,videoPlayer.MyVideoPlayer.GetCurrentPlayPosition());
					break;
				case MoviePlayHelper.MediaPlayState.PLAYING:
					videoPlayer.MyVideoPlayer.PauseVideo();
					break;
				case MoviePlayHelper.MediaPlayState.REACHED_END:
					videoPlayer.MyVideoPlayer.PlayVideo(false,0);
					break;
				case MoviePlayHelper.MediaPlayState.ERROR:
					videoPlayer.ReloadVideo();
					break;
				default:
					break;
				}
			}
		}
	}
	
	protected void ThreeDTouchAction()
	{
	}
	
	/// <summary>
	/// A tap plays from READY or PAUSED and pauses from PLAYING; other statuses are ignored.
	/// </summary>
	protected void MusicTouchAction()
	{
		ISARMusicPlayer musicPlayer = widget.widgetObject.GetComponent<ISARMusicPlayer>(); 
		if(musicPlayer)
		{
			if(musicPlayer.playStatus == MusicPlayStatus.READY || 
			   musicPlayer.playStatus == MusicPlayStatus.PAUSED )
			{
				
				musicPlayer.Play();
			}
			else if(musicPlayer.playStatus == MusicPlayStatus.PLAYING)
			{	//暂停音乐
				musicPlayer.Pause();
			}
		}
	}
	
	/// <summary>
	/// Restarts a triggered music widget: a READY player is stopped, then the music is loaded again
	/// with the widget's playback, autoplay and continue-play settings.
	/// </summary>
	protected void TriggerMusicAction()
	{
		if(widget.widgetType == Widget_Type.MUSIC)
		{
			ISARMusicPlayer musicPlayer = widget.widgetObject.GetComponent<ISARMusicPlayer>(); 
			if(musicPlayer)
			{
				if(musicPlayer.playStatus == MusicPlayStatus.READY)
				{
					musicPlayer.Stop();
				}
				
				musicPlayer.LoadMusic(widget.widgetID,widget.resourceURL,widget.playback,widget.autoPlay,widget.continuePlay);
			}
		}
	}
	
	/// <summary>
	/// For each trigger entry, searches the parent page's widgetsArray for the widget whose ID
	/// matches and starts that widget's trigger animation list; the search stops at the first
	/// match, and entries with no animations only end the search.
	/// </summary>
	protected void TriggerAction()
	{
		if(widget.widgetTriggerArray != null && widget.widgetTriggerArray.Count > 0)
		{
			// Triggers only reach widgets that share this widget's parent page manager; without
			// one, nothing happens.
			ISARPageManager pageManager = transform.parent.gameObject.GetComponent<ISARPageManager>();
			
			if(pageManager)
			{
				for(int i = 0; i < widget.widgetTriggerArray.Count; ++i)
				{
					TriggerAction widgetTrigger = widget.widgetTriggerArray[i];
					string triggerWidgetId = widgetTrigger.triggerWidgetID;
					
					for(int j = 0; j < pageManager.widgetsArray.Count; ++j)
					{
						GameObject widgetGameObject = pageManager.widgetsArray[j];
						ISARWidgetManager widgetManager = widgetGameObject.GetComponent<ISARWidgetManager>();
						
						if(widgetManager.widget.widgetID.Equals(triggerWidgetId))
						{
							if(widgetTrigger.widgetTriggerAnimations != null && widgetTrigger.widgetTriggerAnimations.Count > 0)
							{
								// The target's coroutine is hosted on this component, so it stops
								// if this GameObject is disabled or destroyed.
								StartCoroutine(widgetManager.MakeWidgetTriggerAnaimation(widgetTrigger.widgetTriggerAnimations));
							}
							
							break;
						}
					}

				}
			}
		}
	}
	/// <summary>
	/// StopCoroutine with a string only stops coroutines that were started by name, which is why
	/// ProcessWidgetAnimation is always started with its name as a string.
	/// </summary>
	public void CancelWidgetTriggerAnimation()
	{
		StopCoroutine("ProcessWidgetAnimation");
	}
	
	/// <summary>
	/// Stops every tween on the widget object and on the root, including children, cancels any
	/// running trigger sequence, and waits briefly so that the stopped tweens are gone. It then
	/// initializes the widget on first use, or otherwise resets looping tweens, music and GIF or
	/// alpha-video playback, before starting the new sequence.
	/// </summary>
	public IEnumerator MakeWidgetTriggerAnaimation(List<WidgetGroupAnimation> widgetGroupAnimation)
	{
		iTween.Stop(widget.widgetObject, true);
		iTween.Stop(gameObject, true);
		CancelWidgetTriggerAnimation();
		
		yield return new WaitForSeconds(0.01f);

		UtilDebug.Log("MakeWidgetTriggerAnaimation widget.isInitialized="+widget.isInitialized+" widget.isInitializing="+widget.isInitializing );
		if(!widget.isInitialized && !widget.isInitializing)
		{
			// The sequence waits for initialization to finish, because its animations need the
			// cloned widget object.
			yield return StartCoroutine(initializationWidget());
		}
		else
		{
			// Only for an already-initialized widget: clears state left by an earlier trigger
			// before replaying.
			StopLoopTriggerAnimation();
			TriggerMusicAction();
			RewindWidget();
		}
		
		// Started by name so that CancelWidgetTriggerAnimation, and DestoryWidgetObject through
		// it, can stop it.
		StartCoroutine("ProcessWidgetAnimation", widgetGroupAnimation);
	}

	/// <summary>
	/// Removes only the running tweens on the root that loop without end (repeatCount 0 with a loop
	/// type); tweens with a finite count finish on their own, and tweens on the widget object are
	/// not touched.
	/// </summary>
	public void StopLoopTriggerAnimation()
	{
		iTween[] itweenArray = gameObject.GetComponents<iTween>();
		if(itweenArray != null && itweenArray.Length > 0)
		{
			for(int i = 0; i < itweenArray.Length; ++i)
			{
				iTween itweenObject = itweenArray[i];
				if(itweenObject.isRunning && itweenObject.repeatCount == 0 && itweenObject.loopType != iTween.LoopType.none)
				{
					Destroy(itweenObject);
				}
			}
		}
	}
	
	/// <summary>
	/// Waits a frame, then runs the groups in order. Each wait is the group's own startTime,
	/// counted from the previous group's launch, so start times of 1 and 2 launch at 1 s and 3 s. A
	/// non-model renderer is switched off before each wait and the next animation's AppareWidget
	/// turns it back on, which hides the widget during each gap.
	/// </summary>
	public IEnumerator ProcessWidgetAnimation(List<WidgetGroupAnimation> widgetGroupAnimation)
	{
		yield return null;
		
		for(int i = 0; i < widgetGroupAnimation.Count; ++i)
		{
			if(widget.widgetType != Widget_Type.MODEL && widget.widgetObject.GetComponent<Renderer>() != null && widget.widgetObject.GetComponent<Renderer>().enabled)
			{
				widget.widgetObject.GetComponent<Renderer>().enabled = false;
			}
			
			WidgetGroupAnimation oneGroupAnimation = widgetGroupAnimation[i];
			yield return new WaitForSeconds(oneGroupAnimation.startTime);
			// The wait has already spent startTime, so the delay is cleared; a value left by
			// PlayDisappearAnimations would otherwise delay the group a second time.
			oneGroupAnimation.delayTime = 0;
			makeAnimation(oneGroupAnimation);
			PlaySoundEffect(oneGroupAnimation);
		}
	}
	
	/// <summary>
	/// Only GIF widgets and alpha videos have a rewind; other types are left as they are.
	/// </summary>
	public void RewindWidget()
	{
		if(widget.widgetType == Widget_Type.GIFIMAGE)
		{
			GIFPlayBehaviour gifPlayer = widget.widgetObject.GetComponent<GIFPlayBehaviour>();
			if(gifPlayer)
			{
				gifPlayer.Rewind();
			}
		}
		else if(widget.widgetType == Widget_Type.VIDEO && widget.isAlphaVideo)
		{
			ISARAlphaVideoPlayer alphaVideoPlayer = widget.widgetObject.GetComponent<ISARAlphaVideoPlayer>(); 
			if(alphaVideoPlayer)
			{
				alphaVideoPlayer.RewindVideo();
			}
		}
	}
	
	/// <summary>
	/// Parses the widget's JSON through ISARWidget with the page's asset bundle, then applies the
	/// root rotation; the visible object is cloned later by initializationWidget.
	/// </summary>
	public IEnumerator LoadWidget(JsonData widgetData, AssetBundle pageAssetBundle)
	{
		if (widget != null) {
			yield return StartCoroutine(widget.LoadWidgetData(widgetData, pageAssetBundle));
			gameObject.transform.localEulerAngles = widget.widgetRootRotate;
		}
	}
	
	/// <summary>
	/// Fits the BoxCollider to the combined renderer bounds in the object's local space. Rotation
	/// and position are zeroed so world-space bounds line up with local axes, the result is divided
	/// by localScale, and the transform is then restored. For bounds (-1,0,-1) to (1,2,1) at scale
	/// 2, the center is (0,0.5,0) and the size is (1,1,1). Without a BoxCollider nothing changes.
	/// </summary>
	private void modelSizeHandler(ref GameObject obj)
	{
		BoxCollider bc = obj.GetComponent<BoxCollider>();
		if(bc==null)
			return;

		// GetComponentsInChildren also returns the object's own renderer, so appending it below
		// can count it twice, which does not change the min and max.
		Renderer[] rds = obj.GetComponentsInChildren<Renderer>();
		if(obj.GetComponent<Renderer>()!=null)
		{
			System.Array.Resize(ref rds, rds.Length + 1);
			rds[rds.Length - 1] = obj.GetComponent<Renderer>();
		}
		Quaternion newQ = obj.transform.rotation;
		obj.transform.rotation = Quaternion.Euler(0, 0, 0);
		Vector3 pos = obj.transform.position;
		obj.transform.position = Vector3.zero;
		
		// With no renderers the loop is skipped and the collider collapses to zero size at the
		// origin.
		Bounds first = rds.Length > 0 ? rds[0].bounds : new Bounds();
		// x0, y0 and z0 collect maxima and x1, y1 and z1 collect minima across all renderers.
		float x0 = first.max.x, x1 = first.min.x, y0 = first.max.y, y1 = first.min.y, z0 = first.max.z, z1 = first.min.z;
		foreach (Renderer rd in rds)
		{
			Vector3 max = rd.bounds.max;
			Vector3 min = rd.bounds.min;
			x0 = Mathf.Max(x0, max.x);
			y0 = Mathf.Max(y0, max.y);
			z0 = Mathf.Max(z0, max.z);
			x1 = Mathf.Min(x1, min.x);
			y1 = Mathf.Min(y1, min.y);
			z1 = Mathf.Min(z1, min.z);
		}
		Vector3 scale = obj.transform.localScale;
		
		// The position was set to zero above, so subtracting it has no effect here; the center is
		// already in world units around the object.
		Vector3 center = new Vector3((x0 + x1) * 0.5f, (y0 + y1) * 0.5f, (z0 + z1) * 0.5f)-obj.transform.position;
		bc.center = new Vector3(center.x/scale.x, center.y/scale.y, center.z/scale.z);
		
		bc.size = new Vector3((x0 - x1)/scale.x, (y0 - y1)/scale.y, (z0 - z1)/scale.z) ;
		obj.transform.rotation=newQ;
		obj.transform.position = pos;
	}
	
	
	/// <summary>
	/// Builds the visible widget. It reloads the source object if needed, clones it, parents the
	/// clone under this root at the origin, hides it, sets up material, texture, scale and rotation
	/// by type, marks the widget initialized, starts GIF, video or music playback, and then runs
	/// the WidgetInstantiated and autoplay hooks. If no object can be obtained, isInitializing
	/// stays true until DestoryWidgetObject clears it.
	/// </summary>
	private IEnumerator initializationWidget()
	{
		
		if(!widget.isInitializing)
		{
			// Set synchronously so that callers in the same frame see an initialization in
			// progress.
			widget.isInitializing = true;
			
			if(widget.widgetObject == null) {
				yield return StartCoroutine(widget.ReloadWidgetObject());
			}
			
			if(widget.widgetObject != null)
			{
				gameObject.name = widget.widgetID;
				if(widget.widgetType != Widget_Type.MODEL)
				{
					// A music widget kept from an earlier showing (isInitMusic) reuses its
					// existing object instead of being cloned; if it is still playing, only its
					// tween is reset.
					if(widget.widgetType != Widget_Type.MUSIC || !widget.isInitMusic)
					{
						// From here on the field refers to the clone, and all later methods act on
						// that copy.
						widget.widgetObject = Instantiate(widget.widgetObject);
					}
					else
					{
						if(widget.widgetObject.GetComponent<ISARMusicPlayer>().playStatus == MusicPlayStatus.PLAYING)
						{
							widget.widgetObject.GetComponent<ISARMusicPlayer>().ResetTween();
						}
					}
				}
				else
				{
					// Models are cloned, have their collider fitted unless the scale is the zero
					// vector, are tagged "3D" and stay inactive until they are parented.
					MyISARUnity.isShowShadow = true;
					UtilDebug.Log("widget.widgetObject 00: "+(widget.widgetObject==null));
					widget.widgetObject = Instantiate(widget.widgetObject);
					UtilDebug.Log("widget.widgetObject 2: ");
					if(widget.widgetObject.transform.localScale!=Vector3.zero)
					{
                        ModelMouseClick ms = widget.widgetObject.GetComponent<ModelMouseClick>();
                        if (ms != null)
                        {
                            ms.IsModel = true;
                        }
                        modelSizeHandler(ref widget.widgetObject);
                    }
					gameObject.tag = "3D";
				    widget.widgetObject.SetActive(false);
				}
				// Yielding a plain object makes a Unity coroutine wait one frame.
				yield return widget.widgetObject;
				
				gameObject.transform.localPosition = widget.widgetRootPosition;
				
				
				// Parenting and then zeroing localPosition makes the clone sit exactly at the
				// root, so animating the root's position moves the widget.
				widget.widgetObject.transform.parent= this.transform;
				
				widget.widgetObject.transform.localPosition = Vector3.zero;
				if(widget.widgetType == Widget_Type.MUSIC)
				{
					widget.widgetObject.GetComponent<Renderer>().enabled = false;
				}
                
				widget.widgetObject.SetActive(true);
				yield return widget.widgetObject.transform.parent;
				// Non-model widgets stay hidden until their first animation calls AppareWidget.
				if(widget.widgetType != Widget_Type.MODEL)
				{
					widget.widgetObject.GetComponent<Renderer>().enabled = false;
				}
				
				if(widget.widgetType == Widget_Type.IMAGE || widget.widgetType == Widget_Type.REDPACKET || widget.widgetType == Widget_Type.CUSTOM || widget.widgetType == Widget_Type.TEXTCONTROL || widget.widgetType == Widget_Type.CUSTOM_SHAPE || widget.widgetType == Widget_Type.MUSIC || widget.widgetType == Widget_Type.SEQUENCE)
				{
					if(widget.widgetTexture != null)
					{
						widget.widgetObject.GetComponent<Renderer>().material.mainTexture = widget.widgetTexture;
						
						Color tempColor = Color.white;
						// RGB is set to white so the texture shows unchanged, and only the alpha
						// comes from the data's start color.
						tempColor.a = widget.widgetStartColor.a;
						widget.widgetObject.GetComponent<Renderer>().material.color = tempColor;

						if(widget.widgetType == Widget_Type.MUSIC)
						{
							widget.widgetObject.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1.0f,1.0f);
						}
					}
					// isLoaded is not cleared by ResetWidgetDataStatus, so this sign flip runs
					// once per widget even across several showings; (2,1,3) becomes (-2,1,-3)
					// here.
					if(!widget.isLoaded)
					{
						widget.isLoaded = true;
						widget.widgetScale = new Vector3(-widget.widgetScale.x, widget.widgetScale.y, -widget.widgetScale.z);
					}
				}
				else if(widget.widgetType == Widget_Type.VIDEO)
				{
					if(widget.isAlphaVideo)
					{
						// Alpha videos also receive the start alpha through the shader's
						// _Transparency property.
						widget.widgetObject.GetComponent<Renderer>().material.SetFloat("_Transparency", widget.widgetStartColor.a);
					}
					
					Color tempColor = Color.white;
					tempColor.a = widget.widgetStartColor.a;
					widget.widgetObject.GetComponent<Renderer>().material.color = tempColor;
					
					if(!widget.isLoaded)
					{
						widget.isLoaded = true;
						// Video and GIF widgets flip only x, so (2,1,3) becomes (-2,1,3).
						widget.widgetScale = new Vector3(-widget.widgetScale.x, widget.widgetScale.y, widget.widgetScale.z);
					}
				}
				else if(widget.widgetType == Widget_Type.GIFIMAGE)
				{
					Color tempColor = Color.white;
					tempColor.a = widget.widgetStartColor.a;
					widget.widgetObject.GetComponent<Renderer>().material.color = tempColor;
					if(!widget.isLoaded)
					{
						widget.isLoaded = true;
						widget.widgetScale = new Vector3(-widget.widgetScale.x, widget.widgetScale.y, widget.widgetScale.z);
					}
				}
				else
				{
					if(!widget.isLoaded)
					{
						widget.isLoaded = true;
					}
				}
				
				// All orientation comes from the root; the child's own rotation is cleared.
				transform.localRotation = Quaternion.Euler(widget.widgetRootRotate);
				widget.widgetObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
				if(widget.widgetType != Widget_Type.MODEL)
				{
					// The child takes widgetScale and the root takes widgetScaleStart, each passed
					// through ISARVector3.nonzero first.
					widget.widgetObject.transform.localScale = ISARVector3.nonzero(widget.widgetScale);
					gameObject.transform.localScale = ISARVector3.nonzero(widget.widgetScaleStart);
				}
				else
				{
					if(ISARDerivedManager.Instance)
					{
						ISARDerivedManager.Instance.EnableModelLight(widget.lightIntensity);
					}
					transform.localScale = ISARVector3.nonzero(widget.widgetScaleStart);
					widget.widgetObject.transform.localScale = ISARVector3.nonzero(widget.widgetScale);
					// The model's final scale is stored as baseScale in the FingerUtils listener
					// entry for the clone.
					FingerUtils.dicListener_ByGo[widget.widgetObject].baseScale = widget.widgetObject.transform.localScale;
				}
				
				// Set before playback starts and before the hooks run, so FixedUpdate starts
				// animations on its next tick.
				widget.isInitialized = true;
				
				if(widget.widgetType == Widget_Type.GIFIMAGE)
				{
					GIFPlayBehaviour gifplayer=widget.widgetObject.GetComponent<GIFPlayBehaviour>();
					if(gifplayer)
					{
						gifplayer.Load(widget.resourceURL, true);
					}
				}
				else if(widget.widgetType == Widget_Type.VIDEO)
				{
					if(widget.isAlphaVideo)
					{
						ISARAlphaVideoPlayer videoPlayer = widget.widgetObject.GetComponent<ISARAlphaVideoPlayer>(); 
						if(videoPlayer)
						{
							videoPlayer.mVideoLoopType = widget.loopType;
							videoPlayer.AlphaVideoPlayerStart(widget.resourceURL, widget.alphaVideoURL);
						}
					}
					else
					{
						ISARVideoPlayer videoPlayer = widget.widgetObject.GetComponent<ISARVideoPlayer>();						
						if(videoPlayer)
						{
							videoPlayer.auto_play = widget.autoPlay;
							videoPlayer.playback = widget.playback;
							videoPlayer.LoadPlayIcon();
							// The first-frame image is loaded only when a non-empty URL was
							// provided.
							if(widget.resourceURLVideoFirstFrame != null && !widget.resourceURLVideoFirstFrame.Equals(string.Empty))
							{
								videoPlayer.LoadDefaultImg(widget.resourceURLVideoFirstFrame, widget.widgetScale);
							}
							videoPlayer.VideoPlayerStart(widget.resourceURL);
						}
					}
				}
				else if(widget.widgetType == Widget_Type.MUSIC)
				{
					
					ISARMusicPlayer musicPlayer = widget.widgetObject.GetComponent<ISARMusicPlayer>();
					if(musicPlayer)
					{
						UtilDebug.Log("musicPlayer.playStatus > MusicPlayStatus.READY = "+(musicPlayer.playStatus > MusicPlayStatus.READY));
						// Statuses that come after READY in the enum count as already loaded: a
						// paused autoplay player resumes, others are left as they are. Only a
						// player at READY or earlier loads the music.
						if(musicPlayer.playStatus > MusicPlayStatus.READY)
						{	//这里会继续播放音乐
							if(musicPlayer.playStatus == MusicPlayStatus.PAUSED && musicPlayer.mAutoPlay)
							{
								musicPlayer.Play();
							}
						}
						else
						{
							musicPlayer.LoadMusic(widget.widgetID,widget.resourceURL,widget.playback,widget.autoPlay,widget.continuePlay);
						}
					}
				}
				
				WidgetInstantiated();
				
				if(widget.autoPlay)
				{
					ProcessAutoPlayWidget();
				}

				UtilDebug.Log("widget.widgetActionType>>"+widget.widgetActionType);
            }
		}
		// A final frame yield after setup, or after the early exit when initialization was already
		// running.
		yield return null;
	}
	
	/// <summary>
	/// Called once per initialization, after the object is placed and its media playback has
	/// started.
	/// </summary>
	public virtual void WidgetInstantiated()
	{
	}
	
	/// <summary>
	/// For an ALBUM action with a "carousel" array, adds a PhotoLoopBehaviour and copies each
	/// entry's "md5", its size (or (-1,-1) when width or height is missing), an optional "looptime"
	/// and the widget's loop type. For entries {md5:a,width:640,height:480} and {md5:b} the sizes
	/// are (640,480) and (-1,-1).
	/// </summary>
	public virtual void ProcessAutoPlayWidget()
	{
		if(widget.widgetActionType == ActionType.ALBUM)
		{
			if(widget.widgetActionData != null)
			{
				IDictionary actionDictionary = widget.widgetActionData.EnsureDictionary();
				if(actionDictionary.Contains("carousel"))
				{
					PhotoLoopBehaviour photoLoop = widget.widgetObject.AddComponent<PhotoLoopBehaviour>();
					photoLoop.baseSize = widget.widgetScale;
					if(photoLoop)
					{
						photoLoop.widgetTexture = widget.widgetTexture;
						JsonData carousel = widget.widgetActionData["carousel"];
						// The arrays are sized from carousel.Count before the IsArray check, so a
						// non-array carousel leaves them filled with default entries.
						string[] tempPhotoArray = new string[carousel.Count];
						Vector2[] tempPhotoSize = new Vector2[carousel.Count];
						if(carousel.IsArray && carousel.Count > 0)
						{
							for(int i = 0; i < carousel.Count; ++i)
							{
								string eachPhotoURL = (string)carousel[i]["md5"];
								tempPhotoArray[i] = eachPhotoURL;
								
								IDictionary tempDic = carousel[i].EnsureDictionary();
								if(tempDic.Contains("width") && tempDic.Contains("height"))
								{
									// LitJson's int casts need the width and height stored as JSON
									// integers.
									tempPhotoSize[i] = new Vector2((int)carousel[i]["width"], (int)carousel[i]["height"]);
								}
								else
								{
									tempPhotoSize[i] = new Vector2(-1, -1);
								}
							}
						}
						
						photoLoop.mPhotoArray = tempPhotoArray;
						photoLoop.sizeArray = tempPhotoSize;

						if (actionDictionary.Contains("looptime")) {
							// LitJson's double cast needs looptime written as a real number such
							// as 3.0; an integer value like 3 does not convert.
							double loopTime = (double)widget.widgetActionData["looptime"];
							photoLoop.loopTime = (float)(loopTime);
						}
						photoLoop.mImageLoopType = (ImageLoopType) (widget.loopType);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Marks the group as made before starting anything, so an empty group, or one with only NONE
	/// entries, still counts as done for AnimationOnComplete. Every base animation in the group
	/// starts independently with the group's duration and delay; the coroutine-based ones begin
	/// after a short wait when they first stop a tween of the same kind.
	/// </summary>
	private void makeAnimation(WidgetGroupAnimation groupAnimation)
	{
		groupAnimation.isMadeAnimation = true;
		for(int i = 0; i < groupAnimation.widgetAnimationGroup.Count; ++i)
		{
			WidgetBaseAnimation baseAnimation = groupAnimation.widgetAnimationGroup[i];
			switch(baseAnimation.animationType)
			{
			case AnimationType.NONE:
				break;
			case AnimationType.COLOR:
				StartCoroutine(ColorTo(groupAnimation, baseAnimation));
				break;
			case AnimationType.POSITION:
				StartCoroutine(PositionTo(groupAnimation, baseAnimation));
				break;
			case AnimationType.ROTATE:
				StartCoroutine(RotateTo(groupAnimation, baseAnimation));
				break;
			case AnimationType.SCALE:
				StartCoroutine(ScaleTo(groupAnimation, baseAnimation));
				break;
			case AnimationType.UV_ANIMATION_ERASE:
				StartCoroutine(UVAnimationTo(groupAnimation, baseAnimation));
				break;
			case AnimationType.UV_ANIMATION_CUT:
				StartCoroutine(UVAnimationCutTo(groupAnimation, baseAnimation));
				break;
			case AnimationType.UV_OFFSET:
				UVAnimationOffset(groupAnimation, baseAnimation);
				break;
			case AnimationType.UV_SCALE:
				UVAnimationScale(groupAnimation, baseAnimation);
				break;
			case AnimationType.PATH:
				PathTo(groupAnimation, baseAnimation);
				break;
			case AnimationType.SCALE_DISAPPEAR:
				playDisapplearScaleAni(groupAnimation, baseAnimation);
				break;
			default:
				break;
			}
		}
	}
	
	/// <summary>
	/// Data vectors are stored as (x, y, z) and mapped to Unity as (x, z, y); every animation below
	/// uses the same swap. The start angles are added to the current rotation, and the remaining
	/// angle is divided by 360 because iTween's RotateBy amount is in full turns. A data end of
	/// (0,90,0) from a zero start gives (0,0,0.25), a quarter turn about Unity z.
	/// </summary>
	private IEnumerator RotateTo(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
	{
		// Only rotate tweens are stopped; the short wait lets the stopped tween component be
		// removed before the new one is added.
		if(iTween.HasTweens(gameObject))
		{
			iTween.Stop(gameObject, "rotate");
			yield return new WaitForSeconds(0.01f);
		}
		
		Vector3 vTemp = new Vector3(baseAnimation.startValue.x,baseAnimation.startValue.z,baseAnimation.startValue.y);
		transform.localEulerAngles += vTemp;

		Vector3 endValue = new Vector3(baseAnimation.endValue.x/360.0f ,baseAnimation.endValue.z/360.0f,baseAnimation.endValue.y/360.0f)-vTemp/360.0f;
		AppareWidget();

		Hashtable animationParams = new Hashtable();
		animationParams.Add("amount",endValue);
		animationParams.Add("time",groupAnimation.duration);
		animationParams.Add("delay",groupAnimation.delayTime);
		animationParams.Add("islocal",true);
		animationParams.Add("easetype",baseAnimation.easeType);
		animationParams.Add("looptype",baseAnimation.loopType);
		animationParams.Add("repeatcount",baseAnimation.repeatCount);
		animationParams.Add("oncomplete","AnimationOnComplete");
		animationParams.Add("oncompletetarget",gameObject);
		iTween.RotateBy(gameObject, animationParams);
	}
	
	/// <summary>
	/// Converts theme-image coordinates to AR space: x and y scale by arSize.x*10/imageSize.x and z
	/// by arSize.y*10/imageSize.y. With a 1000x500 image and arSize (1,0.5), a data point
	/// (200,100,0) becomes (2,0,1). The root snaps to the start point and then moves to the end in
	/// local space.
	/// </summary>
	private IEnumerator PositionTo(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
	{
		if(iTween.HasTweens(gameObject))
		{
			iTween.Stop(gameObject, "move");
			yield return new WaitForSeconds(0.01f);
		}
		Vector2 imageSize =  MyISARUnity.themeImageSize;
		Vector2 arSize = MyISARUnity.arThemeSize;
		Vector3 scalePosition=new Vector3(arSize.x*10/imageSize.x,arSize.x*10/imageSize.x,arSize.y*10/imageSize.y);
		
		Vector3 startPosition = Vector3.Scale(new Vector3(baseAnimation.startValue.x, baseAnimation.startValue.z, baseAnimation.startValue.y),scalePosition);
		Vector3 endPosition = Vector3.Scale(new Vector3(baseAnimation.endValue.x, baseAnimation.endValue.z, baseAnimation.endValue.y),scalePosition);
		
		gameObject.transform.localPosition = startPosition;
		AppareWidget();
		
		Hashtable animationParams = new Hashtable();
		animationParams.Add("position",endPosition);
		animationParams.Add("time",groupAnimation.duration);
		animationParams.Add("delay",groupAnimation.delayTime);
		animationParams.Add("islocal",true);
		UtilDebug.Log("baseAnimation.easeType : " + baseAnimation.easeType);
		animationParams.Add("easetype",baseAnimation.easeType);
		animationParams.Add("looptype",baseAnimation.loopType);
		animationParams.Add("repeatcount",baseAnimation.repeatCount);
		animationParams.Add("oncomplete","AnimationOnComplete");
		animationParams.Add("oncompletetarget",gameObject);
		iTween.MoveTo(gameObject, animationParams);
	}
	
	/// <summary>
	/// Colors arrive as 0 to 255 per channel, including alpha, and are divided by 255; the alphas
	/// are then multiplied by the data's start and end alphas. A start of (255,255,255,255) with a
	/// start alpha of 0.5 gives (1,1,1,0.5). Models have no color tween and report completion at
	/// once.
	/// </summary>
	private IEnumerator ColorTo(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
	{
		if(widget.widgetType != Widget_Type.MODEL)
		{
			if(iTween.HasTweens(widget.widgetObject))
			{
				iTween.Stop(widget.widgetObject, "color");
				yield return new WaitForSeconds(0.01f);
			}
			
			Color startColor = (Color)(baseAnimation.startValue/255.0f);
			startColor.a *= widget.widgetStartColor.a;
			if(!isDisappearAnimationsPlaying)
			{
				widget.widgetObject.GetComponent<Renderer>().material.color = startColor;
			}
			
			if(isDisappearAnimationsPlaying)
			{
				UtilDebug.Log("--- widgetmanager groupAnimation.duration = "+groupAnimation.duration);
			}
			Color endColor = (Color)(baseAnimation.endValue/255.0f);
			endColor.a *= widget.widgetEndColor.a;
			
			AppareWidget();

			Hashtable animationParams = new Hashtable();
			animationParams.Add("color",endColor);
			animationParams.Add("time",groupAnimation.duration);
			animationParams.Add("delay",groupAnimation.delayTime);
			animationParams.Add("easetype",baseAnimation.easeType);
			animationParams.Add("looptype",baseAnimation.loopType);
			animationParams.Add("repeatcount",baseAnimation.repeatCount);
			animationParams.Add("oncomplete","AnimationOnComplete");
			animationParams.Add("oncompletetarget",gameObject);
			animationParams.Add("onstarttarget",gameObject);
            animationParams.Add("onstart", "onTweenObjectStart");
            animationParams.Add("anObj", widget.widgetObject);
            animationParams.Add("objStartColor", startColor);
            // The table passes itself as onstartparams, so onTweenObjectStart receives anObj and
            // objStartColor and applies the start color again when the delay ends.
            animationParams.Add("onstartparams", animationParams);
            iTween.ColorTo(widget.widgetObject, animationParams);
		}
		else
		{
			AnimationOnComplete();
		}
	}
	/// <summary>
	/// A zero start value is treated as full size. The object snaps to that scale and iTween
	/// ScaleBy shrinks each axis to 1% of it, with iTween's default ease and no loop; completion
	/// goes through ScaleDisappearAnimationOnComplete.
	/// </summary>
	private void playDisapplearScaleAni(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
	{
		AppareWidget();
		
		Vector4 fromValue = baseAnimation.startValue == Vector4.zero?Vector4.one:baseAnimation.startValue;
		Vector3 fromWidgetScale = Vector3.Scale(new Vector3(fromValue.x, fromValue.z, fromValue.y), widget.widgetScale);
		Vector3 toWidgetScale = Vector3.Scale(new Vector3(baseAnimation.endValue.x, baseAnimation.endValue.z, baseAnimation.endValue.y), widget.widgetScale);
		
		widget.widgetObject.transform.localScale = fromWidgetScale;
		
		
		Hashtable animationParams = new Hashtable();
		animationParams.Add("time",groupAnimation.duration);
		animationParams.Add("delay",groupAnimation.delayTime);
		animationParams.Add("x",0.01f);
		animationParams.Add("y",0.01f);
		animationParams.Add("z",0.01f);
		animationParams.Add("oncompletetarget",gameObject);
		animationParams.Add("oncomplete","ScaleDisappearAnimationOnComplete");
		iTween.ScaleBy(widget.widgetObject, animationParams);
	}
	
	/// <summary>
	/// Restores widgetScale while the renderer is hidden, so a later appearance does not start from
	/// the shrunken size.
	/// </summary>
	private void ScaleDisappearAnimationOnComplete()
	{
		widget.widgetObject.transform.localScale = widget.widgetScale;
		widget.widgetObject.GetComponent<Renderer>().enabled = false;
		
		AnimationOnComplete();
	}
	
	/// <summary>
	/// Models scale the root relative to widgetScaleStart; other types scale the child relative to
	/// widgetScale. Completion comes from a timer rather than an iTween callback: with delay 0.5
	/// and duration 1, AnimationOnComplete runs after 1.5 s whatever the loop settings are.
	/// </summary>
	private IEnumerator ScaleTo(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
	{
		if(widget.widgetType == Widget_Type.MODEL)
		{
			if(iTween.HasTweens(gameObject))
			{
				iTween.Stop(gameObject, "scale");
			}
			
			yield return new WaitForSeconds(0.01f);
		}
		else
		{
			if(iTween.HasTweens(widget.widgetObject))
			{
				iTween.Stop(widget.widgetObject, "scale");
			}
			
			yield return new WaitForSeconds(0.01f);
		}

		Vector3 startScale = new Vector3(0,0,0);
		Vector3 endScale = new Vector3(1,1,1);
		if(widget.widgetType == Widget_Type.MODEL)
		{
			startScale =ISARVector3.nonzero( Vector3.Scale(new Vector3(baseAnimation.startValue.x, baseAnimation.startValue.z, baseAnimation.startValue.y), widget.widgetScaleStart));
			endScale = ISARVector3.nonzero(Vector3.Scale(new Vector3(baseAnimation.endValue.x, baseAnimation.endValue.z, baseAnimation.endValue.y), widget.widgetScaleStart));
		}
		else
		{
			startScale = ISARVector3.nonzero(Vector3.Scale(new Vector3(baseAnimation.startValue.x, baseAnimation.startValue.z, baseAnimation.startValue.y), widget.widgetScale));
			endScale = ISARVector3.nonzero(Vector3.Scale(new Vector3(baseAnimation.endValue.x, baseAnimation.endValue.z, baseAnimation.endValue.y), widget.widgetScale));
		}
		if(widget.widgetType == Widget_Type.MODEL)
		{
			transform.localScale = startScale;
			FingerUtils.SetParticleSystemScale(widget.widgetObject, null, false);
		}
		else
		{
			widget.widgetObject.transform.localScale = startScale;
		}

		AppareWidget();

		Hashtable animationParams = new Hashtable();
		animationParams.Add("scale",endScale);
		animationParams.Add("time",groupAnimation.duration);
		animationParams.Add("delay",groupAnimation.delayTime);
		animationParams.Add("easetype",baseAnimation.easeType);
		animationParams.Add("looptype",baseAnimation.loopType);
		animationParams.Add("repeatcount",baseAnimation.repeatCount);
		StartCoroutine(AnimationScaleOnComplete(groupAnimation.delayTime + groupAnimation.duration));
		
		if(widget.widgetType == Widget_Type.MODEL)
		{
			iTween.ScaleTo(gameObject, animationParams);
		}
		else
		{
			iTween.ScaleTo(widget.widgetObject, animationParams);
		}
	}
	
	/// <summary>
	/// Applies a scale value to the same target that ScaleTo animates: the root for models, the
	/// child for others.
	/// </summary>
	public void AnimationScaleOnUpdate(Vector3 newValue)
	{
		if(widget.widgetType == Widget_Type.MODEL)
		{
			gameObject.transform.localScale = newValue;
		}
		else
		{
			widget.widgetObject.transform.localScale = newValue;
		}
	}
	
	private IEnumerator AnimationScaleOnComplete(float duration)
	{
		yield return new WaitForSeconds(duration);
		AnimationOnComplete();
	}
	
	/// <summary>
	/// Reached for UV_ANIMATION_CUT. The offsets come from x,y and the UV scales from z,w. The root
	/// starts shifted by |widgetScale.x*dScale| * dScale*15 and slides back to widgetRootPosition.
	/// With scale.x 2 and UV scale 0.5 to 1, the shift is 1*7.5 = 7.5; it is positive when the
	/// start offset does not exceed the end offset.
	/// </summary>
	private IEnumerator UVAnimationCutTo(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
	{
		if(iTween.HasTweens(gameObject))
		{
			iTween.Stop(gameObject, "move");
			yield return new WaitForSeconds(0.01f);
		}
		
		Vector2 startValue_offset = new Vector2(baseAnimation.startValue.x,  baseAnimation.startValue.y);
		Vector2 endValue_offset = new Vector2(baseAnimation.endValue.x,  baseAnimation.endValue.y);
		
		Vector2 startValue_scale = new Vector2(baseAnimation.startValue.z,  baseAnimation.startValue.w);
		Vector2 endValue_scale = new Vector2(baseAnimation.endValue.z,  baseAnimation.endValue.w);
		
		float d_scale_x = endValue_scale.x - startValue_scale.x;
		float d_scale_y = endValue_scale.y - startValue_scale.y;
		
		// A decreasing offset gives +1 for erase and -1 for cut, and the reverse otherwise; this
		// sets which side the slide comes from.
		int symbol_x = (startValue_offset.x > endValue_offset.x)?(baseAnimation.animationType == AnimationType.UV_ANIMATION_ERASE?1:-1):(baseAnimation.animationType == AnimationType.UV_ANIMATION_ERASE?-1:1);
		int symbol_y = (startValue_offset.y > endValue_offset.y)?(baseAnimation.animationType == AnimationType.UV_ANIMATION_ERASE?1:-1):(baseAnimation.animationType == AnimationType.UV_ANIMATION_ERASE?-1:1);
		float operate_x = d_scale_x*10 * 1.5f;
		float operate_y = d_scale_y*10 * 1.5f;
		
		AppareWidget();
		Vector3 startValue_localPosition = new Vector3(widget.widgetRootPosition.x + Mathf.Abs(widget.widgetScale.x*d_scale_x) * operate_x * symbol_x, widget.widgetRootPosition.y, widget.widgetRootPosition.z + Mathf.Abs(widget.widgetScale.z* d_scale_y) * operate_y * symbol_y);
		gameObject.transform.localPosition = startValue_localPosition;
		
		Vector3 endValue_localPosition = widget.widgetRootPosition;
		
		Hashtable animationParams = new Hashtable();
		animationParams.Add("position",endValue_localPosition);
		animationParams.Add("time",groupAnimation.duration);
		animationParams.Add("delay",groupAnimation.delayTime);
		animationParams.Add("islocal",true);
		animationParams.Add("easetype",baseAnimation.easeType);
		animationParams.Add("looptype",baseAnimation.loopType);
		animationParams.Add("repeatcount",baseAnimation.repeatCount);
		animationParams.Add("oncomplete","AnimationOnComplete");
		animationParams.Add("oncompletetarget",gameObject);
		iTween.MoveTo(gameObject, animationParams);
	}
	
	/// <summary>
	/// Erase effect: up to four tweens run in parallel. These are the UV offset (only when it
	/// changes), the UV scale, the child's scale from a partial size to full widgetScale, and the
	/// root's move back to widgetRootPosition. Only the move reports AnimationOnComplete. The shift
	/// factor is dScale*10/2, so scale.x 2 with dScale 0.5 shifts by 2.5.
	/// </summary>
	private IEnumerator UVAnimationTo(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
	{
		if(iTween.HasTweens(gameObject))
		{
			// Unlike the other animations, existing tweens are not stopped here; the method only
			// waits briefly.
			yield return new WaitForSeconds(0.01f);
		}
		
		Vector2 startValue_offset = new Vector2(baseAnimation.startValue.x,  baseAnimation.startValue.y);
		Vector2 endValue_offset = new Vector2(baseAnimation.endValue.x,  baseAnimation.endValue.y);
		
		Vector2 startValue_scale = new Vector2(baseAnimation.startValue.z,  baseAnimation.startValue.w);
		Vector2 endValue_scale = new Vector2(baseAnimation.endValue.z,  baseAnimation.endValue.w);
		
		float d_scale_x = endValue_scale.x - startValue_scale.x;
		float d_scale_y = endValue_scale.y - startValue_scale.y;
		
		// The start size shrinks x and z by the start UV scale and keeps y, so the mesh grows
		// together with the revealed texture area.
		Vector3 startValue_localScale = ISARVector3.nonzero(new Vector3(startValue_scale.x * widget.widgetScale.x, widget.widgetScale.y, startValue_scale.y * widget.widgetScale.z));
		Vector3 endValue_localScale = ISARVector3.nonzero(widget.widgetScale);

		int symbol_x = (startValue_offset.x > endValue_offset.x)?(baseAnimation.animationType == AnimationType.UV_ANIMATION_ERASE?1:-1):(baseAnimation.animationType == AnimationType.UV_ANIMATION_ERASE?-1:1);
		int symbol_y = (startValue_offset.y > endValue_offset.y)?(baseAnimation.animationType == AnimationType.UV_ANIMATION_ERASE?1:-1):(baseAnimation.animationType == AnimationType.UV_ANIMATION_ERASE?-1:1);
		float operate_x = d_scale_x*10 / 2.0f;
		float operate_y = d_scale_y*10 / 2.0f;
		
		Vector3 startValue_localPosition = new Vector3(widget.widgetRootPosition.x + Mathf.Abs(widget.widgetScale.x*d_scale_x) * operate_x * symbol_x, widget.widgetRootPosition.y, widget.widgetRootPosition.z + Mathf.Abs(widget.widgetScale.z* d_scale_y) * operate_y * symbol_y);
		Vector3 endValue_localPosition = widget.widgetRootPosition;
		
		widget.widgetObject.transform.localScale = startValue_localScale;
		gameObject.transform.localPosition = startValue_localPosition;
		
		AppareWidget();
		
		if(!startValue_offset.Equals(endValue_offset))
		{
			Hashtable animationParams = new Hashtable();
			animationParams.Add("from",startValue_offset);
			animationParams.Add("to",endValue_offset);
			animationParams.Add("time",groupAnimation.duration);
			animationParams.Add("delay",groupAnimation.delayTime);
			animationParams.Add("easetype",baseAnimation.easeType);
			animationParams.Add("looptype",baseAnimation.loopType);
			animationParams.Add("repeatcount",baseAnimation.repeatCount);
			animationParams.Add("onupdate","AnimationOnUpdate_UV_offset");
			animationParams.Add("oncompletetarget",gameObject);
			iTween.ValueTo(gameObject, animationParams);
		}
		
		{
			Hashtable animationParams = new Hashtable();
			animationParams.Add("from",startValue_scale);
			animationParams.Add("to",endValue_scale);
			animationParams.Add("time",groupAnimation.duration);
			animationParams.Add("delay",groupAnimation.delayTime);
			animationParams.Add("easetype",baseAnimation.easeType);
			animationParams.Add("looptype",baseAnimation.loopType);
			animationParams.Add("repeatcount",baseAnimation.repeatCount);
			animationParams.Add("onupdate","AnimationOnUpdate_UV_scale");
			animationParams.Add("oncompletetarget",gameObject);
			iTween.ValueTo(gameObject, animationParams);
		}
		
		{
            Hashtable animationParams = new Hashtable();
			animationParams.Add("scale",endValue_localScale);
			animationParams.Add("time",groupAnimation.duration);
			animationParams.Add("delay",groupAnimation.delayTime);
			animationParams.Add("islocal",true);
			animationParams.Add("easetype",baseAnimation.easeType);
			animationParams.Add("looptype",baseAnimation.loopType);
			animationParams.Add("repeatcount",baseAnimation.repeatCount);
            animationParams.Add("oncompletetarget", gameObject);
            animationParams.Add("onstarttarget", gameObject);
            animationParams.Add("onstart", "onTweenObjectStart");
            animationParams.Add("anObj", widget.widgetObject);
            animationParams.Add("objStartScale", startValue_localScale);
            // Reapplies the start scale when the tween actually begins, after any delay, in case
            // something changed it in the meantime.
            animationParams.Add("onstartparams", animationParams);
			iTween.ScaleTo(widget.widgetObject, animationParams);
		}
		
		{
			Hashtable animationParams = new Hashtable();
			animationParams.Add("position",endValue_localPosition);
			animationParams.Add("time",groupAnimation.duration);
			animationParams.Add("delay",groupAnimation.delayTime);
			animationParams.Add("islocal",true);
			animationParams.Add("easetype",baseAnimation.easeType);
			animationParams.Add("looptype",baseAnimation.loopType);
			animationParams.Add("repeatcount",baseAnimation.repeatCount);
			animationParams.Add("oncomplete","AnimationOnComplete");
            animationParams.Add("oncompletetarget", gameObject);
            animationParams.Add("onstarttarget", gameObject);
            animationParams.Add("onstart", "onTweenObjectStart");
            animationParams.Add("anObj", gameObject);
            animationParams.Add("objStartPosition", startValue_localPosition);
            // The same start reset for the root position.
            animationParams.Add("onstartparams", animationParams);
            iTween.MoveTo(gameObject, animationParams);
		}
	}
	
	/// <summary>
	/// This offset variant reads x and z, not x and y. When the start and end are equal no tween
	/// runs, so this entry reports no completion.
	/// </summary>
	private void UVAnimationOffset(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
	{
		Vector2 startValue_offset = new Vector2(baseAnimation.startValue.x,  baseAnimation.startValue.z);
		Vector2 endValue_offset = new Vector2(baseAnimation.endValue.x,  baseAnimation.endValue.z);
		
		AppareWidget();
		
		if(!startValue_offset.Equals(endValue_offset))
		{
			Hashtable animationParams = new Hashtable();
			animationParams.Add("from",startValue_offset);
			animationParams.Add("to",endValue_offset);
			animationParams.Add("time",groupAnimation.duration);
			animationParams.Add("delay",groupAnimation.delayTime);
			animationParams.Add("easetype",baseAnimation.easeType);
			animationParams.Add("looptype",baseAnimation.loopType);
			animationParams.Add("repeatcount",baseAnimation.repeatCount);
			animationParams.Add("onupdate","AnimationOnUpdate_UV_offset");
			animationParams.Add("oncomplete","AnimationOnComplete");
			animationParams.Add("oncompletetarget",gameObject);
			iTween.ValueTo(gameObject, animationParams);
		}
	}
	
	/// <summary>
	/// Reads x and z like the offset variant, but always tweens, even when the start and end are
	/// equal.
	/// </summary>
	private void UVAnimationScale(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
	{
		Vector2 startValue_scale = new Vector2(baseAnimation.startValue.x,  baseAnimation.startValue.z);
		Vector2 endValue_scale = new Vector2(baseAnimation.endValue.x,  baseAnimation.endValue.z);
		
		AppareWidget();
		
		Hashtable animationParams = new Hashtable();
		animationParams.Add("from",startValue_scale);
		animationParams.Add("to",endValue_scale);
		animationParams.Add("time",groupAnimation.duration);
		animationParams.Add("delay",groupAnimation.delayTime);
		animationParams.Add("easetype",baseAnimation.easeType);
		animationParams.Add("looptype",baseAnimation.loopType);
		animationParams.Add("repeatcount",baseAnimation.repeatCount);
		animationParams.Add("onupdate","AnimationOnUpdate_UV_scale");
		animationParams.Add("oncomplete","AnimationOnComplete");
		animationParams.Add("oncompletetarget",gameObject);
		iTween.ValueTo(gameObject, animationParams);
	}
	
	/// <summary>
	/// Each path point goes through the same axis swap and image-to-AR scaling as PositionTo. The
	/// root snaps to the first point and then follows the path in local space. With no path data
	/// nothing runs and no completion is reported.
	/// </summary>
	private void PathTo(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
	{
		//path在这个方法进行：按照宽度：图片宽度=空间的绝对比值。高度同理！
		if(baseAnimation.paths == null) return;
		Vector3[] paths = new Vector3[baseAnimation.paths.Length];
		for(int i = 0; i < paths.Length; ++i)
		{
			Vector3 temp = new Vector3(baseAnimation.paths[i].x, baseAnimation.paths[i].z, baseAnimation.paths[i].y);
			
			// The factor is the same for every point; it is only recomputed inside the loop.
			Vector2 imageSize =  MyISARUnity.themeImageSize;
			Vector2 arSize = MyISARUnity.arThemeSize;
			Vector3 scalePosition=new Vector3(arSize.x*10/imageSize.x,arSize.x*10/imageSize.x,arSize.y*10/imageSize.y);
			temp.Scale(scalePosition);
			paths[i] = temp;
		}
		if(paths != null)
		{
			AppareWidget();
			gameObject.transform.localPosition = paths[0];
			
			Hashtable animationParams = new Hashtable();
			animationParams.Add("path",paths);
			animationParams.Add("time",groupAnimation.duration);
			animationParams.Add("delay",groupAnimation.delayTime);
			animationParams.Add("easetype",baseAnimation.easeType);
			animationParams.Add("looptype",baseAnimation.loopType);
			animationParams.Add("repeatcount",baseAnimation.repeatCount);
			animationParams.Add("islocal",true);
			animationParams.Add("oncomplete","AnimationOnComplete");
			animationParams.Add("oncompletetarget",gameObject);
			iTween.MoveTo(gameObject, animationParams);
		}
	}
	
	/// <summary>
	/// Called by each finishing tween of either phase and by direct calls. Because isMadeAnimation
	/// is set when a group starts, a phase counts as over once every group has started. With groups
	/// at t=0 and t=5, the first group's completion at t=1 is not over, and the first completion
	/// after t=5 notifies the page manager.
	/// </summary>
	public void AnimationOnComplete()
	{
		if(isAppearAnimationsPlaying)
		{
			// Album autoplay widgets let the photo loop begin on the first completion of the
			// appear phase.
			if(widget.widgetActionType == ActionType.ALBUM && widget.autoPlay)
			{
				PhotoLoopBehaviour photoLoop = widget.widgetObject.GetComponent<PhotoLoopBehaviour>();
				if(photoLoop)
				{
					photoLoop.prepearPlay = true;
				}
			}

			bool isOver = true;
			for(int i = 0; i < widget.widgetAnimations.Count; ++i)
			{
				WidgetGroupAnimation tempGroupAnimation = widget.widgetAnimations[i];
				if(!tempGroupAnimation.isMadeAnimation)
				{
					isOver = false;
					break;
				}
			}
			
			if(isOver)
			{
				isAppearAnimationsPlaying = false;
				ISARPageManager pageManager = (ISARPageManager)transform.parent.gameObject.GetComponent(typeof(ISARPageManager));
				if(pageManager)
				{
					pageManager.WidgetAppearAnimationComplete();
				}
			}
		}
		
		if(isDisappearAnimationsPlaying)
		{
			bool isOver = true;

			// An uninitialized widget has no disappear work, so isOver stays true and teardown
			// proceeds.
			if(widget.isInitialized)
			{
				for(int i = 0; i < widget.widgetDisappearAniamtions.Count; ++i)
				{
					WidgetGroupAnimation tempGroupAnimation = widget.widgetDisappearAniamtions[i];
					if(!tempGroupAnimation.isMadeAnimation)
					{
						isOver = false;
						break;
					}
				}
			}
			
			if(isOver)
			{
				isDisappearAnimationsPlaying = false;
				DestoryWidgetObject(false);
			}
		}
		FingerUtils.SetParticleSystemScale(widget.widgetObject, null, false);
	}
	
	/// <summary>
	/// onupdate targets for the UV ValueTo tweens; they write the main texture offset and scale on
	/// the widget's material each frame.
	/// </summary>
	public void AnimationOnUpdate_UV_offset(Vector2 newValue)
	{
		widget.widgetObject.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", newValue);
	}
	
	public void AnimationOnUpdate_UV_scale(Vector2 newValue)
	{
		widget.widgetObject.GetComponent<Renderer>().material.SetTextureScale("_MainTex", newValue);
	}
    /// <summary>
    /// Receives the tween's own parameter table and applies whichever start scale, position or
    /// color it contains to the object in anObj, so the values hold from the moment the delay ends.
    /// </summary>
    public void onTweenObjectStart(Hashtable animationParams)
    {
        if (animationParams.Contains("anObj"))
        {
            GameObject targetObj = (GameObject)animationParams["anObj"];
            if (targetObj != null)
            {
                if (animationParams.Contains("objStartScale"))
                {
                    Vector3 startScale = (Vector3)animationParams["objStartScale"];
                    targetObj.transform.localScale = startScale;
                }
                if (animationParams.Contains("objStartPosition"))
                {
                    Vector3 startPosition = (Vector3)animationParams["objStartPosition"];
                    targetObj.transform.localPosition = startPosition;
                }
                if (animationParams.Contains("objStartColor"))
                {
                    Color startColor = (Color)animationParams["objStartColor"];
                    targetObj.GetComponent<Renderer>().material.color = startColor;
                }
            }
        }
    }
	/// <summary>
	/// Models are never hidden, so there is nothing to show; other types must have a Renderer on
	/// the widget object.
	/// </summary>
	private void AppareWidget()
	{
		if(widget.widgetType == Widget_Type.MODEL)
		{
			return;
		}
		if(!widget.widgetObject.GetComponent<Renderer>().enabled)
		{
			widget.widgetObject.GetComponent<Renderer>().enabled = true;
		}
	}
	
	/// <summary>
	/// destoryAll false ends one showing, and true is the final teardown from OnDestroy. An
	/// uninitialized widget in a normal teardown only resets its flags, deactivates and notifies
	/// the page. Otherwise per-type cleanup runs, the object is destroyed, or kept for continuing
	/// music, and the reset coroutine restores the widget for its next showing.
	/// </summary>
	public void DestoryWidgetObject(bool destoryAll)
	{
		CancelWidgetTriggerAnimation();
		iTween.Stop(gameObject,true);
		
		if(!widget.isInitialized && !destoryAll)
		{
			widget.isInitializing = false;
			isAppearAnimationsPlaying = false;
			isDisappearAnimationsPlaying = false;
			gameObject.SetActive(false);
			
			ISARPageManager pageManager = (ISARPageManager)transform.parent.gameObject.GetComponent(typeof(ISARPageManager));
			if(pageManager)
			{
				pageManager.WidgetDisappearAnimationCompleted();
			}
			return;
		}
		
		switch(widget.widgetType)
		{
		// In a final teardown the music player stops continuing; with no widget object,
		// continue-play is switched off on every ISARMusicPlayer in the scene.
		case Widget_Type.MUSIC:
			//If Widget Type is Music Type 
			if(widget.widgetObject != null)
			{
				ISARMusicPlayer musicPlayer = widget.widgetObject.GetComponent<ISARMusicPlayer>(); 
				if(musicPlayer)
				{
					if(destoryAll)
					{
						musicPlayer.mContinuePlay = false;
					}
				}
			}
			else
			{
				ISARMusicPlayer[] musicPlayers = FindObjectsOfType<ISARMusicPlayer>();
				if(musicPlayers != null && musicPlayers.Length > 0)
				{
					for(int i = 0; i < musicPlayers.Length; ++i)
					{
						if(musicPlayers[i] != null)
						{
							musicPlayers[i].mContinuePlay = false;
						}
					}
				}
			}
			break;
		case Widget_Type.GIFIMAGE:
			GIFPlayBehaviour gifPlayer = widget.widgetObject.GetComponent<GIFPlayBehaviour>();
			if(gifPlayer)
			{
				gifPlayer.DeinitGifPlayer();
			}
			break;
		
		case Widget_Type.MODEL:
			if(widget.modelRequest != null)
			{
				widget.modelRequest.Dispose();
				widget.modelRequest = null;
			}
			break;
			
		default:
			break;
		}
		
		if(destoryAll)
		{
			widget.DestoryAllWidgetData();
			
			if(widget.widgetTexture != null)
			{
				// A REDPACKET texture is only dropped from the widget, not destroyed.
				if(widget.widgetType != Widget_Type.REDPACKET)
					Destroy(widget.widgetTexture);
				widget.widgetTexture = null;
			}
			if(widget.fastWidgetTexture != null)
			{
				Destroy(widget.fastWidgetTexture);
				widget.fastWidgetTexture = null;
			}
			
			if(widget.isInitialized)
			{
				Destroy(widget.widgetObject);
				widget.widgetObject = null;
			}
			
			if(widget.modelObject != null)
			{
				// The model object is destroyed immediately, before its asset bundle is unloaded
				// below.
				DestroyImmediate(widget.modelObject);
				widget.modelObject = null;
			}
			if(widget.modelAssetBundle != null)
			{
				// Unload(true) also unloads every asset loaded from the bundle.
				widget.modelAssetBundle.Unload(true);
				widget.modelAssetBundle = null;
			}			
		}
		else if(widget.isInitialized)
		{
			//当widget为音乐时, 做特殊处理
			if(widget.widgetType != Widget_Type.MUSIC)
			{
				// Non-music widgets are destroyed after each showing and cloned again in the next
				// initializationWidget.
				Destroy(widget.widgetObject);
				widget.widgetObject = null;
			}
			else
			{
				ISARMusicPlayer musicPlayer = widget.widgetObject.GetComponent<ISARMusicPlayer>();
				if(musicPlayer)
				{
					// Music without continue-play is destroyed; music with continue-play is kept
					// inactive with full alpha, flagged isInitMusic so the next initialization
					// reuses it, and registered once with the theme.
					if(!musicPlayer.mContinuePlay)
					{
						
						Destroy(widget.widgetObject);
						widget.widgetObject = null;
						widget.isInitMusic = false;
					}
					else
					{
						Color tempColor = widget.widgetObject.GetComponent<Renderer>().material.color;
						tempColor.a = 1.0f;
						widget.widgetObject.GetComponent<Renderer>().material.color = tempColor;
						widget.widgetObject.SetActive(false);
						widget.isInitMusic = true;
						// The IndexOf check keeps the same object from being added twice.
						if(ISARThemeDerivedManager.Instance.continueMusicObjects.IndexOf(widget.widgetObject) < 0)
						{
							ISARThemeDerivedManager.Instance.continueMusicObjects.Add(widget.widgetObject);
						}
					}
				}
			}
		}
		
		if(!destoryAll)
		{
			
			// Any exception from starting the reset is swallowed, so the teardown itself still
			// returns normally.
			try{
				StartCoroutine(ResetWidgetDataStatus());
			}catch(System.Exception)
			{
				
			}
			
		}
		else
		{
			// The reference is cleared even when the object was never initialized and so was not
			// destroyed above.
			widget.widgetObject = null;
		}
		
	}
	
	/// <summary>
	/// Clears both phase flags and resets the root scale. For an initialized widget it also clears
	/// the init flags and every group's isMadeAnimation so the next showing replays them all,
	/// reloads the source object, deactivates the root and tells the page that the disappear phase
	/// is done. isLoaded is kept, so the scale flip is not repeated.
	/// </summary>
	private IEnumerator ResetWidgetDataStatus()
	{
		isAppearAnimationsPlaying = false;
		isDisappearAnimationsPlaying = false;
		
		
		// The root stays at unit scale until the next initialization applies widgetScaleStart
		// again.
		transform.localScale=Vector3.one;
		
		if(widget != null && widget.isInitialized)
		{
			widget.isInitialized = false;
			widget.isInitializing = false;
			//生成动画是否曾经生成标志清0
			for(int i=0;i < widget.widgetAnimations.Count;++i)
			{
				WidgetGroupAnimation appearAnimation = widget.widgetAnimations[i];
				appearAnimation.isMadeAnimation = false;
			}
			
			for(int i = 0; i < widget.widgetDisappearAniamtions.Count; ++i)
			{
				WidgetGroupAnimation disappearAnimation = widget.widgetDisappearAniamtions[i];
				disappearAnimation.isMadeAnimation = false;
			}
			
			//重加载数据
			yield return StartCoroutine(widget.ReloadWidgetObject());
			
			//响应方法
			gameObject.SetActive(false);
			ISARPageManager pageManager = (ISARPageManager)transform.parent.gameObject.GetComponent(typeof(ISARPageManager));
			if(pageManager)
			{
				pageManager.WidgetDisappearAnimationCompleted();
			}
		}
	}
	
	//响应方法///////////////////////////////////////////
	public virtual void WidgetLoadedCompleted(ISARWidget mWidget)
	{
		
	}
	
	
	public virtual void WidgetReloadCompleted(ISARWidget mWidget)
	{
		
	}
	
	
	//响应方法///////////////////////////////////////////
	public virtual void DestroyWidgetData()
	{
		
	}
	
	/// <summary>
	/// Loads the watch dialog data, clones the widget object under this root at the given local
	/// position and records that position in initLoc. isInitialized is not set, only isLoaded; only
	/// the LoadWatchDialog call is guarded by the null check on widget.
	/// </summary>
	public void ShowWatchComponentDialog(Vector3 pos)
	{
		UtilDebug.Log("ShowWatchComponentDialog 2");
		
		if(widget!=null)
		{
			UtilDebug.Log("ShowWatchComponentDialog 2");
			widget.LoadWatchDialog();
		}
		
		gameObject.name = widget.widgetID;
		widget.widgetObject = Instantiate(widget.widgetObject);
		widget.widgetObject.transform.parent = this.transform;
		
		gameObject.transform.localEulerAngles = widget.widgetRootRotate;
		widget.isLoaded = true;
		gameObject.transform.localPosition = pos;
		initLoc=pos;
		UtilDebug.Log("ShowWatchComponentDialog 2 : "+pos);
	}
	
	/// <summary>
	/// The order matters: native music players are released, coroutines are stopped, the full
	/// teardown runs while widget is still set, and only then are the callbacks cleared and widget
	/// dropped.
	/// </summary>
	private void OnDestroy()
	{
		ISARDeinitMusicPlayerImpl();
		StopAllCoroutines();
		
		DestoryWidgetObject(true);
		
		// Clearing the delegates removes ISARWidget's references to this destroyed component.
		widget.widgetLoadedCompletedHandle = null;
		widget.iOSTextureLoadFailedHander = null;
		widget.destroyWidgetData = null;
		widget.widgetReloadCompleted = null;
		widget = null;
	}
	private AndroidJavaObject GetJavaObject(string musicID)
	{
		return MyISARUnity.GetObjectWithURL(musicID);
	}
	
	/// <summary>
	/// Calls DeinitMusic through JNI on the Java object for every key in every dictionary of
	/// MyISARUnity.javaObjectList, which covers all registered players and not only this widget's;
	/// each key is resolved through GetObjectWithURL, and null results are skipped.
	/// </summary>
	private void ISARDeinitMusicPlayerImpl()
	{
		if(MyISARUnity.javaObjectList != null && MyISARUnity.javaObjectList.Count > 0)
		{
			for(int i = 0; i < MyISARUnity.javaObjectList.Count; ++i)
			{
				Dictionary<string, AndroidJavaObject> tempJavaObjDic = MyISARUnity.javaObjectList[i];
				
				if(tempJavaObjDic != null)
				{
					List<string> keys = new List<string>(tempJavaObjDic.Keys);
					for(int j = 0; j < keys.Count; ++j)
					{
						string keyString = keys[j];
						AndroidJavaObject javaPlayer = GetJavaObject(keyString);
						if(javaPlayer != null) javaPlayer.Call("DeinitMusic");
					}
				}
			}
		}
	}
}
