/*
 * Abstract Unity component that builds one page from parsed JSON and runs its show and hide cycle.
 * LoadPageFromJsonData reads page settings, disappear animation groups and floating buttons, then
 * either downloads an AssetBundle or goes straight to LoadPageWidgets, which creates one child
 * widget object per JSON entry. PlayPage shows the widgets, restarts the shared timeline in
 * MyISARUnity and sends the floating-button JSON to the platform, so it needs pageData from an
 * earlier load. DisappearPage starts widget and page-level disappear animations; the page is
 * hidden by whichever of AnimationOnComplete and WidgetDisappearAnimationCompleted runs last, each
 * checking the other's completion flag.
 */
using LitJson;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class ISARPageManager : MonoBehaviour
{
	/// <summary>
	/// The numeric order matters: LoadPageFromJsonData compares values with &lt; and only ever
	/// raises moveType, so rotate outranks scale, which outranks plain distance.
	/// </summary>
	public enum MoveType
	{
		MOVE_DISTANCE   = 0,
		MOVE_SCALE      = 1,
		MOVE_ROTATE_SCALE = 2,
	}

	public delegate void PageDisappearAnimationComplated(ISARPageManager pageManager);
	public delegate void PageLoadCompleted(ISARPageManager pageManager);

	/// <summary>
	/// widgetCount is the number of JSON widget entries, while widgetsArray keeps only the objects
	/// that loaded without error, so the list can be shorter.
	/// </summary>
	[HideInInspector]
	public int widgetCount;	
	[HideInInspector]
	public int pageIndex; 
	[HideInInspector]
	public List<GameObject> widgetsArray;	


	[HideInInspector]
	public List<FloatButton> floatButtonsList = new List<FloatButton>();
	public string						pageID;               
	public bool 						autoPaging;       //自动翻页	
	public			 float 				pagingTime = 1f;	//翻页时间	
	public 			GameObject 			widgetRObject;                       //控件资源对象，用于动态加载控件	
	public List<WidgetGroupAnimation> pageDisappearAnimations = new List<WidgetGroupAnimation>();
	public bool isAppearAnimationPlaying = false;	
	public bool allWidgetLoaded = false; //当前页面的所有控件是否已加载
	public bool downloadBeInterrupt = false;             //下载是否被中断过（一些特殊的情况下才会被中断），downloadBeInterrupt为True，由Manager负责处理
	private	 AssetBundle pageAssetBundle;
	private JsonData pageData;             
	private WWW       assetBundleRequest;
	private float     timeLine;	
	public	 bool isPlaying;	
	/// <summary>
	/// Starts true so a page with no page-level disappear animation already counts as finished.
	/// </summary>
	private bool pageDisappearAnimationComplate = true;
	private bool widgetDisappearAnimationComplate = false;
	private bool pageIsDisappearing = false;
	public PageLoadCompleted pageLoadCompletedHander;	
	public PageDisappearAnimationComplated pageDisappearAnimationComplatedHandle;	
	public MoveType moveType = MoveType.MOVE_DISTANCE;
	
	protected ISARPageManager(){            		
		
	}
	
	void Start()
	{		
		
	}
	
	void Update()
	{		
		
	}
	
	/// <summary>
	/// globalTimeLine is static and -1 means stopped (see StopPage), so it only advances after
	/// PlayPage has reset it to 0 and while this page is playing; Time.deltaTime inside FixedUpdate
	/// gives the fixed step.
	/// </summary>
	void FixedUpdate()
	{		
		//判断是否到达自动翻页的条件
		if(MyISARUnity.globalTimeLine>=0&&isPlaying){
			MyISARUnity.globalTimeLine += Time.deltaTime;		
		}
	}
	
	void LateUpdate()
	{		
		
	}
	
	//播放此页
	public void PlayPage()
	{
		// AppearPage may call StopPage when there are no widgets, but the assignments below then
		// set the timeline to 0 and mark the page playing anyway.
		AppearPage();
		
		MyISARUnity.globalTimeLine = 0f;
		isPlaying                  = true;
		isAppearAnimationPlaying   = true;

		// Default sent to the platform when the page has no fixed_buttons, so it always receives
		// an array.
		string floatPageButtonAction = "[]";		
		// pageData must already be set by LoadPageFromJsonData.
		IDictionary pageDataDict = pageData.EnsureDictionary();
		
		if (pageDataDict.Contains ("fixed_buttons")) {
			JsonData fixedButtons = (JsonData)pageDataDict ["fixed_buttons"];
			
			if(fixedButtons != null){										
				if(fixedButtons.IsArray && fixedButtons.Count > 0){
					
				    for(int i=0;i<fixedButtons.Count;i++){
					    IDictionary itemDict = fixedButtons[i].EnsureDictionary();
					    if(itemDict.Contains("action") && itemDict.Contains("widget_id") && itemDict.Contains("page_id") ){
						    IDictionary itemActionDict = fixedButtons[i]["action"].EnsureDictionary();
						
						    if (itemActionDict.Contains ("type"))  {														
							    // Form buttons get a form_url written into pageData itself; e.g.
							    // topic T, page p1, widget w3 gives
							    // "/html/h5_form.html?topic_id=T&page_id=p1&widget_id=w3&form_way=2".
							    if ((int)(fixedButtons[i]["action"]["type"]) == (int)(ActionType.FORM_CONTENT)) {  //如果是表单按钮，需要构建相应的表单地址
								
									string form_url = "/html/h5_form.html?topic_id="+MyISARUnity.themeTopicID+"&page_id="+fixedButtons[i]["page_id"]+
				    					"&widget_id="+fixedButtons[i]["widget_id"]+"&form_way="+"2";								
				    				fixedButtons[i]["action"]["form_url"] = form_url;
							    }
						    }
					    }				
				    }													
			    }
				
				// Serialized even when it is not an array or is empty, so the platform gets the
				// raw value.
				floatPageButtonAction = fixedButtons.ToJson();				
			}
		}

		UnityToPlatform.ActiveISARUIButtonsAppear (floatPageButtonAction);		
	}
	
	//停止此页
	public void StopPage()
	{
		// -1 is the stopped marker that FixedUpdate checks with >= 0.
		MyISARUnity.globalTimeLine = -1f;
		isPlaying                  = false;
		isAppearAnimationPlaying   = false;
	}
	
	//暂停页面
	public void PausePage()
	{
		isPlaying = false;
	}
	
	//继续页面
	public void ContinuePage()
	{
		isPlaying = true;
	}
		
	//制作页面的消失动画
	public void MakePageDisappearAnaimation(List<WidgetGroupAnimation> widgetGroupAnimation)
	{		
		// Each group gets the flag cleared; an empty list leaves pageDisappearAnimationComplate as
		// it was.
		for(int i=0;i<widgetGroupAnimation.Count;i++){
     	    WidgetGroupAnimation item = widgetGroupAnimation[i];					
			// The group's start time becomes its delay before the tween is built on the page
			// object.
			item.delayTime = item.startTime;
			ISARAnimation.MakeAnimation(gameObject,item);                    //添加了“page disappear animation”动画			
			pageDisappearAnimationComplate = false;
		}
	}				    
	
	/// <summary>
	/// Marks the page-level disappear animation done; if the widgets already finished, this call
	/// does the hiding, resets the transform and stops the object's iTween tweens, otherwise
	/// WidgetDisappearAnimationCompleted does it later.
	/// </summary>
	public void AnimationOnComplete()
	{
		UtilDebug.Log ("---page AnimationOnComplete");
		
		pageDisappearAnimationComplate = true;

		if (widgetDisappearAnimationComplate){					
			pageIsDisappearing = false;			
			if (this.pageDisappearAnimationComplatedHandle != null) {
				this.pageDisappearAnimationComplatedHandle(this);
			}
			this.transform.localPosition = Vector3.zero;
			this.transform.localScale    = Vector3.one;
			this.transform.localRotation = Quaternion.Euler(Vector3.zero);						
			iTween.Stop (gameObject);			
			gameObject.SetActive(false);					
		}
	}		
	
	//从已解析的Json数据中加载页
	public void LoadPageFromJsonData(JsonData pageJsonData)
	{
		// A null argument returns before any state is touched.
		if (pageJsonData == null)  return;
		
		pageData  = pageJsonData;
		IDictionary pageDataDict = pageData.EnsureDictionary ();
		
		//获得总的控件数量
		JsonData jsonWidgets = pageData["widgets"];				
		widgetCount = jsonWidgets.Count;
		widgetsArray=new List<GameObject>();
		
		if (pageDataDict.Contains ("page_id")) {
			pageID				  = (string)pageData["page_id"];								        
		}
		
		if (pageDataDict.Contains ("auto_turning")) {
			autoPaging			  = (bool)pageData["auto_turning"];		                			
		}
		
		if (pageDataDict.Contains ("turning_delay")) {
			// turning_delay may be an integer or a double in JSON, e.g. 3 becomes 3f and 2.5
			// becomes 2.5f.
			pagingTime			   = pageData["turning_delay"].IsInt ? (int)pageData["turning_delay"] : (float)(double)pageData["turning_delay"];		                			
		}
				
		//解析page消失动画数据
		if (pageDataDict.Contains ("disappear")) {
						
			// Wraps the value in brackets and reparses it, so the loop below sees it as the single
			// element of an array.
			string formatJsonStr  = "[" + pageData["disappear"].ToJson()+ "]";
			JsonData disappearJson = JsonMapper.ToObject(formatJsonStr);
			if(disappearJson.IsArray){
				for(int i=0;i<disappearJson.Count;i++){
					JsonData disappearGroupJson = disappearJson[i];
				
				    WidgetGroupAnimation groupAnimation = new WidgetGroupAnimation();					
					groupAnimation.LoadGroupAnimation(disappearGroupJson);
				    pageDisappearAnimations.Add(groupAnimation);
					
					// moveType climbs to the strongest kind seen: a SCALE then a ROTATE animation
					// yields MOVE_ROTATE_SCALE, and a later SCALE cannot lower it.
					for(int j=0;j<groupAnimation.widgetAnimationGroup.Count;j++){
						WidgetBaseAnimation ani = groupAnimation.widgetAnimationGroup[j];
						if (ani.animationType == AnimationType.SCALE) {
								if(moveType < MoveType.MOVE_SCALE){
									moveType = MoveType.MOVE_SCALE;
								}
						} else if(ani.animationType == AnimationType.ROTATE){
								if(moveType < MoveType.MOVE_ROTATE_SCALE){
									moveType = MoveType.MOVE_ROTATE_SCALE;
								}
						}
					}
				}			    
			}												
		}  	
		
		//解析悬浮按钮数据
		if (pageDataDict.Contains ("fixed_buttons")) {
			JsonData fixedButtonsJson = (JsonData)pageDataDict["fixed_buttons"];
			
			if(fixedButtonsJson != null){
				if(fixedButtonsJson.IsArray){					
				    for(int i=0;i<fixedButtonsJson.Count;i++){
					    JsonData flatButtonJson = fixedButtonsJson[i];
				
					    // Buttons are appended; the list is not cleared between loads.
					    FloatButton floatButton = new FloatButton ();				
					    floatButton.LoadButtonData(flatButtonJson);
					    floatButtonsList.Add(floatButton);	
				    }			    
			    }
			}
		}					                
		
		// With a bundle URL, widget loading waits for the download coroutine; otherwise it starts
		// now.
		if (pageDataDict.Contains (MyISARUnity.assetBundleURLKey)){				
				
				string assetBundleURL = (string)pageData[MyISARUnity.assetBundleURLKey];																
				StartCoroutine(DownloadAssetBundleWithURLString(assetBundleURL));			
		}else{			
			//添加主题图片AssetBundle的资源加载（目前只有Page1包含主题图资源），此方法要在LoadPageWidgets()之前
			if(pageIndex == 0 && ISARThemeDerivedManager.Instance){				
				ISARThemeDerivedManager.Instance.LoadThemeImageWithAssetBundle(null);		
			}
						
			StartCoroutine(LoadPageWidgets());
		}						
	} 	
	

	//异步加载AssetBundle资源	
	IEnumerator DownloadAssetBundleWithURLString(string assetBundleURL)
	{
		// Passing version 1 lets Unity reuse a cached copy for the same URL.
		assetBundleRequest = WWW.LoadFromCacheOrDownload(assetBundleURL,1);

		yield return assetBundleRequest;						
		
		// On a failed download, widgets still load, using whatever pageAssetBundle already holds.
		if(string.IsNullOrEmpty(assetBundleRequest.error) && assetBundleRequest.assetBundle != null){	
			
			// A previous bundle is unloaded with false, so assets already taken from it stay
			// alive.
			if(pageAssetBundle != null){
				pageAssetBundle.Unload(false);
				pageAssetBundle = null;
			}
			
			pageAssetBundle = assetBundleRequest.assetBundle;
			
			//添加主题图片AssetBundle的资源加载（目前只有Page1包含主题图资源），此方法要在LoadPageWidgets()之前
			if(pageIndex == 0 && ISARThemeDerivedManager.Instance){				
				ISARThemeDerivedManager.Instance.LoadThemeImageWithAssetBundle(pageAssetBundle);		
			}
			
			StartCoroutine(LoadPageWidgets());
		}else{
			if(pageIndex == 0 && ISARThemeDerivedManager.Instance){
				ISARThemeDerivedManager.Instance.LoadThemeImageWithAssetBundle(null);
			}
			StartCoroutine(LoadPageWidgets());
		}
		assetBundleRequest.Dispose();
	}
	
	/// <summary>
	/// Creates widgets from index widgetsArray.Count upward, so a repeated call skips as many
	/// entries as objects already kept, then unloads the bundle, fires the load-completed handler
	/// and sets allWidgetLoaded.
	/// </summary>
	public IEnumerator LoadPageWidgets()
	{
		
		JsonData widgetsData = pageData["widgets"];
		
		if(!widgetsData.IsArray)	yield break;
		
		allWidgetLoaded = false;        
		ISARDerivedManager.Instance.EnableModelLight(0.4f);
		
		if(widgetCount>0){	

						
			for(int i=widgetsArray.Count;i<widgetCount;i++){
        	    GameObject widgetObject = Object.Instantiate(widgetRObject);				
				// Yielding a plain object waits one frame before the widget is parented and
				// loaded.
				yield return widgetObject;
				widgetObject.transform.parent = this.transform;                //设置父对象为Page
				ISARWidgetManager widgetManager=widgetObject.GetComponent<ISARWidgetManager>();
				
				if(widgetManager){
					JsonData widgetData = widgetsData[i];
					yield return StartCoroutine(widgetManager.LoadWidget(widgetData,pageAssetBundle));								
				}
											
				if(pageIndex == 0){
					// Progress counts attempted entries, e.g. widgetCount 4 and i = 1 gives 0.5.
					float widgetLoadProgress = (i+1)*1.0f / (widgetCount * 1.0f);				
					UpdatePageLoadProgress(widgetLoadProgress);
				}else if(this.pageID == ISARThemeDerivedManager.Instance.WillShowPageId){					
					float widgetLoadProgress = (i+1)*1.0f / (widgetCount * 1.0f);				
					UpdatePageLoadProgress(widgetLoadProgress);
				}
				
				// Widgets whose resources failed are destroyed and never added to widgetsArray.
				if(widgetManager.widget.isLoadErrorWidget){//控件资源加载失败就销毁界面
					UtilDebug.Log("widget.isLoadErrorWidget = "+ i +  " index=" + pageIndex);
					Object.Destroy(widgetObject);
					widgetObject = null;
				}else {
					widgetsArray.Add(widgetObject);
				}
					
			}		

		}else if(pageIndex == 0){		
	        UpdatePageLoadProgress(1.0f);
		}		
		
		if(pageAssetBundle != null){
			pageAssetBundle.Unload(false);			
		}	
		
		// The handler runs before allWidgetLoaded becomes true.
		if(pageLoadCompletedHander != null){
			pageLoadCompletedHander(this);				
		}
		
		allWidgetLoaded = true;
	}
	
	/// <summary>
	/// Loads the "ARWidget" prefab from Resources and adds the object to widgetsArray whether or
	/// not its load failed.
	/// </summary>
	IEnumerator initWidgetObject(JsonData widgetData)
	{
				
		GameObject widgetObject = (GameObject)Object.Instantiate((Resources.Load("ARWidget")));
		yield return widgetObject;
		
		widgetObject.transform.parent = this.transform;                //设置父对象为Page
		ISARWidgetManager widgetManager=widgetObject.GetComponent<ISARWidgetManager>();

		if(widgetManager){			
			yield return StartCoroutine(widgetManager.LoadWidget(widgetData,pageAssetBundle));								            			
		}					
		widgetsArray.Add(widgetObject);			
	}
	
	//销毁页面
	public void DestoryPage()
	{
		StopCoroutine (SetAnimationDisable());
		// With no widgets this returns early, so StopPage is not called.
		if(widgetsArray == null || widgetsArray.Count == 0)  return;		
		
		downloadBeInterrupt = false;               //只要销毁界面，一般都不是用户的主动行为
		
		StopPage();                                //停止当前页的自动翻页
			
		// Widget objects are destroyed but the list keeps its entries; Unity's null check treats
		// them as null once destruction happens.
		for(int i=0;i<widgetsArray.Count;i++){
			GameObject widgetObj = widgetsArray[i];
			if(widgetObj != null){
				Object.Destroy(widgetObj);	
				widgetObj = null;
			}
		}				
	}
	
	//出现页面
	public void AppearPage()
	{
		
		pageIsDisappearing = false;
		MyISARUnity.isShowShadow = false;          //remove shadow when page appear
		
		// A page without widgets settles its appear state at once and stops playing.
		if(widgetsArray == null || widgetsArray.Count == 0){			
			WidgetAppearAnimationComplete();
			StopPage();
			return;
		}				
		
		for(int i=0;i<widgetsArray.Count;i++){
			GameObject widgetObj = widgetsArray[i];
			if(widgetObj != null){				
				if(!widgetObj.activeInHierarchy){
					widgetObj.SetActive(true);
				}	
				ISARWidgetManager widgetManager=widgetObj.GetComponent<ISARWidgetManager> ();
				if(widgetManager){
					widgetManager.PlayAppearAnimation();					
					// Watch-component widgets start a coroutine by name on the theme manager.
					if(widgetManager.widget.widgetActionType == ActionType.WATCH_COMPONENT)
						ISARThemeDerivedManager.Instance.StartCoroutine("DelayLoadShowWatchComponent", widgetManager.widget);
				}
			}
		}
	}
		
	/// <summary>
	/// Clears isAppearAnimationPlaying after 10 seconds.
	/// </summary>
	IEnumerator SetAnimationDisable()
	{
		yield return new WaitForSeconds (10);
		isAppearAnimationPlaying = false;
	}
	
	//消失页面
	public void DisappearPage(bool isTouch)
	{				
		// Ignores repeated calls while a disappear is in progress.
		if(pageIsDisappearing)  return;                             //如果页面已经正在消失则直接返回
		
		
		
		// A touch-triggered disappear skips the page-level animation and treats it as done.
		if(pageDisappearAnimations.Count > 0 && !isTouch){                    //页面消失动画制作（如果有的话）
			MakePageDisappearAnaimation(pageDisappearAnimations);
		}else{
			pageDisappearAnimationComplate = true;                    //没有页面消失动画默认为完成
		}
		
		// With no widgets the completion check runs at once and pageIsDisappearing stays false.
		if(widgetsArray == null || widgetsArray.Count == 0) {

			WidgetDisappearAnimationCompleted();                      //没有控件的页面直接返回完成
			
			return;             
		}else{
			widgetDisappearAnimationComplate = false;
		}

		pageIsDisappearing = true;		
		
		StopPage();
		
		//首先设置动画播放标志为正在播放
		for(int i=0;i<widgetsArray.Count;i++){
			GameObject widgetObj = widgetsArray[i];
			if(widgetObj != null){
				ISARWidgetManager widgetManager=widgetObj.GetComponent<ISARWidgetManager> ();
				if(widgetManager){
					widgetManager.isDisappearAnimationsPlaying = true;					
				}
			}
		}
		
		//然后再进行动画播放
		for(int i=0;i<widgetsArray.Count;i++){
			GameObject widgetObj = widgetsArray[i];
			if(widgetObj != null){
				ISARWidgetManager widgetManager=widgetObj.GetComponent<ISARWidgetManager> ();
				if(widgetManager){
					widgetManager.PlayDisappearAnimations();								
				}											
			}
		}
		
			
	}
	
	//当某控件的出现动画播放结束后此方法
	public void WidgetAppearAnimationComplete()
	{
		
		
		// Trigger widgets are ignored; any other widget still playing keeps the page in its appear
		// state.
		bool playComplete = true;
	
		if(widgetsArray != null){
			for(int i = 0;i < widgetsArray.Count;i++){
				GameObject widgetObj = widgetsArray[i];
				if(widgetObj != null){
					ISARWidgetManager widgetManager=widgetObj.GetComponent<ISARWidgetManager> ();
					if(widgetManager && !widgetManager.widget.isTriggerWidget && widgetManager.isAppearAnimationsPlaying){
						playComplete = false;
						break;
					}
				}
			}
		}
		
		if(playComplete){
			isAppearAnimationPlaying = false; 
		}
	}
	
	public void WidgetDisappearAnimationCompleted()
	{
		bool playComplete = true;
	
		if(widgetsArray != null){
			for(int i = 0;i < widgetsArray.Count;i++){
				GameObject widgetObj = widgetsArray[i];
				if(widgetObj != null){
					ISARWidgetManager widgetManager=widgetObj.GetComponent<ISARWidgetManager> ();
					// && binds tighter than ||: a widget counts as busy if it is initialized and
					// still playing, or if it is still active.
					if(widgetManager && (widgetManager.widget.isInitialized && widgetManager.isDisappearAnimationsPlaying || widgetObj.activeSelf)){
						playComplete = false;
						break;
					}
				}
			}
		}
		
		if(playComplete){
			ISARThemeDerivedManager.Instance.isPlayingPage = false;
			
			widgetDisappearAnimationComplate = true;
			//不管是否有页面消失动画，都等到控件和页面本身的消失动画都完成时再关闭当前页（范例-page2）
			pageIsDisappearing = false;
			// If the page-level animation is still running, AnimationOnComplete finishes the hide
			// instead.
			if(pageDisappearAnimationComplate){
				
				if (this.pageDisappearAnimationComplatedHandle != null) {
					this.pageDisappearAnimationComplatedHandle(this);
				}
				
				this.transform.localPosition = Vector3.zero;
				this.transform.localScale    = Vector3.one;
				this.transform.localRotation = Quaternion.Euler(Vector3.zero);
				
				//修正T96机子在切换模型的过程中遇到明暗模式切换问题
				if(ISARThemeDerivedManager.Instance.currentPageGameObject != this.gameObject){
					gameObject.SetActive(false);                  //设置页面不可见
				}else{		                                           //处理短模型切换到长模型的情况
					gameObject.SetActive(false);                  //设置页面不可见
					gameObject.SetActive(true);                   //重新激活页面
				}				
			}
						
			// Runs once the widgets are done, even if the page-level animation is still pending.
			clearWatchComponent();		
		}
	}
	
	//for Page3 disappear animation setting is complete 
	public bool PageDisappearAniCom{
		get{ return pageDisappearAnimationComplate;}
	}
	
	/// <summary>
	/// Hook for subclasses; does nothing by default.
	/// </summary>
	protected virtual void clearWatchComponent(){}	
	
	/// <summary>
	/// Called by LoadPageWidgets with values from 0 to 1; does nothing by default.
	/// </summary>
	public virtual void UpdatePageLoadProgress(float progress){}
	
	/// <summary>
	/// Resets state and drops references; StopPage here also sets the shared global timeline to -1.
	/// </summary>
	void OnDestroy()
	{
		moveType = MoveType.MOVE_DISTANCE;
		clearWatchComponent ();
		StopPage();
		if(widgetsArray != null){
			widgetsArray.Clear();
		}
		widgetsArray = null;
		floatButtonsList.Clear();
		floatButtonsList = null;
		pageLoadCompletedHander = null;
		pageDisappearAnimationComplatedHandle = null;
		downloadBeInterrupt = false;
	}
	
	
}
