/*
 * Runs the AR theme on top of ISARThemeManager by taking string commands for page turning, sound
 * pausing, paging permission, model animation and material JSON actions and watch data, then
 * driving the current page's widgets and the 3D models it finds by the "3D" tag and a name equal
 * to the widget ID. BeginTouchFinger turns on touch handling by getting or adding touch and scale
 * components; after that, long-click and touch-end events toggle dragging and paging through
 * SetMovePageFinger, and reset restores the transform. The theme transform is shared: ResetPoint,
 * ResetInitPoint and reset zero it, while ThemeShowAndHide shifts it by addV to hide the theme and
 * pauses sound. isChangeWithTrackingStatus records whether that shift is applied. Instance caches
 * the scene object until DestroyStatic clears it.
 */
using System;
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;

public class ISARThemeDerivedManager : ISARThemeManager
{

    /// <summary>
    /// Cached result of the Instance lookup; DestroyStatic sets it back to null so the next access
    /// searches the scene again.
    /// </summary>
    private static ISARThemeDerivedManager mISARThemeManager;

	/// <summary>
	/// Master paging permission set only by SetMovePageState; while it is false, SetMovePageFinger
	/// cannot turn paging back on.
	/// </summary>
	private bool isCanMovePage = true;
    /// <summary>
    /// True between BeginTouchFinger(true) and BeginTouchFinger(false); FixedUpdate does nothing
    /// but clear the long-click flag while it is false.
    /// </summary>
    private bool isTouchBegin = false;
	/// <summary>
	/// Created or fetched lazily in BeginTouchFinger; reset and OnLongClickFun_Theme write
	/// IsStartTouch on it.
	/// </summary>
	private ISARTouchEvent touchEvent;
	private ISARTouchScaleModel touchScaleModel;
	private ISARWidget watchWidget;


    #region 

    Vector2 mOldTouchtPos; //Touch前一帧的位置
    Vector3 mOldTouchTwoPos; //Touch前一帧的位置
	private Vector3 startTouchPosition; // 两个手指的中心点
	private Vector3 startObjectPosition;//3d模型的position
	private Vector3 startTouchWorldPosition; // 在3d世界的最初的位置
	/// <summary>
	/// Offset used by ThemeShowAndHide: hiding subtracts it from the local position and showing
	/// adds it back, so with the default the theme drops 50000 units on Y.
	/// </summary>
	public Vector3 addV = new Vector3 (0, 50000f, 0);
	/// <summary>
	/// Shadow plane toggled by EnableModelShadow; when it is null, shadow requests are ignored.
	/// </summary>
	public GameObject shadowPlaneObject;
	private GameObject mShadowLight;
	public int checkTimes = 2;
	/// <summary>
	/// True while the hide offset from ThemeShowAndHide is applied. It stops a second hide or show
	/// from shifting twice, and it decides whether LoadDelaySetSound pauses sound. The reset
	/// methods clear it when they zero the position.
	/// </summary>
	public bool isChangeWithTrackingStatus;

    #endregion

    /// <summary>
    /// Lazy lookup: the first access, or the first after DestroyStatic, calls FindObjectOfType, and
    /// later accesses return the cached object. It is null while no such component is active in the
    /// scene.
    /// </summary>
    public static ISARThemeDerivedManager Instance
    {
        get
        {
            if (mISARThemeManager == null)
            {
                mISARThemeManager = FindObjectOfType<ISARThemeDerivedManager>();
            }
            return mISARThemeManager;
        }
    }

    /// <summary>
    /// Backing value for the property below; it is returned only when the track mode and AR source
    /// checks allow it.
    /// </summary>
    private static bool isSupportShowAndHideWithTrackingStatusReal = true; //是否跟随sdk追踪状态显示动效  true:跟随  false：不跟随
	public static bool isSupportShowAndHideWithTrackingStatus
    {
        get
        {
			// In CLOUD_ID or SLAM track mode, or when the AR model comes from AR_MODE_FROM_OTHER,
			// the getter reports false whatever was set. The stored value still changes on set and
			// applies again once the mode allows it.
			if(YXSLAMVARManager.ISARGetTrackMode() == TrackMode.CLOUD_ID || YXSLAMVARManager.ISARGetTrackMode () == TrackMode.SLAM ||
				MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_OTHER)
				return false;
            
			return isSupportShowAndHideWithTrackingStatusReal;
        }
        set
        {
			isSupportShowAndHideWithTrackingStatusReal = value;
        }
    }

	/// <summary>
	/// Same stored-plus-override pattern as above, kept as a separate flag for the discovery entry
	/// path.
	/// </summary>
	public static bool isSupportShowAndHideWithTrackingStatus_FromDiscoveryReal = true;
	public static bool isSupportShowAndHideWithTrackingStatus_FromDiscovery
	{
		get
		{
			if(YXSLAMVARManager.ISARGetTrackMode() == TrackMode.CLOUD_ID || YXSLAMVARManager.ISARGetTrackMode () == TrackMode.SLAM ||
				MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_OTHER)
				return false;

			return isSupportShowAndHideWithTrackingStatus_FromDiscoveryReal;
		}
		set
		{
			isSupportShowAndHideWithTrackingStatus_FromDiscoveryReal = value;
		}
	}

	// 开启或关闭模型阴影
	public void EnableModelShadow(bool enabled)
	{
		// The requested state applies only outside IMAGE track mode, while shadows are allowed and
		// tracking is TRACKING; in every other case the plane is forced off. For example, enabled
		// = true during image tracking still hides the plane.
		if (shadowPlaneObject != null)
		{
			if (YXSLAMVARManager.ISARGetTrackMode() != TrackMode.IMAGE)
			{
				if (MyISARUnity.isShowShadow && MyISARUnity.trackingStatus == TrackingStatus.TRACKING)
				{
					shadowPlaneObject.SetActive(enabled);
				}
				else
				{
					shadowPlaneObject.SetActive(false);
				}
			}
			else
			{
				shadowPlaneObject.SetActive(false);
			}
		}
	}

    /// <summary>
    /// Unity calls this Awake on the derived component; it forwards to base.Awake so the base setup
    /// still runs.
    /// </summary>
    private new void Awake()
    {

        base.Awake();
    }

    /// <summary>
    /// Unity pause message. It visits the widgets of every page in pagesArray, not just the current
    /// one, and forwards the pause flag to each MUSIC widget that has an ISARMusicPlayer.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        for (int i = 0; i < pagesArray.Count; i++)
        {
            GameObject pageObj = pagesArray[i];
            List<GameObject> pageItemObjects = pageObj.GetComponent<ISARPageManager>().widgetsArray;
            for (int j = 0; j < pageItemObjects.Count; j++)
            {
                ISARWidgetManager manager = pageItemObjects[j].GetComponent<ISARWidgetManager>();
                if ((manager.widget.widgetObject != null) && manager.widget.widgetType == Widget_Type.MUSIC) {
                    ISARMusicPlayer musicPlayer = manager.widget.widgetObject.GetComponent<ISARMusicPlayer>();
                    if (musicPlayer != null) {
                        musicPlayer.OnApplicationPause (pause);
                    }
                }
            }
        }
    }

	/// <summary>
	/// 播放指定页面 + 上一页 + 下一页
	/// </summary>
	/// <param name="pageDir">Page dir.</param>
    public void PlayPage(string pageDir)
    {
        // The enum comparison relies on the declared order of ARThemeStatus: any status before
        // STATUS_LOAD_INFOMATION means the theme is not loaded enough to page.
        if (MyISARUnity.arStatus < ARThemeStatus.STATUS_LOAD_INFOMATION)
        {
            return;
        }
        // int.Parse throws on a non-numeric string. The value picks a direction: 0 is ignored, 2
        // or more takes the "previous" branch, and anything else (such as 1) takes the "next"
        // branch.
        int pageIndex = int.Parse(pageDir);
        if (pageIndex == 0)
        {
            return;  // 如果是0，就不处理动作和小圆点
        }
        if(this.pageCount<=1)
        {
            //仅有一页时，不走动作和小圆点
            //3.3.0，预览和编辑AR时，添加页面后，也会走这里，没关系
            return;
        }
        if(this.isMovePage==false)
        {
            return;//目前，当编辑的时候，始终都是false
        }
        // A moveTime of zero or more marks a page move in progress, so a new turn is refused until
        // it goes negative.
        if(this.moveTime >=0)
        {
            return;//正在移动中
        }
		if (currentPageGameObject != null)
		{
			// Refuses to turn until the current page's disappear animation is loaded, so widgets
			// do not move while the page slides out.
			bool isPageDisappearAnimationLoaded = currentPageGameObject.GetComponent<ISARPageManager>().PageDisappearAniCom;
			if (!isPageDisappearAnimationLoaded)
			{
				return;//防止底下的组件在页面上划下划出场动画的情况下乱动(比如视频组件)
			}
		}
		bool isGoPreviousPage = pageIndex >= 2 ? true : false; //true:上一页    false:下一页 
        
        // Worked case: pageCount 3, currentPage 2, pageDir "2". currentPage is not below 2, so
        // with pagingLoop the theme jumps to the page at index 0; without pagingLoop nothing
        // happens.
        if(isGoPreviousPage)
        {
            //向上，上一页
            if(this.currentPage < this.pageCount - 1)
            {
				TryToPlayPage(isGoPreviousPage,false);
            }
            else
            {
				//当前显示为最后一页
                if (this.pagingLoop)
                {
                    //首尾循环播放
                    string pageIDTemp = GetPageIDWithPageIndex(0);
                    JumpToPageWithPageID(pageIDTemp,false);
                }
            }
        }
        else
        {
            //向下，下一页
			if (this.currentPage > 0)
			{
				this.TryToPlayPage (isGoPreviousPage,false);
			}
			else
			{
				//当前显示为第一页
				if (this.pagingLoop)
				{
					//首尾循环播放
					string pageIDTemp = GetPageIDWithPageIndex(this.pageCount-1);
                    JumpToPageWithPageID(pageIDTemp,false);
                }
            }
        }
    }

	/// <summary>
	/// 播放当前页面
	/// </summary>
	public void PlayCurrentPageAgain()
	{
		// Replays the current page by jumping to its own page ID. Unlike PlayPage, a single page
		// is enough, and the guard checks whether the appear animation is playing instead of
		// whether the disappear animation is loaded.
		if (MyISARUnity.arStatus < ARThemeStatus.STATUS_LOAD_INFOMATION)
		{
			return;
		}
		if(this.pageCount < 1)
		{
			return;//一页都没有，什么都不会发生
		}
		if(this.isMovePage==false)
		{
			return;//目前，当编辑的时候，始终都是false
		}
		if(this.moveTime >=0)
		{
			return;//正在移动中
		}
		if (currentPageGameObject != null)
		{
			bool isPageAppearAnimationPlaying = currentPageGameObject.GetComponent<ISARPageManager> ().isAppearAnimationPlaying;
			if(isPageAppearAnimationPlaying)
			{
				return;//防止底下的组件在页面入场动画的情况下 乱动（可以理解绑2个广播的这种情况，eg，视频组件自动播放+页面入场动画 
			}
		}
		string pageIDTemp = GetPageIDWithPageIndex(this.currentPage);
		JumpToPageWithPageID(pageIDTemp,false);
	}

    // 暂停所有的渲染，AR
    public void StopAllRenderSound(string isStop)
    {
        // bool.Parse accepts "true" and "false" in any letter case, such as "True" from bool + ""
        // in ThemeShowAndHide, and throws on other strings. The global AudioListener pause is set
        // before the per-widget handling.
        bool isPause = bool.Parse(isStop);
        AudioListener.pause = isPause;
        UtilDebug.Log("StopAllRenderSound=" + isStop);
		if(currentPageGameObject != null && currentPageGameObject.GetComponent<ISARPageManager> () != null &&
			currentPageGameObject.GetComponent<ISARPageManager>().widgetsArray!= null)
		{
            GameObject pageObj = currentPageGameObject;          
            List<GameObject> pageItemObjects = pageObj.GetComponent<ISARPageManager>().widgetsArray;
            for (int j = 0; j < pageItemObjects.Count; j++)
            {
                if (pageItemObjects[j] != null)
                {
                    ISARWidgetDerivedManager manager = pageItemObjects[j].GetComponent<ISARWidgetDerivedManager>();
                    if ((manager != null) && manager.widget != null && 
                        manager.widget.widgetObject != null)
                    {
                        // Only MUSIC and VIDEO widgets on the current page get PauseSound; widgets
                        // on other pages are left alone here.
                        if (manager.widget.widgetType == Widget_Type.MUSIC || manager.widget.widgetType == Widget_Type.VIDEO)
                        {
                            manager.PauseSound(isPause);
                        }
                    }
                }
            }    
        }
         
        // Music objects kept outside the pages. Only those inactive in the hierarchy are handled
        // here, and their playing state is kept by hand in oldPlayStatus.
        if (null != continueMusicObjects) // 页面之外的数组
        {
            
            for (int i = 0; i < continueMusicObjects.Count; i++)
            {
                if (continueMusicObjects[i]!=null)
                {
                    ISARMusicPlayer musicPlayer = continueMusicObjects[i].GetComponent<ISARMusicPlayer>();
                    if ((musicPlayer != null) && musicPlayer.gameObject != null && !musicPlayer.gameObject.activeInHierarchy)
                    {
                        // On resume, a player restarts only if it was recorded as PLAYING when
                        // paused. oldPlayStatus is then set to PAUSED so a second resume does not
                        // restart it.
                        if (!isPause)
                        {
                            if (musicPlayer.oldPlayStatus == MusicPlayStatus.PLAYING)
                            {
                                musicPlayer.Play();
                                musicPlayer.oldPlayStatus = MusicPlayStatus.PAUSED;
                            }
                        }
                        else
                        {
                            // On pause, the PLAYING state is saved before pausing so the resume
                            // branch knows to restart this player; players that were already
                            // stopped stay untouched.
                            if (musicPlayer.playStatus == MusicPlayStatus.PLAYING)
                            {
                                musicPlayer.oldPlayStatus = musicPlayer.playStatus;
                                musicPlayer.Pause();
                            }
                        }
                    }
                }
            }

        }

    }

    public void AudioPlayerDidFinish(string url)
    {
        // FindObjectsOfType returns only active players. The loop notifies the first one whose URL
        // matches and stops, so other players with the same URL get no finish call.
        ISARMusicPlayer[] musicPlayers = FindObjectsOfType<ISARMusicPlayer>();
        if (musicPlayers != null && musicPlayers.Length > 0)
        {
            for (int k = 0; k < musicPlayers.Length; k++)
            {
                ISARMusicPlayer musicPlayer = musicPlayers[k];
                if (musicPlayer && musicPlayer.musicURLString.Equals(url))
                {
                    musicPlayer.PlayerDidPlayFinished();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Clears the cached singleton so Instance searches again, and replaces the shared
    /// continue-music list with a new empty one.
    /// </summary>
    public override void DestroyStatic()
    {
        mISARThemeManager = null;
        continueMusicObjects.Clear();
		continueMusicObjects = new List<GameObject>();
	}

    public void SetMovePageState(string isMove)
    {     
        // Contains is case-sensitive, so "true" enables paging while "True" disables it. This
        // method sets the master permission as well as the current paging flag.
        bool isMovePage = (isMove.Contains("true")) ? true : false;
        isCanMovePage = isMovePage;
        IsMovePage = isMovePage;
    }

    // 设置是否支持翻页
    public void SetMovePageFinger(string isMove)
    {
        // Changes the current paging flag only while the master permission from SetMovePageState
        // is on; reset and the long-click handler go through this path.
        if (isCanMovePage)
        {
            bool isMovePage = (isMove.Contains("true")) ? true : false;
            IsMovePage = isMovePage;
        }
    }

    /// <summary>
    /// Parses a JSON action string and passes it to ProcessModelAnimationAction; a null or empty
    /// string does nothing.
    /// </summary>
    public void PlayModelActionWithAnimation(string actionString)
    {
        if (actionString == null || actionString.Length == 0)
        {
            return;
        }
        JsonData actionData = JsonMapper.ToObject(actionString);
        if (actionData != null)
        {
            ProcessModelAnimationAction(actionData);
        }
    }

    // 点击3D按钮
    public void FloatButtonsPress(string floatButtonID) {

        // Searches only the current page's float buttons and runs the first button whose ID
        // matches; an unknown ID does nothing.
        if (currentPageGameObject != null) { //先找页面的

			ISARPageManager pageManager = currentPageGameObject.GetComponent<ISARPageManager>();

			if (pageManager != null && pageManager.floatButtonsList.Count >0)
            {
                for (int i = 0; i < pageManager.floatButtonsList.Count;i++)
                {
  					FloatButton floatButton = pageManager.floatButtonsList[i];
                    if (floatButton.buttonID.Equals(floatButtonID))
                    {
                        FloatButtonAction(floatButton);
                        break;
                    }
                }
            }
       }

    }

    /// <summary>
    /// Runs one float button press. For texture and animation buttons, actionIndex cycles through
    /// the configured list with a modulo, so repeated presses step through the entries and wrap
    /// around. Trigger buttons start widget trigger animations on the current page.
    /// </summary>
    private void FloatButtonAction(FloatButton floatButton)
    {
        if (floatButton != null)
        {
            switch (floatButton.actionType)
            {
                case ActionType.TEXTURE_CHANGE:
				{
					IDictionary actionTextureChangeDict = floatButton.buttonActionData.EnsureDictionary();
					if (actionTextureChangeDict.Contains("select_materials"))
					{
	                    JsonData actionElementArray = floatButton.buttonActionData["select_materials"];
	                    if (actionElementArray!= null && actionElementArray.IsArray && actionElementArray.Count > 0)
	                    {
							// Example: with 3 material sets and actionIndex 4, entry 4 % 3 = 1 is
							// applied. The index grows only after a set was dispatched.
							JsonData materialsJsonD = actionElementArray[floatButton.actionIndex % actionElementArray.Count];
							if (materialsJsonD != null)
							{
								ProcessModelTextureChangeActionWith(floatButton.trgggerWidgetID,materialsJsonD);
								floatButton.actionIndex++;
							}
	                    }
	                }
                }
                break;
                case ActionType.PLAY_ANIMATION:
				{
					IDictionary actionDict = floatButton.buttonActionData.EnsureDictionary();
					if (actionDict.Contains("select_animations"))
					{
						JsonData actionAnimationArray = floatButton.buttonActionData["select_animations"];
						if (actionAnimationArray!= null && actionAnimationArray.IsArray && actionAnimationArray.Count > 0)
						{
							// The entry is cast straight to int, so the JSON entries must be
							// integers. looptype defaults to 0 when the key is absent.
							int actionIndex = (int)actionAnimationArray[floatButton.actionIndex % actionAnimationArray.Count];
							int loopType = 0;
							if(actionDict.Contains("looptype")){
								loopType = (int)floatButton.buttonActionData ["looptype"];
							}
							ProcessModelAnimationActionWith (floatButton.trgggerWidgetID, actionIndex,loopType);
							floatButton.actionIndex++;
						}
					}
	            }
	            break;
                case ActionType.TRIGGER:
                {
  					if (floatButton.buttonTriggerArray != null && floatButton.buttonTriggerArray.Count > 0)
                    {
  						// For each trigger entry, the first widget on the current page with a
  						// matching widget ID gets its animations. The coroutine runs on this
  						// manager, so it stops if this component is disabled or destroyed.
  						ISARPageManager pageManager = currentPageGameObject.GetComponent<ISARPageManager> ();
  						for (int i = 0; i < floatButton.buttonTriggerArray.Count; i++) 
                        {
  							TriggerAction bta = floatButton.buttonTriggerArray [i];
  							string widgetID = bta.triggerWidgetID;
							for (int j = 0; j < pageManager.widgetsArray.Count; j++) 
                            {
								GameObject pageItem = pageManager.widgetsArray[j];
                                ISARWidgetManager widgetManager = pageItem.GetComponent<ISARWidgetManager>();
                                if (widgetManager.widget.widgetID.Equals(widgetID))
                                {
                                    if (bta.widgetTriggerAnimations !=null && bta.widgetTriggerAnimations.Count > 0) 
                                    {
                                        StartCoroutine(widgetManager.MakeWidgetTriggerAnaimation(bta.widgetTriggerAnimations));
                                    }
                                    break;
                                }
                            }
                        }
                    }
                } // TRIGGER
                break; 
            }
        }
    }

    /// <summary>
    /// Parses a JSON action string and passes it to ProcessModelTextureChangeAction; a null or
    /// empty string does nothing.
    /// </summary>
    public void PlayModelActionWithTextureChange(string actionString)
    {
        if (actionString == null || actionString.Length == 0)
        {
            return;
        }
        JsonData actionData = JsonMapper.ToObject(actionString);
        if (actionData != null)
        {
            ProcessModelTextureChangeAction(actionData);
        }
    }

    /// <summary>
    /// Needs both widget_id and select_material. select_material is an object that maps node names
    /// to material names, and each pair becomes one Change3DModelTexture call on the first active
    /// "3D"-tagged object named after the widget ID.
    /// </summary>
    public void ProcessModelTextureChangeAction(JsonData actionData)
    {
        IDictionary textureChangeDict = actionData.EnsureDictionary();
        if (textureChangeDict.Contains("widget_id") &&
            textureChangeDict.Contains("select_material"))
        {
            string widgetID = (string)actionData["widget_id"];
            JsonData materialsJsonD = actionData["select_material"];
            if (materialsJsonD != null)
            {
                GameObject[] findObjects = GameObject.FindGameObjectsWithTag("3D");
                if (findObjects != null && findObjects.Length > 0)
                {
                    for (int i = 0; i < findObjects.Length; i++)
                    {
                        GameObject item = findObjects[i];
                        if (item != null && item.activeInHierarchy&& item.name.Equals(widgetID))
                        {
                            ISARWidgetDerivedManager manager = item.GetComponent<ISARWidgetDerivedManager>();
                            IDictionary materialDict = materialsJsonD.EnsureDictionary();
                            IDictionaryEnumerator dictEnumerator = materialDict.GetEnumerator();
                            while (dictEnumerator.MoveNext())
                            {
                                DictionaryEntry entry = dictEnumerator.Entry;
                                string nodeName = (string)entry.Key;
                                string materialName = entry.Value.ToString();
                                manager.Change3DModelTexture(nodeName, materialName);
                            }
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// select_animation is read through ToString and int.Parse, so both a JSON number and a numeric
    /// string work, while looptype must be a JSON integer. Only the first active "3D"-tagged object
    /// named after the widget ID is animated.
    /// </summary>
    public void ProcessModelAnimationAction(JsonData actionData)
    {
        IDictionary actionDict = actionData.EnsureDictionary();
        if (actionDict.Contains("widget_id") &&
            actionDict.Contains("select_animation"))
        {
            string widgetID = (string)actionData["widget_id"];
            int actionIndex = int.Parse(actionData["select_animation"].ToString());
            int loopType = 0;
            if(actionDict.Contains("looptype")){
                loopType = (int)actionData["looptype"];
            }
            // FindGameObjectsWithTag returns only active objects; the name match treats the object
            // name as the widget ID.
            GameObject[] findObjects = GameObject.FindGameObjectsWithTag("3D");
            if (findObjects != null && findObjects.Length > 0)
            {
                for (int i = 0; i < findObjects.Length; i++)
                {
  
                    GameObject item = findObjects[i];
                    if(item != null && item.activeInHierarchy && item.name.Equals(widgetID))
                    {
                        ISARWidgetDerivedManager manager = item.GetComponent<ISARWidgetDerivedManager>();
                        if (manager)
                        {
                            manager.Play3DModelAnimation(actionIndex,loopType);
                        }
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shared helper that applies one material map, with node name as key and material name as
    /// value, to an already resolved widget manager.
    /// </summary>
    private void ProcessModelTextureChange(JsonData actionData, ISARWidgetDerivedManager widgetManager)
    {

        IDictionary materialDict = actionData.EnsureDictionary();
        IDictionaryEnumerator dictEnumerator = materialDict.GetEnumerator();
        while (dictEnumerator.MoveNext())
        {
            DictionaryEntry entry = dictEnumerator.Entry;
            string nodeName = (string)entry.Key;
            string materialName = entry.Value.ToString();
            widgetManager.Change3DModelTexture(nodeName, materialName);
        }
    }

    /// <summary>
    /// Resolves the widget the same way as the JSON entry points but takes the ID and material map
    /// directly; float buttons call it. An object that is found but has no manager is skipped.
    /// </summary>
    public void ProcessModelTextureChangeActionWith(string widgetID,JsonData materialsJsonD)
    {
        GameObject[] findObjects = GameObject.FindGameObjectsWithTag("3D");
        if (findObjects != null && findObjects.Length > 0)
        {
            for (int i = 0; i < findObjects.Length; i++)
            {
                GameObject item = findObjects[i];
                if (item != null && item.activeInHierarchy&& item.name.Equals(widgetID))
                {
                    ISARWidgetDerivedManager manager = item.GetComponent<ISARWidgetDerivedManager>();
                    if (manager != null)
                    {
                        ProcessModelTextureChange(materialsJsonD,manager);
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Direct-argument form of the animation action, used by float buttons; it stops at the first
    /// active "3D" object whose name matches.
    /// </summary>
    public void ProcessModelAnimationActionWith(string widgetID, int animationIndex,int loopType)
    {

        GameObject[] findObjects = GameObject.FindGameObjectsWithTag("3D");
        if (findObjects != null && findObjects.Length > 0)
        {
            for (int i = 0; i < findObjects.Length; i++)
            {

                GameObject item = findObjects[i];
                if (item != null && item.activeInHierarchy && item.name.Equals(widgetID))
                {
                    ISARWidgetDerivedManager manager = item.GetComponent<ISARWidgetDerivedManager>();
                    if(manager)
                    {   
                        manager.Play3DModelAnimation(animationIndex,loopType);
                    }
                    break;
                }
            }
        }
    }

    #region 手指
    /// <summary>
    /// Gets or adds the touch and scale components on first use; the touch type is set only when
    /// the component is added here. Ending touch restores scale, rotation and position through
    /// reset(false).
    /// </summary>
    public void BeginTouchFinger(bool isBegin)
    {

		if (touchEvent == null) {
			touchEvent = gameObject.GetComponent<ISARTouchEvent>();
            if (touchEvent == null) {

                touchEvent = gameObject.AddComponent<ISARTouchEvent>();
                touchEvent.type = TouchType.Theme;
            }
		}

        if (touchScaleModel == null)
        {
            touchScaleModel = gameObject.GetComponent<ISARTouchScaleModel>();
            if (touchScaleModel == null)
            {
                touchScaleModel = gameObject.AddComponent<ISARTouchScaleModel>();
            }
        }

        isTouchBegin = isBegin;
		touchEvent.enabled = isBegin;
        touchScaleModel.enabled = isBegin;
		if (!isTouchBegin){
			reset(false);
		}

    }
    #endregion

    /// <summary>
    /// Turns off free mode, resets scale, rotation and local position, then moves the AR root along
    /// the ray through the screen centre. Rotation is zero under TRACKING; otherwise it is the
    /// picture angle plus the root's current yaw.
    /// </summary>
    public void ResetPoint()
    {
        iTween.Stop(gameObject);
        ISARDerivedBehaviour.Instance.FreeMode = false;
        GameObject ARroot = ISARDerivedBehaviour.Instance.gameObject;
        //移动之前先重置rotation和scale
        this.transform.localScale = new Vector3(1, 1, 1);
        if (MyISARUnity.trackingStatus == TrackingStatus.TRACKING)
        {
            //3D追踪
            gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
        }
        else
		{
            // 图片追踪
            gameObject.transform.localEulerAngles = MyISARUnity.picture_angle + new Vector3(0, ARroot.transform.eulerAngles.y, 0);
        }

        gameObject.transform.localPosition = new Vector3(0, 0, 0);

        //// 下面是求出(0,0,0)到1米多点的距离
        Camera cameraTemp = ISARDerivedBehaviour.Instance.cameraObject;
        Vector2 themeSize = MyISARUnity.arThemeSize;


        // The distance comes from the camera projection's m00 times the theme width times a fixed
        // factor. Only its absolute value is used below, so a negative product still gives a
        // forward point.
        float yHeight = cameraTemp.projectionMatrix.m00 * themeSize.x * 5.0f / 0.765625f;
        UtilDebug.Log("ResetPoint yHeight =" + yHeight);
		RaycastHit hit;
		hit = new RaycastHit();
		Ray ray = Camera.main.ScreenPointToRay(new Vector2(Screen.width/2,Screen.height/2));


		// This local hides the public addV field, which stays unchanged here.
		Vector3 addV = Vector3.zero;

		addV = ray.GetPoint (Mathf.Abs(yHeight));
        //iTween
        iTween.MoveTo(ARroot, iTween.Hash("position", ARroot.transform.position - addV + gameObject.transform.localPosition, "easeType", "easeOutQuad", "time", 0.5f));

		// Starting by name after stopping by name cancels a pending re-enable, so rapid calls
		// leave one timer. Its 0.6 s wait outlasts the 0.5 s tween before free mode turns back on.
		StopCoroutine ("CheckGyroEnabled");
		StartCoroutine ("CheckGyroEnabled");   
		
	}

	private IEnumerator CheckGyroEnabled()
	{
		yield return new WaitForSeconds(0.6f);
		ISARDerivedBehaviour.Instance.FreeMode = true;
	}

	private IEnumerator SetLoadingAnimPositon(Ray ray)
	{
		yield return new WaitForSeconds(0.2f);
	}


	/// <summary>
	/// Variant of ResetPoint with a caller-given distance. It does not reset scale or local
	/// position and does not touch free mode. With bAnim false, the root jumps at once instead of
	/// tweening.
	/// </summary>
	public void ResetPointAngleAndPositionMILANIX(float fDis, bool bAnim)
	{
		iTween.Stop(gameObject);        
		GameObject ARroot = ISARDerivedBehaviour.Instance.gameObject;
		//移动之前先重置rotation和scale
		if (MyISARUnity.trackingStatus == TrackingStatus.TRACKING)
		{
			//3D追踪
			gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
		}
		else
		{
			// 图片追踪
			gameObject.transform.localEulerAngles = MyISARUnity.picture_angle + new Vector3(0, ARroot.transform.eulerAngles.y, 0);
		}
		
		RaycastHit hit;
		hit = new RaycastHit();
		Ray ray = Camera.main.ScreenPointToRay (new Vector2 (Screen.width / 2, Screen.height / 2));
		Vector3 addV = Vector3.zero;
		addV =  ray.GetPoint (Mathf.Abs(fDis));
		if (bAnim)
		{
			iTween.MoveTo(ARroot, iTween.Hash("position", ARroot.transform.position - addV + gameObject.transform.localPosition, "easeType", "easeOutQuad", "time", 0.5f));
		}
		else
		{
            ARroot.transform.position = ARroot.transform.position - addV + gameObject.transform.localPosition;
        }
	}


	/// <summary>
	/// 把主题状态设置为初始随陀螺仪转动
	/// </summary>
	public void ResetInitPoint()
	{
		

		// Unlike ResetPoint, this writes world rotation and world position instead of local
		// values, moves no AR root and clears the hide flag.
		iTween.Stop(gameObject);
		//移动之前先重置rotation和scale
		gameObject.transform.localScale = new Vector3(1, 1, 1);
		if (MyISARUnity.trackingStatus == TrackingStatus.TRACKING)
		{
			gameObject.transform.eulerAngles = new Vector3(0, 0, 0);
			gameObject.transform.position = new Vector3(0, 0, 0);
		}
		else
		{
			gameObject.transform.eulerAngles = MyISARUnity.picture_angle + new Vector3(0, ISARDerivedBehaviour.Instance.gameObject.transform.eulerAngles.y, 0);
			gameObject.transform.position = new Vector3(0, 0, 0);
		}
		isChangeWithTrackingStatus = false;
	}

	public void ResetThemeFingerData()
	{
		reset (false);
	}

	/// <summary>
	/// With isMouseUp true, from a touch end, only the drag and touch flags are cleared and paging
	/// is re-enabled. With false, the transform is also restored and the hide flag cleared, which
	/// drops any applied hide offset.
	/// </summary>
	void reset(bool isMouseUp)
	{
		touchEvent.IsStartTouch = false;
		UtilDebug.Log ("reset themee willTouchFinger:::" + isMouseUp);
		// Goes through SetMovePageFinger, so paging comes back only if SetMovePageState has not
		// disabled it.
		Instance.SetMovePageFinger("true");
		if (!isMouseUp) {
			this.transform.localScale = new Vector3 (1, 1, 1);
			if (MyISARUnity.trackingStatus == TrackingStatus.TRACKING) {
				this.transform.localEulerAngles = new Vector3 (0, 0, 0);
			} else {
				this.transform.localEulerAngles = MyISARUnity.picture_angle;
			}
			this.transform.localPosition = new Vector3 (0, 0, 0);
			isChangeWithTrackingStatus = false;
		}
		isDraging = false;
	}

	protected override void Start()
	{
		base.Start();
		// Registers the long-click handler; FixedUpdate registers it again if the listener entry
		// is missing.
		MessengerTouch.AddListenerFullScreen<GameObject> ("Event_LongClick", OnLongClickFun_Theme);
	}

	/// <summary>
	/// A long click, when the global flag allows it, starts dragging the theme and disables paging
	/// until reset runs.
	/// </summary>
	public void OnLongClickFun_Theme( GameObject go)
	{
		if (MyISARUnity.bNeedLongClickControlTheme) {
			isDraging = true;
			touchEvent.IsStartTouch = true;
            Instance.SetMovePageFinger("false");

		}

	}

	private float fBeganTimeCheckHide;
	private float downTime;
	private bool willTouchFinger;
	public bool isDraging;
	private bool isTest;
	private float moveVal;
	private bool isRotate;
	private bool isTransversely;
    /// <summary>
    /// While touch is on, marks the full-screen listener as long-click capable, or re-registers it
    /// if absent. A single touch that ends or is cancelled calls reset(true), which keeps the
    /// transform.
    /// </summary>
    void FixedUpdate()
	{
		if (!isTouchBegin) {
			if (FingerUtils.dicListener_ByGo != null && FingerUtils.dicListener_ByGo.ContainsKey (MessengerTouch.FULL_SCREEN_TOUCH_GO)) {
				FingerUtils.dicListener_ByGo [MessengerTouch.FULL_SCREEN_TOUCH_GO].isLongClick = false;
			}        

			return;
		}
		if (FingerUtils.dicListener_ByGo != null && FingerUtils.dicListener_ByGo.ContainsKey (MessengerTouch.FULL_SCREEN_TOUCH_GO)) {
			FingerUtils.dicListener_ByGo [MessengerTouch.FULL_SCREEN_TOUCH_GO].isLongClick = true;
		} else {
			MessengerTouch.AddListenerFullScreen<GameObject> ("Event_LongClick", OnLongClickFun_Theme);
		}

		if (Input.touchCount == 1) {
			Touch touch0 = Input.touches[0];
			if (touch0.phase == TouchPhase.Canceled || touch0.phase == TouchPhase.Ended) {
				reset (true);
			}
		}

	}

    /// <summary>
    /// Stores the widget, asks the platform for watch data, and adds the watch component to the
    /// current page, scaled by screen height over 1920 (for example, a 960-pixel-tall screen gives
    /// 0.5).
    /// </summary>
    public void ShowWatchComponent(ISARWidget widget) {
        UtilDebug.Log("ShowWatchComponent");
        watchWidget = widget;

        UnityToPlatform.ISARGetWatchComponentDataHandler();
        float height = 1;
        height = Screen.height / (1920f);
        currentPageGameObject.GetComponent<ISARPageDerivedManager>().AddWatchComponent(height,widget);
    }
	/// <summary>
	/// Same steps as ShowWatchComponent, run after a 0.5 second wait.
	/// </summary>
	IEnumerator DelayLoadShowWatchComponent(ISARWidget widget)
	{
		yield return new WaitForSeconds (0.5f);
		watchWidget = widget;

		UnityToPlatform.ISARGetWatchComponentDataHandler();
		float height = 1;
		height = Screen.height / (1920f);
		currentPageGameObject.GetComponent<ISARPageDerivedManager>().AddWatchComponent(height,widget);
	}

    /// <summary>
    /// Expects JSON with width, height and a base64 icon. Missing keys leave 0, 0 and a null byte
    /// array, and invalid base64 makes Convert.FromBase64String throw FormatException.
    /// </summary>
    public void ShowWatchImage(string data) {
        if (currentPageGameObject == null) {
            return;
        }
        int width = 0;
        int height = 0;
        byte[] icon = null;
        JsonData imageData = JsonMapper.ToObject(data);
        IDictionary dict = imageData.EnsureDictionary();
        if (dict.Contains("width"))
        {
            width = int.Parse(imageData["width"].ToString());
        }
        if (dict.Contains("height"))
        {
            height = int.Parse(imageData["height"].ToString());
        }
        if (dict.Contains("icon"))
        {
            icon = Convert.FromBase64String(imageData["icon"].ToString());
        }

        Texture2D iconTexture = UnityToPlatform.textureWithPtrA(icon, width, height, false);
        currentPageGameObject.GetComponent<ISARPageDerivedManager>().AddWatchComponentShow(iconTexture);
    
    }

    //reload
    public void ReloadPageData() {
        // Clears the download error flag and reloads the current page's widgets in a coroutine;
        // with no pages, only the flag changes.
        MyISARUnity.downloadResourcesError = false;
        if (pagesArray.Count > 0)
        {
            GameObject pageObj = CurrentPageObject();
            ISARPageManager pageManager = pageObj != null ? pageObj.GetComponent<ISARPageManager>() : null;
            if (pageManager)
            {
                StartCoroutine(pageManager.LoadPageWidgets());
            }
        }
    }

	/// <summary>
	/// 平面媒体[UI界面用RecorderManager视频录制作为背景的情况]，当全屏播放失败后，关闭了背景视频录制功能，这时，就会调用这个方法
	/// </summary>
	/// <param name="play">Play.</param>
	public void EndRecorderAndPlayFullScreenVideo(string play)
	{
		// A string that bool.Parse rejects leaves isPlay false, so nothing plays.
		bool isPlay = false;
		try{
			isPlay = bool.Parse (play);
		}catch(FormatException){
		
		}
		if (isPlay) {
			// Unity object truthiness: a destroyed or unset video player counts as false. Playback
			// resumes at the current position unless the state is ERROR or NOT_READY.
			if (MyISARUnity.waitFullScreenVideo) {
				ISARVideoPlayer videoPlayer = MyISARUnity.waitFullScreenVideo;
				MoviePlayHelper.MediaPlayState _stateNow = videoPlayer.CurrentState;
				if (_stateNow != MoviePlayHelper.MediaPlayState.ERROR && _stateNow != MoviePlayHelper.MediaPlayState.NOT_READY) {
					videoPlayer.MyVideoPlayer.PlayVideo (true, videoPlayer.MyVideoPlayer.GetCurrentPlayPosition ());
				}
			}
		}
	}

	/// <summary>
	/// Intersects the screen ray with the plane y = 0. Example: origin y 2 and direction y -0.5
	/// give t = 4, a point four direction lengths along the ray.
	/// </summary>
	Vector3 getWorldPos(Vector2 vec2)
	{
		Ray ray = Camera.main.ScreenPointToRay(vec2);
		float t = -ray.origin.y / ray.direction.y;
		return ray.GetPoint(t);
	}
	/// <summary>
	/// 3.5.0 跟跟踪状态同步显示和隐藏主题动效
	/// </summary>
	/// <param name="show">If set to <c>true</c> show.</param>
	public void ThemeShowAndHide(bool show)
	{
        // Trace from the reset state: hide moves y from 0 to -50000 and sets the flag; a second
        // hide sees the flag and does not move; show adds 50000 back and clears the flag.
        if (show)
        {
            //show
            if (isChangeWithTrackingStatus)
            {
                gameObject.transform.localPosition += addV;
            }

       }
		else
		{
            //hide
            if (!isChangeWithTrackingStatus)
            {
                gameObject.transform.localPosition += -addV;
            }
        }
		isChangeWithTrackingStatus = !show;
		if(currentPageGameObject != null && currentPageGameObject.GetComponent<ISARPageManager> () != null
			&& currentPageGameObject.GetComponent<ISARPageManager> ().allWidgetLoaded)
		{
			// Sound is paused or resumed only once every widget on the current page has loaded;
			// "!show + """ produces "True" or "False" for StopAllRenderSound.
			StopAllRenderSound (!show  + ""); 
		}
	}

	/// <summary>
	/// Waits one frame, then checks at each end of frame until the current page's widgets have
	/// loaded, and applies the pause state from isChangeWithTrackingStatus. It does nothing if
	/// there is no page or page manager.
	/// </summary>
	IEnumerator LoadDelaySetSound()
	{
		yield return null;

		if(currentPageGameObject != null && currentPageGameObject.GetComponent<ISARPageManager> () != null)
		{
            while (true)
            {
                if (currentPageGameObject.GetComponent<ISARPageManager>().allWidgetLoaded)
                {

                    StopAllRenderSound(isChangeWithTrackingStatus + "");
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
		}       
	}

}
