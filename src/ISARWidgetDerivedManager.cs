/*
 * Adds per-widget behaviour on top of ISARWidgetManager's hooks. When a model widget loads or
 * reloads, its renderers' shaders are re-resolved with fallbacks. Then, depending on whether the
 * model's asset bundle holds ImgData or AniData entries, material-change and animation components
 * are attached, with a shared ISARImgDataHandler kept in a field. ProcessAutoPlayWidget,
 * Play3DModelAnimation and Change3DModelTexture later find those components to apply the initial
 * animation and texture choices. Touch handling dispatches first on widget type and then on action
 * type: some actions go to the theme manager, and others are serialised to JSON and passed to the
 * platform after a short coroutine delay. PauseSound saves and restores video or music playback
 * state across a pause.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using LitJson;

public class ISARWidgetDerivedManager: ISARWidgetManager
{
    /// <summary>
    /// Created for the first model whose bundle has ImgData or AniData, then reused by later
    /// widgets until DestroyWidgetData clears it; LoadBundleHandler therefore runs only on that
    /// first bundle.
    /// </summary>
    public ISARImgDataHandler imgDataHandler;
    public ISARWidgetDerivedManager ()
    {
    }

    /// <summary>
    /// Only MODEL widgets whose GameObject exists get shader and component setup.
    /// </summary>
    public override void WidgetLoadedCompleted (ISARWidget mWidget)
    {
        if(mWidget != null){
            if (mWidget.widgetType == Widget_Type.MODEL) {
                if (mWidget.widgetObject != null) {
                    LoadModelAnimationAndTexture (mWidget);
                }
            }
        }
    }

    /// <summary>
    /// A reload runs exactly the same setup as a first load.
    /// </summary>
    public override void WidgetReloadCompleted (ISARWidget mWidget)
    {
        WidgetLoadedCompleted (mWidget);
    }

    /// <summary>
    /// Releases the handler's data and nulls the field, so the next model load creates and loads a
    /// fresh handler.
    /// </summary>
    public override void DestroyWidgetData ()
    {
        if (imgDataHandler != null) {
            imgDataHandler.DestoryAllData ();
            imgDataHandler = null;
        }
    }

	/// <summary>
	/// Shaders are fixed before any component is attached. If an AniData animation controller gets
	/// attached, the name-based fallback at the end is skipped, so a model never gets a second
	/// controller that way.
	/// </summary>
	private void LoadModelAnimationAndTexture (ISARWidget mWidget)
	{
	    ChangeMatrial (mWidget.widgetObject.transform);
        String imgDataStr = "ImgData";
        Boolean isModelAni = false;
            /******************change texture*****************/
        if (mWidget.modelAssetBundle != null) {
            if (mWidget.modelAssetBundle.Contains (imgDataStr) || mWidget.modelAssetBundle.Contains ("AniData")) {
                if (imgDataHandler == null) {
                    imgDataHandler = new ISARImgDataHandler ();
                    imgDataHandler.LoadBundleHandler (mWidget.modelAssetBundle);
                }
                // With ImgData present, an empty ModelImgName puts the material component on the
                // widget root, and a non-empty name puts it on the child with that name.
                if (mWidget.modelAssetBundle.Contains (imgDataStr) && string.IsNullOrEmpty (imgDataHandler.ModelImgName)) {
                    mWidget.widgetObject.AddComponent<ISARChangeMetria> ();
                } else if (mWidget.modelAssetBundle.Contains (imgDataStr) && !string.IsNullOrEmpty (imgDataHandler.ModelImgName)) {
                    GameObject childModelGam = mWidget.widgetObject.transform.FindChild (imgDataHandler.ModelImgName).gameObject;
                    childModelGam.AddComponent<ISARChangeMetria> ();
                }
               
                // The bundle-driven animation controller goes on the child named by ModelAniName;
                // isModelAni records that one was attached.
                if (mWidget.modelAssetBundle.Contains ("AniData") && ! string.IsNullOrEmpty (imgDataHandler.ModelAniName)) {
                    isModelAni = true;
                    GameObject childAniGam = mWidget.widgetObject.transform.FindChild (imgDataHandler.ModelAniName).gameObject;
                    childAniGam.AddComponent<ISARAniController> ();
                }
            }
        }
        if (isModelAni) {
            return;
        }
        // Fallback for models without a bundle-driven controller: e.g. an object named "Dog_HSAni"
        // lowercases to "dog_hsani" and matches. Its Animation then stops auto-playing and gets a
        // controller if it has at least one clip.
        string modelName = mWidget.widgetObject.name;
        modelName = modelName.ToLower ();
            if (modelName.IndexOf ("hsani") >= 0) {
                Animation anim = mWidget.widgetObject.GetComponent<Animation> ();
                if (anim != null) {
                    anim.playAutomatically = false;
                    if (anim.GetClipCount () >= 1) {
                        mWidget.widgetObject.AddComponent<ISARAniController> ();
                    } else {
                    }
                }
            }
	}

	private void ChangeMatrial (Transform transformTemp)
	{
	    ChangeShader (transformTemp.gameObject);
	}
    /// <summary>
    /// Walks every material slot of sprite, mesh, skinned-mesh and particle renderers under go. A
    /// shader that Shader.Find can resolve by its own name is reassigned to the found shader. One
    /// that cannot be resolved is replaced by a per-kind fallback. Shared materials are edited in
    /// place; the per-renderer materials array is consulted only when the shared slot or its shader
    /// is null.
    /// </summary>
    private void ChangeShader(GameObject go)
    {
        // SpriteRenderers are held in a Renderer array because only the material members of the
        // base class are used.
        Renderer []spriteRenderers = go.transform.GetComponentsInChildren<SpriteRenderer>();
        if (spriteRenderers != null)
          {
              UtilDebug.Log("ChangeShader spriteRenderers : " + spriteRenderers.Length);
              for (int i = 0; i < spriteRenderers.Length; i++)
              {
                  for (int j = 0; j < spriteRenderers[i].sharedMaterials.Length; j++)
                  {
                      if(spriteRenderers[i].sharedMaterials[j] != null && spriteRenderers[i].sharedMaterials[j].shader != null)
                      {
                          // For sprites, a material using "Standard" is switched to
                          // Sprites/Default as well, not only one whose shader cannot be found.
                          if (Shader.Find(spriteRenderers[i].sharedMaterials[j].shader.name) == null ||
                              spriteRenderers[i].sharedMaterials[j].shader.name.Equals("Standard"))
                          {
                              spriteRenderers[i].sharedMaterials[j].shader = Shader.Find("Sprites/Default");
                          }
                          else
                          {
                              spriteRenderers[i].sharedMaterials[j].shader = Shader.Find(spriteRenderers[i].sharedMaterials[j].shader.name);
                          }
                      }
                      else if(spriteRenderers[i].materials[j] != null && spriteRenderers[i].materials[j].shader != null)
                      {
                          // This branch only swaps in a fallback; a resolvable shader is left as
                          // it is.
                          if (Shader.Find(spriteRenderers[i].materials[j].shader.name) == null ||
                              spriteRenderers[i].materials[j].shader.name.Equals("Standard"))
                          {
                              spriteRenderers[i].materials[j].shader = Shader.Find("Sprites/Default");
                          }
                      }
                  }
              }
          }
        // For mesh renderers, an unresolvable shader becomes Standard and SetRenderingMode is
        // called with 2, marked as fade; a resolvable one, including Standard itself, is kept.
        MeshRenderer[] meshRenderers = go.transform.GetComponentsInChildren<MeshRenderer>();
        if (meshRenderers != null)
        {
            UtilDebug.Log("ChangeShader meshRenderers : " + meshRenderers.Length);
            for (int i = 0; i < meshRenderers.Length; i++)
            {
                for (int j = 0; j < meshRenderers[i].sharedMaterials.Length; j++)
                {
                    if(meshRenderers[i].sharedMaterials[j] != null && meshRenderers[i].sharedMaterials[j].shader != null)
                    {
                        if (Shader.Find(meshRenderers[i].sharedMaterials[j].shader.name) == null)
                        {
                            meshRenderers[i].sharedMaterials[j].shader = Shader.Find("Standard");
                            SetRenderingMode (meshRenderers [i].sharedMaterials [j],2);//fade
                        }
                        else
                        {
                            meshRenderers[i].sharedMaterials[j].shader = Shader.Find(meshRenderers[i].sharedMaterials[j].shader.name);
                        }
                    }
                    else if(meshRenderers[i].materials[j] != null && meshRenderers[i].materials[j].shader != null)
                    {
                        if (Shader.Find(meshRenderers[i].materials[j].shader.name) == null)
                        {
                            meshRenderers[i].materials[j].shader = Shader.Find("Standard");
                            SetRenderingMode (meshRenderers [i].materials [j],2);//fade
                        }
                    }
                }
            }
        }
        // Skinned meshes follow the same Standard-plus-fade rule as plain meshes.
        SkinnedMeshRenderer[] skinnedMeshRenderers = go.transform.GetComponentsInChildren<SkinnedMeshRenderer>();
        if (skinnedMeshRenderers != null)
        {
            UtilDebug.Log("ChangeShader skinnedMeshRenderers : " + skinnedMeshRenderers.Length);
            for (int i = 0; i < skinnedMeshRenderers.Length; i++)
            {
                for (int j = 0; j < skinnedMeshRenderers[i].sharedMaterials.Length; j++)
                {
                    if (skinnedMeshRenderers[i].sharedMaterials [j] != null && skinnedMeshRenderers [i].sharedMaterials [j].shader != null) {
                        if (Shader.Find (skinnedMeshRenderers [i].sharedMaterials [j].shader.name) == null) {
                            skinnedMeshRenderers [i].sharedMaterials [j].shader = Shader.Find ("Standard");
                            SetRenderingMode (skinnedMeshRenderers [i].sharedMaterials [j],2);//fade
                        } else {
                            skinnedMeshRenderers [i].sharedMaterials [j].shader = Shader.Find (skinnedMeshRenderers [i].sharedMaterials [j].shader.name);
                        }
                    } else if (skinnedMeshRenderers [i].materials [j] != null && skinnedMeshRenderers [i].materials [j].shader != null) {
                        if (Shader.Find (skinnedMeshRenderers [i].materials [j].shader.name) == null) {
                            skinnedMeshRenderers [i].materials [j].shader = Shader.Find ("Standard");
                            SetRenderingMode (skinnedMeshRenderers [i].materials [j],2);//fade
                        }
                    }
                }
            }
        }

        // Particle materials whose shader cannot be found fall back to Mobile/Particles/Additive
        // and get no rendering-mode call.
        ParticleSystemRenderer[] particleRenderers = go.transform.GetComponentsInChildren<ParticleSystemRenderer>();
        if (particleRenderers != null)
        {
            UtilDebug.Log("ChangeShader particleRenderers : " + particleRenderers.Length);
            for (int i = 0; i < particleRenderers.Length; i++)
            {
                for (int j = 0; j < particleRenderers[i].sharedMaterials.Length; j++)
                {
                    if(particleRenderers[i].sharedMaterials[j] != null && particleRenderers[i].sharedMaterials[j].shader != null)
                    {
                        if (Shader.Find(particleRenderers[i].sharedMaterials[j].shader.name) == null)
                        {
                            particleRenderers[i].sharedMaterials[j].shader = Shader.Find("Mobile/Particles/Additive");
                        }
                        else
                        {
                            particleRenderers[i].sharedMaterials[j].shader = Shader.Find(particleRenderers[i].sharedMaterials[j].shader.name);
                        }
                    }
                    else if(particleRenderers[i].materials[j] != null && particleRenderers[i].materials[j].shader != null)
                    {
                        if (Shader.Find(particleRenderers[i].materials[j].shader.name) == null)
                        {
                            particleRenderers[i].materials[j].shader = Shader.Find("Mobile/Particles/Additive");
                        }
                    }
                }
            }
        }

		// Runs after every renderer kind has been processed, so particle scaling sees the final
		// shaders.
		FingerUtils.SetParticleSystemScale (go, widget.widgetObject, true);
    }

    private void SetRenderingMode(Material m,int modeIndex)
    {
    }
    /// <summary>
    /// isPause is true when pausing and false when resuming. For video, pausing while PLAYING
    /// records PLAYING in mOldState and pauses. Pausing while PAUSED records PAUSED, so a
    /// user-paused video stays paused on resume. Resuming a PAUSED video restarts it only if
    /// mOldState is PLAYING. NOT_READY and READY forward the flag to ISARVideoPauseApplication, and
    /// resuming from READY with auto_play also starts playback.
    /// </summary>
    public void PauseSound(bool isPause)
    {
        if (widget.widgetType == Widget_Type.VIDEO)
        {
            ISARVideoPlayer player = widget.widgetObject.GetComponent<ISARVideoPlayer>();
            if (player)
            {
                MoviePlayHelper.MediaPlayState status = player.CurrentState;
                switch (status)
                {
                    case MoviePlayHelper.MediaPlayState.PAUSED:
                        if (isPause)
                        {
                            player.mOldState = MoviePlayHelper.MediaPlayState.PAUSED;
                        }
                        else
                        {
                            if (player.mOldState == MoviePlayHelper.MediaPlayState.PLAYING && player.MyVideoPlayer != null)
                            {
                                // Playback resumes from the player's current position instead of
                                // the start.
                                player.MyVideoPlayer.PlayVideo(false,player.MyVideoPlayer.GetCurrentPlayPosition());
                            }
                        }
                        break;
                    case MoviePlayHelper.MediaPlayState.PLAYING:
                        if (isPause && player.MyVideoPlayer != null)
                        {
                            player.mOldState = MoviePlayHelper.MediaPlayState.PLAYING;
                            player.MyVideoPlayer.PauseVideo();
                        }
                        break;
                    case MoviePlayHelper.MediaPlayState.NOT_READY:
                    case MoviePlayHelper.MediaPlayState.READY:
                        if (isPause)
                        {
                            if (player.MyVideoPlayer != null)
                            {
                                player.MyVideoPlayer.ISARVideoPauseApplication(true);
                            }
                        }
                        else
                        {
                            if (player.MyVideoPlayer != null)
                            {
                                player.MyVideoPlayer.ISARVideoPauseApplication(false);
                                if (status == MoviePlayHelper.MediaPlayState.READY && player.auto_play) {
                                   player.MyVideoPlayer.PlayVideo (false, player.MyVideoPlayer.GetCurrentPlayPosition ());
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        else if (widget.widgetType == Widget_Type.MUSIC)
        {
            // Music: a pause records PLAYING in oldPlayStatus only if the track was playing, and a
            // resume replays only when that record is PLAYING.
            ISARMusicPlayer player = widget.widgetObject.GetComponent<ISARMusicPlayer>();
            if (player)
            {
                if (!isPause)
                {
                    if (player.oldPlayStatus == MusicPlayStatus.PLAYING)
                    {
                        player.Play();
                        // Resetting the record after replaying means a second resume in a row does
                        // not restart the track.
                        player.oldPlayStatus = MusicPlayStatus.PAUSED;
                    }
                }
                else
                {
                    if (player.playStatus == MusicPlayStatus.PLAYING)
                    {
                        player.oldPlayStatus = MusicPlayStatus.PLAYING;
                        player.Pause();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Touches are ignored while disappear animations run. Most widget types defer to
    /// CustomTouchAction. Alpha videos send their action data to the platform, while other videos
    /// go to VideoTouchAction with the double-tap flag.
    /// </summary>
    public override void WidgetIsBeTouch (bool doubleTap)
	{
        if (isDisappearAnimationsPlaying) {
            return;
        }

        switch (widget.widgetType) {
            case Widget_Type.IMAGE:

                CustomTouchAction ();

                break;
            case Widget_Type.GIFIMAGE:

                CustomTouchAction ();

                break;
            case Widget_Type.VIDEO:
                if (widget.isAlphaVideo) {
                    StartCoroutine(ActiveTouchAction(widget.widgetActionData.ToJson()));
                }
                else {
                    VideoTouchAction (doubleTap);
                }

                break;
            case Widget_Type.MUSIC:

                MusicTouchAction ();

                break;
            case Widget_Type.PICTURE:
                CustomTouchAction ();

                break;
            case Widget_Type.CUSTOM_SHAPE:
                CustomTouchAction ();
                break;
            case Widget_Type.CUSTOM:
                CustomTouchAction ();
                break;
            case Widget_Type.MODEL:
                CustomTouchAction ();

                break;
            // A red packet widget gets a GameController if it lacks one, and its data is loaded on
            // touch only while isLoadOk is still false.
            case Widget_Type.REDPACKET:
                GameController gameRedpacket = widget.widgetObject.GetComponent<GameController> ();
			if (gameRedpacket == null) {
				gameRedpacket = widget.widgetObject.AddComponent<GameController> ();
			}
			if (gameRedpacket && !gameRedpacket.isLoadOk) {
				gameRedpacket.LoadRedPacketData (widget.widgetAllData);
			}
                break;
            case Widget_Type.TEXTCONTROL:
                CustomTouchAction();
                break;
        }

    }

    private void CustomVideoTouchAction(bool doubleTap)
    {
    }

	/// <summary>
	/// Several action types are deliberate no-ops here. The ones that act either call the theme
	/// manager directly or send widgetActionData as JSON through ActiveTouchAction.
	/// </summary>
	private void CustomTouchAction ()
	{
		switch (widget.widgetActionType) {
		case ActionType.VIDEO:
			break;
		case ActionType.THREE_D:

			break;
		case ActionType.MUSIC:

			break;
		case ActionType.PICTURE:

			break;
		case ActionType.TEXT:

			break;
		case ActionType.TRIGGER:
            this.TriggerAction ();
			break;
		case ActionType.GRAPH:
			break;
		case ActionType.LINE:

			break;
		case ActionType.JUMP_PAGE:
			
			// Jumps only when page_index is present, the theme manager instance exists and the id
			// is non-null.
			IDictionary dataRes = widget.widgetActionData.EnsureDictionary();
			if (dataRes.Contains("page_index")) {
				string pageId = (string)widget.widgetActionData ["page_index"];
				if(ISARThemeDerivedManager.Instance && pageId != null){
					ISARThemeDerivedManager.Instance.JumpToPageWithPageID(pageId,false);
				}
			}
			break;
		case ActionType.CALL:
		case ActionType.LINK:
		case ActionType.GEO:
		case ActionType.EXPAND:
		case ActionType.ALBUM:
		case ActionType.APP_DOWNLOAD:
	        case ActionType.VIDEO_EXT:

                // When "type" is missing, the numeric action type is written into widgetActionData
                // itself, so the platform can tell these actions apart. The added key stays for
                // later touches.
                IDictionary widget_action_data_dictionary_type1 = widget.widgetActionData.EnsureDictionary();
                if (!widget_action_data_dictionary_type1.Contains("type"))
                {
                    widget.widgetActionData["type"] = (int)widget.widgetActionType;
                }
                StartCoroutine(ActiveTouchAction(widget.widgetActionData.ToJson()));
                break;

        case ActionType.NOWDIGETS_ACTION:
				int type = (int)ActionType.NOWDIGETS_ACTION;

				// Builds a fixed payload with an empty url and only the numeric action type,
				// ignoring widgetActionData.
				String strTemp = "{\"url\": \"\", \"type\": " + type + "}";
                StartCoroutine(ActiveTouchAction(strTemp));
                break;
            case ActionType.WATCH_COMPONENT:
                break;
            case ActionType.TEXTURE_CHANGE:
                // Cycles through select_materials on each touch: e.g. with 3 entries and
                // triggerActionIndex 4, entry 4 % 3 = 1 is applied. The index advances only when
                // the theme manager exists and an entry was applied.
                IDictionary widget_action_data_dictionary = widget.widgetActionData.EnsureDictionary();
                if (widget_action_data_dictionary.Contains("widget_id") 
                    && widget_action_data_dictionary.Contains("select_materials")){
                    string widget_id = (string)widget.widgetActionData["widget_id"];
                    JsonData select_materials = widget.widgetActionData["select_materials"];
                    if (select_materials != null && select_materials.IsArray && select_materials.Count > 0)
                    {
                        JsonData eachJsonData = select_materials[widget.triggerActionIndex % select_materials.Count];
                        if (eachJsonData != null)
                        {
                            if (ISARThemeDerivedManager.Instance)
                            {
                                ISARThemeDerivedManager.Instance.ProcessModelTextureChangeActionWith(widget_id, eachJsonData);
                                widget.triggerActionIndex += 1;
                            }
                        }
                    }
                }
                break;
            case ActionType.PLAY_ANIMATION:
                // Uses the same modulo cycling as TEXTURE_CHANGE, but here each array entry is an
                // int animation index. looptype defaults to 0 when absent.
                IDictionary widget_action_data_dictionary2 = widget.widgetActionData.EnsureDictionary();
                if (widget_action_data_dictionary2.Contains("widget_id")
                    && widget_action_data_dictionary2.Contains ("select_animations"))
                {
                    string animation_widget_id = (string)widget.widgetActionData["widget_id"];
                    JsonData select_animations = widget.widgetActionData["select_animations"];
                    if (select_animations != null && select_animations.IsArray && select_animations.Count > 0)
                    {
                        int animation_index = (int)select_animations[widget.triggerActionIndex % select_animations.Count ];
                        int loop_type = 0;
                        if (widget_action_data_dictionary2.Contains ("looptype")) {
                           
                            loop_type = (int)widget.widgetActionData ["looptype"];
                        }
                        if (ISARThemeDerivedManager.Instance)
                        {
                           
                            ISARThemeDerivedManager.Instance.ProcessModelAnimationActionWith(animation_widget_id, animation_index, loop_type);
                            widget.triggerActionIndex += 1;
                        }
                    }
                }
                break;

        case ActionType.LOOK_NEAR:
                StartCoroutine(ActiveTouchAction(widget.widgetActionData.ToJson()));
                break;
            case ActionType.FORM_CONTENT:
                // Builds a relative form URL from the theme topic id, the id of the current page,
                // this widget's id and form_way=2. It is stored as form_url in widgetActionData
                // before the whole object is sent.
                String url = "/html/h5_form.html?topic_id=" + MyISARUnity.themeTopicID + "&page_id=" + ISARThemeDerivedManager.Instance.GetPageIDWithPageIndex(ISARThemeDerivedManager.Instance.currentPage )+ "&widget_id=" + widget.widgetID + "&form_way=2";
                widget.widgetActionData["form_url"] = url;
                StartCoroutine(ActiveTouchAction(widget.widgetActionData.ToJson()));
                break;
            case ActionType.SHARE_ACTION:
                StartCoroutine(ActiveTouchAction(widget.widgetActionData.ToJson()));
                break;
            case ActionType.Custom_ACTION:
                StartCoroutine(ActiveTouchAction(widget.widgetActionData.ToJson()));
                break;
            default:
			break;
		}
	}
    /// <summary>
    /// Every platform-bound action waits 0.5 seconds before ActiveISARTouchAction receives the
    /// JSON; as a coroutine, it does not block the caller.
    /// </summary>
    private IEnumerator  ActiveTouchAction(String jsonString)
    {
        yield return new WaitForSeconds(0.5f);
        UnityToPlatform.ActiveISARTouchAction (jsonString);
    }
    public override void WidgetInstantiated ()
    {
	}

	/// <summary>
	/// Runs after the base auto-play handling. A red packet loads its data immediately and has its
	/// MouseClick and MeshCollider components removed from the widget object; unlike the touch
	/// path, there is no isLoadOk check here.
	/// </summary>
	public override void ProcessAutoPlayWidget ()
	{
        base.ProcessAutoPlayWidget ();
        if (widget.widgetType == Widget_Type.REDPACKET) {
            GameController gameRedpacket = widget.widgetObject.GetComponent<GameController> ();
            if (gameRedpacket == null) {
                gameRedpacket = widget.widgetObject.AddComponent<GameController> ();
            }
            if (gameRedpacket) {
                gameRedpacket.LoadRedPacketData (widget.widgetAllData);
                MouseClick mouse = widget.widgetObject.GetComponent<MouseClick> ();
                if (mouse != null) {
                    mouse.enabled = false;
                    GameObject.Destroy (mouse);
                }
                MeshCollider mc = widget.widgetObject.GetComponent<MeshCollider>();
                if (mc != null){
                    GameObject.Destroy(mc);
                }
            }
        }else if (widget.widgetType == Widget_Type.MODEL) {
            // For models, select_animation gives an int index played with the widget's loopType.
            // select_material is an object mapping material names to texture names, and each pair
            // is applied in turn.
            IDictionary widget_all_data_dictionary = widget.widgetAllData.EnsureDictionary ();
            if (widget_all_data_dictionary != null)
            {
                //Animation
                if (widget_all_data_dictionary.Contains ("select_animation")) {
                    int indexAni = (int)widget.widgetAllData ["select_animation"];
                    Play3DModelAnimation (indexAni, widget.loopType);
                }
                //Texture
                if (widget_all_data_dictionary.Contains ("select_material")) {
                    JsonData metrialJson = (JsonData)widget_all_data_dictionary ["select_material"];

                    IDictionary metrialDictionary = metrialJson.EnsureDictionary();
                    IDictionaryEnumerator enumerator = metrialDictionary.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        DictionaryEntry entry = enumerator.Entry;
                        string materialName = (string)entry.Key;
                        string textureName = entry.Value.ToString();
                        Change3DModelTexture (materialName, textureName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the first ISARAniController found on the widget object or its children. It does nothing
    /// when LoadModelAnimationAndTexture attached none.
    /// </summary>
    public void Play3DModelAnimation(int index,int type)
    {
        ISARAniController aniController = widget.widgetObject.transform.GetComponentInChildren<ISARAniController>();
        if (aniController) {
           
            aniController.PlayAni (index,type);
        }
    }
    /// <summary>
    /// Does nothing without an ISARChangeMetria. Otherwise it passes the shared imgDataHandler,
    /// which may be null once DestroyWidgetData has run.
    /// </summary>
    public void Change3DModelTexture(string materialName,string textureName)
    {
        ISARChangeMetria changeController = widget.widgetObject.transform.GetComponentInChildren<ISARChangeMetria>();
        if (changeController)
        {
            changeController.ChangeMaterialImg (materialName, textureName, imgDataHandler);
        }
    }
}
