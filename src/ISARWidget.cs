/*
 * Turns one widget's JSON description into layout values (position, rotation, scale, colours,
 * playback and loop flags) and fetches whatever its media type needs, keeping the resulting
 * prefab, texture or local file path on this object for the theme code to use. LoadWidgetData is
 * the coroutine that must run first: it fills the fields, reads from the page asset bundle or
 * downloads and caches files locally, reports any failure through checkLoadError, builds the
 * enter, exit and trigger animations, and then fires widgetLoadedCompletedHandle.
 * ReloadWidgetObject later uses the stored type, resourceURL, lightType and modelObject to pick a
 * fresh widgetObject without parsing again, then fires widgetReloadCompleted. DestoryAllWidgetData
 * invokes destroyWidgetData and drops the parsed JSON and animation lists. Loading reads shared
 * state from ISARThemeDerivedManager.Instance and the static MyISARUnity theme sizes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 加载资源
/// 播放动作
/// </summary>
public class ISARWidget
{
    /// <summary>
    /// The GameObject the widget is shown with. For IMAGE, CUSTOM, CUSTOM_SHAPE, TEXTCONTROL, GIF,
    /// VIDEO, MUSIC and REDPACKET it is a prefab taken from ISARThemeDerivedManager. For MODEL it
    /// is a prefab from the model bundle, for SEQUENCE and the watch dialog a Resources prefab, and
    /// for LIGHT and PARTICLE a GameObject created here. ReloadWidgetObject reassigns it.
    /// </summary>
    public GameObject widgetObject;
    /// <summary>
    /// Set only after a successful MODEL load. ReloadWidgetObject then reuses this prefab instead
    /// of fetching the bundle again.
    /// </summary>
    public GameObject modelObject;

    /// <summary>
    /// Filled from action.type when present. For IMAGE and GIF data without one it comes from the
    /// top-level "type". A CUSTOM widget with no_animation set to 1 forces it to NOWDIGETS_ACTION.
    /// </summary>
    public ActionType widgetActionType = ActionType.NONE;				//widget是否增加行为动作（如进入链接或者AR内容展示）
    public Vector3 widgetPosition = Vector3.zero;
    /// <summary>
    /// Ends as (width, 1, height) in theme units for flat widgets and (1,1,1) for MODEL, whose size
    /// is folded into widgetScaleStart. It becomes (0,0,0) when the model file name has a rejected
    /// extension.
    /// </summary>
    public Vector3 widgetScale = Vector3.one;							//widget缩放动画比例
    public Vector3 widgetRotate = Vector3.zero;							//widget旋转动作比例
    /// <summary>
    /// For MODEL this ends as the JSON "scale" times the converted model width, or just the width
    /// when "scale" is absent, because it starts at one.
    /// </summary>
    public Vector3 widgetScaleStart = Vector3.one;						//Model缩放动画比例缩放动作比例

    public Vector3 widgetScaleStartParticle = Vector3.one;				//Particle初始缩放动作比例缩放动作比例

    public bool isInitMusic = false;									//标记是否加载过Music资源

    /// <summary>
    /// Unloaded with true before a new MODEL download. It is unloaded with false at the end of load
    /// and reload, which releases the bundle but keeps the prefab already loaded from it.
    /// </summary>
    public AssetBundle modelAssetBundle;								//和model相关的assetBundle

    public Widget_Type widgetType;										//widget类型
    /// <summary>
    /// Starts as the MyISARUnity.ResourceURLLocal result for the widget's md5. After a remote
    /// image, video or music download it is replaced by the local save path, so later readers get
    /// the cached file.
    /// </summary>
    public string resourceURL;											//Widget资源地址

    /// <summary>
    /// Holds the raw video_thumbnail_md5 value, not a resolved URL. It is set only for non-autoplay
    /// videos and is null otherwise.
    /// </summary>
    public string resourceURLVideoFirstFrame;						    //Video Widget 第一帧缩略图地址

    /// <summary>
    /// Offsets converted from theme-image pixels into AR units. JSON y and z are swapped when read,
    /// so offset_y becomes z and offset_z becomes y.
    /// </summary>
    public Vector3 widgetRootPosition = Vector3.zero;					//Widget页面的位置坐标
    public Vector3 widgetRootRotate = Vector3.zero;						//Widget页面的旋转角度
    public Vector3 widgetRootScale = Vector3.one;						//Widget页面缩放比例

    /// <summary>
    /// Only the rgb parts come from "color" and "colorEnd". Alpha comes from "opacity" and stays 1
    /// when that key is missing.
    /// </summary>
    public Color widgetStartColor = Color.white;						//Widget开始出现的颜色（具体需要出现的widget自身使用，如果是3d模型则载入材质）
    public Color widgetEndColor = Color.white;							//Widget结束时的颜色（具体需要出现的widget自身使用，如果是3d模型则载入材质）

    public Texture2D widgetTexture;										//Widget对应的贴图如果image/gif/3d模型时可以使用
    public Texture2D widgetTextureVideoFirstFrame;					    //Widget对应的Video的第一帧缩略图

    public FastTexture2D fastWidgetTexture;

    public bool isContainsBumpedTexture;								//是否包含法线贴图
    public Texture2D widgetBumpedTexture;								//Widget所对应法线贴图(如果有)

    /// <summary>
    /// Filled from "appears", or from a single "defaultAppears" object. Groups whose triggered_by
    /// array is non-empty are left out.
    /// </summary>
    public List<WidgetGroupAnimation> widgetAnimations = new List<WidgetGroupAnimation>();		//进场动画集合
    public List<WidgetGroupAnimation> widgetDisappearAniamtions = new List<WidgetGroupAnimation>();
  
    public Vector3 widgetPositionStart;									//Widget所对应的坐标值(进场)
    public Vector3 widgetPositionEnd;									//Widget所对应的坐标值(结束)
    public Vector3 widgetScaleEnd;										//Widget缩放动作比例(结束)
    public Vector3 widgetRotationStart;									//Widget开始时的角度
    public Vector3 widgetRotationEnd;									//Widget结束时的角度

    /// <summary>
    /// Copied from "widget_id" at the start of LoadWidgetData.
    /// </summary>
    public string widgetID;

    /// <summary>
    /// Set to true by LoadWatchDialog.
    /// </summary>
    public bool isInitialized;											//标记是否初始化
    public bool isInitializing;											//标记是否正在初始化
    /// <summary>
    /// Built only for TRIGGER actions that have a non-empty "triggers" array. Otherwise it keeps
    /// its previous value, null after a first load, which is why DestoryAllWidgetData checks it
    /// before clearing.
    /// </summary>
    public List<TriggerAction> widgetTriggerArray;						//触发器集合
    public int triggerActionIndex;										//触发器角标(根据触发器进度来判断)

    /// <summary>
    /// Kept so that ProcessWidgetTriggerActionData and ReloadWidgetObject can read "action" and
    /// "model_file_md5" again after loading. DestoryAllWidgetData sets it to null.
    /// </summary>
    public JsonData widgetAllData;										//Widget所有Data
    public JsonData widgetActionData;									//Widget的Action数据

    /// <summary>
    /// Read from "auto_play" as an int (any nonzero value is true) or as a bool, and false when the
    /// key is missing. It also decides whether a video thumbnail is kept, whether a red packet
    /// texture is loaded, and whether album carousel images are pre-cached.
    /// </summary>
    public bool autoPlay;												//是否自动播放

    public bool playback;												//是否重复播放，已经无用(已经有loopType进行判断)
    /// <summary>
    /// Copied from the required "single_page" flag of MUSIC data.
    /// </summary>
    public bool continuePlay = false;									//是否重复播放持续播放【Music类型的widget】

    /// <summary>
    /// Defaults to 0.4. MODEL data may override it with light.intensity, and LIGHT data must supply
    /// "intensity".
    /// </summary>
    public float lightIntensity = 0.4f;

    /// <summary>
    /// Set to 1 or 0 from "repeat", then overwritten by "looptype" when present, because that key
    /// is read afterwards.
    /// </summary>
    public int loopType;												//widget循环类型
    /// <summary>
    /// Cast straight to UnityEngine.LightType when the Light component is built, in both load and
    /// reload.
    /// </summary>
    public int lightType;												//灯光类型如果属于光影

    /// <summary>
    /// Set to true when the data has neither "appears" nor "defaultAppears", or when any loaded
    /// enter group has a negative startTime. It is never reset to false here.
    /// </summary>
    public bool isTriggerWidget;										//是否是触发器对应的widget

    public bool isLoaded;												//是否已经点击到主页，如果切换主页后，通过此参数设置Meta点投影

    /// <summary>
    /// True when the data has "alpha_md5". Load and reload then pick TransparentVideoObject instead
    /// of VideoWidgetObject.
    /// </summary>
    public bool isAlphaVideo;
    /// <summary>
    /// Local path or URL of the alpha-channel video, filled in the second pass of the video
    /// download loop.
    /// </summary>
    public string alphaVideoURL;

    /// <summary>
    /// Set from "no_animation" == 1 for CUSTOM widgets only.
    /// </summary>
    public bool isNoWidgets;											//是否是没有widget（用以播放动画或者展示欢迎界面）

    /// <summary>
    /// Holds the MODEL bundle request only while LoadWidgetData waits on it, then is disposed and
    /// set to null.
    /// </summary>
    public WWW modelRequest;

    /// <summary>
    /// Set to true by checkLoadError for any non-empty error and never reset in this class.
    /// </summary>
    public bool isLoadErrorWidget;

    /// <summary>
    /// 添加Widget所有Widget资源都添加完成后回掉
    /// </summary>
    public WidgetLoadedCompleted widgetLoadedCompletedHandle;
    /// <summary>
    /// Invoked once at the very end of LoadWidgetData, after checkLoadError, so it also fires for
    /// widgets whose resource failed to load.
    /// </summary>
    public delegate void WidgetLoadedCompleted(ISARWidget widget);

    /// <summary>
    /// Invoked at the end of ReloadWidgetObject, once the new widgetObject is chosen.
    /// </summary>
    public WidgetReloadCompleted widgetReloadCompleted;

    public delegate void WidgetReloadCompleted(ISARWidget widget);

    /// <summary>
    /// Invoked first in DestoryAllWidgetData, while widgetAllData and the animation lists are still
    /// set.
    /// </summary>
    public DestroyWidgetData destroyWidgetData;

    public delegate void DestroyWidgetData();

    /// <summary>
    /// Receives the url of a FastTexture2D that finished without loading, from
    /// AsyncLoadTextureFinished.
    /// </summary>
    public IOSTextureLoadFailed iOSTextureLoadFailedHander;

    public delegate void IOSTextureLoadFailed(string url);

    /// <summary>
    /// Coroutine that parses one widget entry and loads its resource; it yields Unity WWW and
    /// AssetBundle requests, so it has to be driven by a MonoBehaviour. pageAssetBundle may be
    /// null, in which case every texture comes from its URL. Order matters: widgetAllData is stored
    /// first, layout fields are filled, the type-specific switch loads the resource, checkLoadError
    /// runs once, then animations, triggers and album images are handled, and the completion
    /// handler fires last.
    /// </summary>
    public IEnumerator LoadWidgetData(JsonData widgetData, AssetBundle pageAssetBundle)
    {
        // Stored before anything else because ProcessWidgetTriggerActionData, called near the end,
        // reads "action" from this field.
        widgetAllData = widgetData;
        //id
        var widgetDataDic = widgetData as IDictionary;
        // "widget_id" and "media_type" are read without a Contains check, so every widget entry
        // must carry both.
        widgetID = (string) widgetData["widget_id"];
        //获取类型
        widgetType = (Widget_Type) (int) widgetData["media_type"];
        // PICTURE is folded into IMAGE, so every later branch only needs to test IMAGE.
        if (widgetType == Widget_Type.PICTURE)
        {
            widgetType = Widget_Type.IMAGE;
        }

        //action
        bool hasActiontype = false;
        // hasActiontype records whether action.type was found, so the fallback below only runs for
        // data without it.
        if (widgetDataDic.Contains("action"))
        {
            JsonData widgetAction = widgetData["action"];
            if (widgetAction != null)
            {
                widgetActionData = widgetAction;
                IDictionary widgetActionDataDic = widgetAction as IDictionary;
                if (widgetActionDataDic.Contains("type"))
                {
                    hasActiontype = true;
                    widgetActionType = (ActionType) (int) widgetAction["type"];
                }
            }
        }

        //0172版本data如果没有action属性，则从type中读取图片或者GIF展示行为
        if (!hasActiontype)
        {
            // For IMAGE and GIF data with no action type, the top-level "type" value is taken as
            // the action type.
            if (widgetType == Widget_Type.IMAGE || widgetType == Widget_Type.GIFIMAGE)
            {
                widgetActionType = (ActionType) (int) widgetData["type"];
            }
        }


        //红包图片
        if (widgetType == Widget_Type.IMAGE)
        {
            // An IMAGE whose top-level "type" equals ActionType.REDPACKET is switched to the
            // REDPACKET widget type, so the switch below takes the red packet branch. This runs
            // after the fallback above, so such an image also gets REDPACKET as its action type
            // when no action.type exists.
            if (widgetDataDic.Contains("type"))
            {
                int realType = (int) widgetData["type"];
                if (realType == (int) ActionType.REDPACKET)
                {
                    widgetType = Widget_Type.REDPACKET;
                }
            }
        }

        //****************位置信息处理
        double o_x = (double)widgetData["offset_x"];
        // The JSON y and z offsets are read crosswise: offset_y goes to o_z and offset_z goes to
        // o_y, turning the page's 2D coordinates into Unity's ground plane.
        double o_z = (double)widgetData["offset_y"];
        double o_y = (double)widgetData["offset_z"];
        UtilDebug.Log("o_x add 20 : " + o_x + " =o_z= " + o_z + " == " + o_y);

        //宽高信息
        double o_w = (double)widgetData["width"];
        // Width and height are required keys, in the same pixel space as the offsets.
        double o_h = (double)widgetData["height"];

        //位置信息
        Vector2 imageSize = MyISARUnity.themeImageSize;
        // Each offset is scaled from theme-image pixels to AR units and multiplied by 10. For
        // example, o_x = 200, arSize.x = 1 and imageSize.x = 1000 give r_x = 200 * 1 * 10 / 1000 =
        // 2. The vertical r_y uses the x sizes.
        Vector2 arSize = MyISARUnity.arThemeSize;
        float r_x = (float)(o_x * arSize.x * 10) / imageSize.x;
        float r_z = (float)(o_z * arSize.y * 10) / imageSize.y;
        float r_y = (float)(o_y * arSize.x * 10) / imageSize.x;
        widgetRootPosition = new Vector3(r_x, r_y, r_z);
        //如果是3D模型则进行缩放变化
        if (widgetType == Widget_Type.MODEL)
        {
            // Models subtract 21 from the width and scale it without the factor of 10, then use
            // that one value on all three axes. For example, o_w = 121, arSize.x = 1 and
            // imageSize.x = 1000 give (121 - 21) * 1 / 1000 = 0.1, so widgetScale = (0.1, 0.1,
            // 0.1).
            o_w = (o_w - 21) * arSize.x / imageSize.x;
            o_h = (o_h - 21) * arSize.y / imageSize.y;
            widgetScale = new Vector3((float)o_w, (float)o_w, (float)o_w);
        }
        else
        {
            // Flat widgets keep their aspect ratio on the XZ plane with a y scale of 1. For
            // example, 500 x 250 pixels with arSize (1,1) and imageSize (1000,1000) give (0.5, 1,
            // 0.25).
            o_w = o_w * arSize.x / imageSize.x;
            o_h = o_h * arSize.y / imageSize.y;
            widgetScale = new Vector3((float)o_w, 1, (float)o_h);
        }
        //缩放比例信息
        if (widgetDataDic.Contains("scale") && widgetType == Widget_Type.MODEL)
            widgetScaleStart = new Vector3((float)(double)widgetData["scale"], (float)(double)widgetData["scale"], (float)(double)widgetData["scale"]);

        //如果是模型文件
        if (widgetType == Widget_Type.MODEL)
        {
            // The model's size is folded into widgetScaleStart and widgetScale is reset to one.
            // For example, scale 2 with widgetScale.x 0.1 gives a widgetScaleStart of (0.2, 0.2,
            // 0.2).
            widgetScaleStart *= widgetScale.x; //再进行缩放
            widgetScale = new Vector3(1f, 1f, 1f);
        }
        //旋转角度信息
        int rotate_x = (int)widgetData["rotate_x"];
        // Rotations are read as ints with the same y/z swap as the offsets, so rotate_y becomes
        // the z angle.
        int rotate_z = (int)widgetData["rotate_y"];
        int rotate_y = (int)widgetData["rotate_z"];
        //颜色信息
        if (widgetDataDic.Contains("color"))
        {
            // convertColor returns white for an empty or unparsable string, so a bad "color" value
            // leaves the rgb parts white instead of throwing.
            Color c = convertColor((string)widgetData["color"]);
            widgetStartColor.r = c.r;
            widgetStartColor.g = c.g;
            widgetStartColor.b = c.b;
        }
        if (widgetDataDic.Contains("colorEnd"))
        {
            Color c = convertColor((string)widgetData["colorEnd"]);
            widgetEndColor.r = c.r;
            widgetEndColor.g = c.g;
            widgetEndColor.b = c.b;
        }
        if (widgetDataDic.Contains("opacity"))
        {
            // One opacity value is applied to both the start and end alpha.
            widgetStartColor.a = (float)(double)widgetData["opacity"];
            widgetEndColor.a = (float)(double)widgetData["opacity"];
        }
        widgetRootRotate = new Vector3(rotate_x, rotate_y, rotate_z);
        if (widgetDataDic.Contains("auto_play"))
        {
            // auto_play may arrive as an int or a bool. The last branch casts to bool as well, so
            // other JSON kinds are treated like a bool.
            if (widgetData["auto_play"].IsInt)
            {
                int auto_play = (int)widgetData["auto_play"];
                autoPlay = auto_play == 0 ? false : true;
            }
            else if (widgetData["auto_play"].IsBoolean)
            {
                autoPlay = (bool)widgetData["auto_play"];

            }
            else
            {
                autoPlay = (bool)widgetData["auto_play"];
            }
        }
        if (widgetDataDic.Contains("repeat"))
        {
            // "repeat" maps to loopType 1 (true) or 0 (false). A "looptype" key read next takes
            // precedence.
            playback = (bool)widgetData["repeat"];
            if (playback)
            {
                loopType = 1;
            }
            else
            {
                loopType = 0;
            }
        }
        if (widgetDataDic.Contains("looptype"))
        {
            loopType = (int)widgetData["looptype"];     //根据loopType来进行播放次数
        }


        //****************资源加载处理
        string loadError = string.Empty;

        //根据不同类型进行资源加载
        switch (widgetType)
        {
            // Each branch below sets loadError to the WWW error on failure and to empty on
            // success. checkLoadError reads it once after the switch. Widget types with no case
            // here leave widgetObject unset.
            case Widget_Type.IMAGE:
                if (ISARThemeDerivedManager.Instance)
                {
                    widgetObject = ISARThemeDerivedManager.Instance.mImageWidgetObject;
                }

                // Watch-component images stop here with the image prefab set and no texture
                // loaded.
                if (widgetActionType == ActionType.WATCH_COMPONENT)
                {
                    //手表提示框让其自动加载
                    break;
                }

                string resourceMD5 = (string)widgetData["md5"];
                // For an album image, the first carousel entry's md5, when present, replaces the
                // widget's own md5, so the first album photo becomes the widget texture.
                if(widgetType == Widget_Type.IMAGE && widgetActionType == ActionType.ALBUM &&widgetActionData != null){
                    IDictionary actionDic = widgetActionData as IDictionary;
                    if(actionDic.Contains("carousel")){
                        JsonData jdArray = widgetActionData["carousel"];
                        if(jdArray != null && jdArray.IsArray && jdArray.Count >0){
                            JsonData carouse = jdArray[0];
                            if (carouse != null)
                            {
                                IDictionary carouseDic = carouse as IDictionary;
                                if (carouseDic.Contains("md5"))
                                {
                                    resourceMD5 = (string)carouse["md5"];
                                }
                            }
                        }
                    }
                }

                // The page bundle is tried first, keyed by the md5 string. Only when that asset is
                // missing is the file loaded from its URL.
                if (resourceMD5 != null && pageAssetBundle != null && pageAssetBundle.Contains(resourceMD5))
                {
                    AssetBundleRequest asyncAssetRequest = pageAssetBundle.LoadAssetAsync(resourceMD5, typeof(Texture2D));
                    yield return asyncAssetRequest;
                    widgetTexture = (Texture2D) asyncAssetRequest.asset;
                }
                else
                {
                    // On a successful remote download the texture is also written to the local
                    // save path, and resourceURL is switched to that path for later readers.
                    resourceURL = MyISARUnity.ResourceURLLocal(resourceMD5);
                    WWW imageRequest = new WWW(resourceURL);
                    yield return imageRequest;
                    if (imageRequest.error == null)
                    {
                        widgetTexture = imageRequest.texture;

                        if (MyISARUnity.URLIsRemote(resourceURL))
                        {
                            resourceURL = MyISARUnity.GetResourceSavePath(resourceMD5, resourceURL);
                            MyISARUnity.WriteTextureToFile(widgetTexture, resourceURL);
                        }
                        loadError = string.Empty;
                    }
                    else
                    {
                        loadError = imageRequest.error;
                    }
                    // The WWW is disposed on both success and failure. The texture already taken
                    // from it stays in widgetTexture.
                    imageRequest.Dispose();
                    imageRequest = null;
                }
                break;
            case Widget_Type.GIFIMAGE:
                // GIFs are never decoded here; the bytes are only downloaded and saved when the
                // URL is remote. Afterwards resourceURL points at the local copy, or at the
                // already-local URL.
                string md5 = (string)widgetData["md5"];
                widgetObject = ISARThemeDerivedManager.Instance.GifWidgetObject;
                resourceURL = MyISARUnity.ResourceURLLocal(md5);
                if (MyISARUnity.URLIsRemote(resourceURL))
                {
                    WWW gifRequest = new WWW(resourceURL);
                    yield return gifRequest;
                    if (gifRequest.error == null)
                    {
                        resourceURL = MyISARUnity.GetResourceSavePath(md5, resourceURL);
                        byte[] gifData = gifRequest.bytes;
                        MyISARUnity.WriteDataToFile(resourceURL,gifData);
                        gifData = null;
                        loadError = string.Empty;
                    }
                    else
                    {
                        loadError = gifRequest.error;
                    }
                    gifRequest.Dispose();
                    gifRequest = null;

                }
                break;

            case Widget_Type.VIDEO:
                // The main md5 names the colour video. For alpha videos it is the background and
                // "alpha_md5" supplies the alpha channel.
                string videoMd5 = (string)widgetData["md5"];//视频的MD5值(如果是Alpha的话代表的是背景)
                resourceURL = MyISARUnity.ResourceURLLocal(videoMd5);
                //Widget的第一帧缩略图
                if(widgetDataDic.Contains("video_thumbnail_md5") && !autoPlay){
                    resourceURLVideoFirstFrame = (string)widgetData["video_thumbnail_md5"];
                }else{
                    resourceURLVideoFirstFrame = null;
                }

                if (widgetDataDic.Contains("alpha_md5"))
                {
                    //Alpha通道的视频
                    isAlphaVideo = true;
                    string alpha_url = (string)widgetData["alpha_md5"];       //视频的Alpha通道,如果没有Alpha通道则不显示
                    string alpha_md5 = alpha_url;
                    // alpha_md5 may already be a remote URL. If not, it is resolved through
                    // ResourceURLLocal like the main md5, while the raw value is kept in alpha_md5
                    // for naming the saved file.
                    if (!MyISARUnity.URLIsRemote(alpha_url))
                    {
                        alpha_url = MyISARUnity.ResourceURLLocal(alpha_url);
                    }
                    // Index 0 is the colour video, which sets resourceURL, and index 1 is the
                    // alpha video, which sets alphaVideoURL. Remote entries are downloaded and
                    // saved; local ones are used as they are. loadError reflects the last download
                    // attempted. A non-alpha video skips this loop, so its resourceURL stays the
                    // ResourceURLLocal result with no download here.
                    string[] urlsArray = {resourceURL, alpha_url};
                    for (int i = 0; i < urlsArray.Length; i++)
                    {
                        string downloadURL = urlsArray[i];
                        if (MyISARUnity.URLIsRemote(downloadURL))
                        {
                            WWW videoRequest = new WWW(downloadURL);
                            yield return videoRequest;
                            if (videoRequest.error == null)
                            {
                                string savePath;
                                if (i == 0)
                                {
                                    savePath = MyISARUnity.GetResourceSavePath(videoMd5, downloadURL);
                                    resourceURL = savePath;
                                }
                                else
                                {
                                    savePath = MyISARUnity.GetResourceSavePath(alpha_md5, downloadURL);
                                    alphaVideoURL = savePath;
                                }
                                MyISARUnity.WriteDataToFile(savePath, videoRequest.bytes);
                                loadError = string.Empty;
                            }
                            else
                            {
                                loadError = videoRequest.error;
                            }
                            videoRequest.Dispose();
                            videoRequest = null;
                        }
                        else
                        {
                            if (i == 0)
                            {
                                resourceURL = downloadURL;
                            }
                            else
                            {
                                alphaVideoURL = downloadURL;
                            }
                        }
                    }
                }
                //播放视频的GameObject
                if (isAlphaVideo)
                {
                    widgetObject = ISARThemeDerivedManager.Instance.TransparentVideoObject;
                }
                else
                {
                    widgetObject = ISARThemeDerivedManager.Instance.VideoWidgetObject;
                }
                // Yielding a plain object makes the coroutine wait one frame before going on.
                yield return widgetObject;

                break;
            case Widget_Type.MODEL:


                #region 设置缩放动画
                // The file-name extension is checked before anything is downloaded. A name that is
                // neither .fbx nor .unity3d zeroes both scales, so the widget is shown at size
                // zero, and leaves the switch without fetching the bundle.
                if (widgetDataDic.Contains("model_file_md5"))
                {
                    if (widgetData["model_file_md5"] != null && !((string)widgetData["model_file_md5"]).Equals(string.Empty))
                    {
                        //符合如果不是fbx或者不是unity3d资源文件则不加载
                        string modelName = (string) widgetData["model_file_md5"];
                        // The comparison is case-insensitive. "Robot.FBX" passes on the first
                        // test, while "Robot.obj" fails both tests and is rejected.
                        if (!modelName.Substring(modelName.Length - 4).ToLower().Equals(".fbx") &&
                            !modelName.Substring(modelName.Length - 8).ToLower().Equals(".unity3d"))
                        {
                            widgetScale = new Vector3(0, 0, 0);
                            widgetScaleStart = new Vector3(0, 0, 0);
                            break;
                        }
                    }
                }
                #endregion
                string model_md5 = (string)widgetData["md5"];//3D模型的MD5值
                resourceURL = MyISARUnity.ResourceURLLocal(model_md5);

                // An optional light.intensity overrides the 0.4 default for the model's lighting.
                if (widgetDataDic.Contains("light"))
                {
                    JsonData lightData = widgetData["light"];
                    IDictionary lightDic = lightData as IDictionary;
                    if (lightDic.Contains("intensity"))
                    {
                        lightIntensity = (float)(double)lightData["intensity"];
                    }
                }
                // Any bundle left from an earlier load of this object is unloaded along with its
                // assets before the new request.
                if (modelAssetBundle != null)
                {
                    modelAssetBundle.Unload(true);
                    modelAssetBundle = null;
                }
                // LoadFromCacheOrDownload with version 1 stores the bundle in Unity's cache under
                // this URL, so later requests for the same URL and version come from the cache
                // instead of the network.
                modelRequest = WWW.LoadFromCacheOrDownload(resourceURL, 1);
                yield return modelRequest;
                // Success needs both an empty error and a bundle; the two failure cases below
                // report different loadError texts.
                if (string.IsNullOrEmpty(modelRequest.error) && modelRequest.assetBundle != null)
                {
                    modelAssetBundle = modelRequest.assetBundle;
                    #region 模型获取预置体内部名称

                    // The extension is checked again here. The name is then stripped of its
                    // extension and any folder part, so "models/Robot.fbx" becomes "Robot", and
                    // that asset is loaded. When the bundle has no asset by that name, or no model
                    // file name is given, the bundle's mainAsset is used.
                    if (widgetDataDic.Contains("model_file_md5"))
                    {
                        if (widgetData["model_file_md5"] != null && !((string)widgetData["model_file_md5"]).Equals(string.Empty))
                        {
                            //符合如果.fbx或者.unity3d这种格式，否则不符合则缩放变为0
                            string modelName = (string) widgetData["model_file_md5"];
                            if (!modelName.Substring(modelName.Length - 4).ToLower().Equals(".fbx") &&
                                !modelName.Substring(modelName.Length - 8).ToLower().Equals(".unity3d"))
                            {
                                widgetScale = new Vector3(0, 0, 0);
                                widgetScaleStart = new Vector3(0, 0, 0);
                                break;
                            }
                            modelName = modelName.Remove(modelName.LastIndexOf('.'));//去除.fbx或.unity3d后缀
                            if (modelName.Contains("/"))
                            {
                                string[] pathParts = modelName.Split('/');
                                modelName = pathParts[pathParts.Length - 1];
                            }

                            if (modelAssetBundle.Contains(modelName))
                            {
                                AssetBundleRequest assetRequest = modelAssetBundle.LoadAssetAsync(modelName);
                                // The load request is polled once per frame until it finishes.
                                while (!assetRequest.isDone)
                                {
                                    yield return null;
                                }
                                widgetObject = assetRequest.asset as GameObject;
                            }
                            else
                            {
                                widgetObject = modelAssetBundle.mainAsset as GameObject;
                            }
                        }
                        else
                        {
                            widgetObject = modelAssetBundle.mainAsset as GameObject;
                        }
                    }
                    else
                    {
                        widgetObject = modelAssetBundle.mainAsset as GameObject;
                    }



                    #endregion
                    loadError = string.Empty;
                }
                else if (!string.IsNullOrEmpty(modelRequest.error))
                {
                    // On error any bundle that still came back is unloaded with its assets, so
                    // nothing from a failed request stays in memory.
                    loadError = modelRequest.error;
                    if (modelRequest.assetBundle != null)
                    {
                        modelRequest.assetBundle.Unload(true);
                    }
                }
                else if (modelRequest.assetBundle == null)
                {
                    loadError = "assetBundle error";
                }
                // The request is released even on failure. The prefab already taken from its
                // bundle stays usable.
                modelRequest.Dispose();
                modelRequest = null;

                // The prefab is cached in modelObject for ReloadWidgetObject. A ModelMouseClick
                // component with IsModel set is added to it only once, even across repeated loads.
                if (widgetObject != null)
                {
                    modelObject = widgetObject;
                    if (widgetObject.GetComponent<ModelMouseClick>() == null)
                    {
                        ModelMouseClick mouseClick = widgetObject.AddComponent<ModelMouseClick>();
                        mouseClick.IsModel = true;
                    }
                }
                break;
            case Widget_Type.MUSIC:
                // "single_page" is read without a Contains check, so MUSIC data must include it.
                continuePlay = (bool)widgetData["single_page"];//修复服务器下发的数据

                float t_w = (float)(double)widgetData["width"];
                float t_h = (float)(double)widgetData["height"];
                // With "music_image_url" the cover image is downloaded and cached under that key.
                // Without it, a cover texture is generated by the platform layer.
                if (widgetDataDic.Contains("music_image_url"))
                {
                    string music_imageURL = (string)widgetData["music_image_url"];
                    string music_imageURLPath = MyISARUnity.ResourceURLLocal(music_imageURL);
                    WWW musicImageRequest = new WWW(music_imageURLPath);
                    yield return musicImageRequest;
                    if (musicImageRequest.error == null)
                    {
                        widgetTexture = musicImageRequest.texture;

                        //保存下载的文件
                        if (MyISARUnity.URLIsRemote(music_imageURLPath))
                        {
                            music_imageURLPath = MyISARUnity.GetResourceSavePath(music_imageURL, music_imageURLPath);
                            MyISARUnity.WriteTextureToFile(musicImageRequest.texture, music_imageURLPath);
                        }
                        loadError = string.Empty;
                    }
                    else
                    {
                        loadError = musicImageRequest.error;
                    }
                    musicImageRequest.Dispose();
                    musicImageRequest = null;
                }
                else
                {
                    // The generated cover's radius defaults to half the width, for example 40 for
                    // a width of 80, unless "radius" is given.
                    float radius = t_w / 2;
                    if (widgetDataDic.Contains("radius"))
                    {
                        radius = (float)(double)widgetData["radius"];
                    }
                    widgetTexture = UnityToPlatform.ActiveISARCustomMusicImage((int)t_w, (int)t_h, radius, widgetStartColor);
                    yield return widgetTexture;
                }

                if (ISARThemeDerivedManager.Instance)
                {
                    widgetObject = ISARThemeDerivedManager.Instance.MusicWidgetObject;
                }
                yield return widgetObject;

                #region 音乐Music广告文件下载

                //音乐文件
                string audio_url = (string)widgetData["md5"];
                // The audio file is downloaded and saved only when its URL is remote. resourceURL
                // ends as the local save path or the already-local URL, and the MUSIC prefab is
                // meant to play from it.
                string urlTempMusic = MyISARUnity.ResourceURLLocal(audio_url);
                if (MyISARUnity.URLIsRemote(urlTempMusic))
                {
                    WWW musicRequest = new WWW(urlTempMusic);
                    yield return musicRequest;

                    if (musicRequest.error == null)
                    {
                        urlTempMusic = MyISARUnity.GetResourceSavePath(audio_url, urlTempMusic);
                        MyISARUnity.WriteDataToFile(urlTempMusic, musicRequest.bytes);
                        loadError = string.Empty;
                    }
                    else
                    {
                        loadError = musicRequest.error;
                    }
                    musicRequest.Dispose();
                    musicRequest = null;
                }
                resourceURL = urlTempMusic;
                #endregion
                break;
            // t_w and t_h are the locals declared in the MUSIC case. All switch sections share one
            // scope, so they are simply reassigned here.
            case Widget_Type.CUSTOM:
                if (ISARThemeDerivedManager.Instance)
                {
                    widgetObject = ISARThemeDerivedManager.Instance.mImageWidgetObject;
                }

                //自定义控件解析
                t_w = (float)(double)widgetData["width"];
                t_h = (float)(double)widgetData["height"];
                isNoWidgets = false;
                // no_animation must be exactly 1 for the widget to be drawn as a no-widgets
                // texture.
                if (widgetDataDic.Contains("no_animation"))
                {
                    isNoWidgets = (int)widgetData["no_animation"] == 1;
                }
                if (isNoWidgets)
                {
                    //表示无动效的widget
                    widgetActionType = ActionType.NOWDIGETS_ACTION;
                    // The default start and end colours apply unless "colorStart" or "colorEnd"
                    // override their rgb parts. Note the key here is "colorStart", not the "color"
                    // key that widgetStartColor is read from.
                    UnityEngine.Color colorStart = new UnityEngine.Color(255f/255, 212f/255, 99f/255, 1);//#ffd463
                    if (widgetDataDic.Contains("colorStart"))
                    {
                        UnityEngine.Color c = convertColor((string)widgetData["colorStart"]);
                        colorStart.r = c.r;
                        colorStart.g =  c.g;
                        colorStart.b =  c.b;
                    }

                    UnityEngine.Color colorEnd = new UnityEngine.Color(250f / 255, 97f / 255, 162f / 255, 1);//#fa61a2
                    if (widgetDataDic.Contains("colorEnd"))
                    {
                        UnityEngine.Color c = convertColor((string)widgetData["colorEnd"]);
                        colorEnd.r = c.r;
                        colorEnd.g = c.g;
                        colorEnd.b = c.b;
                    }
                    if (widgetDataDic.Contains("opacity"))
                    {
                        // Opacity may arrive as a double or an int. An int can only give alpha 0
                        // or 1, or larger.
                        if (widgetData["opacity"].IsDouble)
                        {
                            colorStart.a = (float)((double)widgetData["opacity"]);
                            colorEnd.a = (float)((double)widgetData["opacity"]);
                        }
                        else
                        {
                            colorStart.a = (int)widgetData["opacity"];
                            colorEnd.a = (int)widgetData["opacity"];
                        }
                    }
                    // The no-widgets texture is drawn by the platform layer from the size, both
                    // colours and the theme title.
                    widgetTexture = UnityToPlatform.ActiveISARDrawNoWidgets((int)t_w, (int)t_h, colorStart, colorEnd, MyISARUnity.themeTitle);
                    yield return widgetTexture;
                }
                else
                {
                    String controlText = null;
                    // An optional tip_text, corner radius (default 0) and icon flag feed the
                    // custom control image. The icon is shown unless "icon" is present and not 1.
                    if (widgetDataDic.Contains("tip_text"))
                    {
                        controlText = (string) widgetData["tip_text"];
                    }
                    float radius = 0;
                    if (widgetDataDic.Contains("radius"))
                    {
                        radius = (float) (double) widgetData["radius"];
                    }
                    bool hasIcon = true;
                    if (widgetDataDic.Contains("icon"))
                    {
                        hasIcon = (int) widgetData["icon"] == 1;
                    }

                    // The font size defaults to 12. A string like "14pt" or "14" gives 14; empty
                    // or "null" keeps 12; a JSON number is used directly. Any other text makes
                    // int.Parse throw.
                    int fontSize = 12;
                    if (widgetDataDic.Contains("t_font_size"))
                    {
                        
                        if (widgetData["t_font_size"] != null)
                        {
                            if (widgetData["t_font_size"].IsString)
                            {
                                string strTempFontSize = (string) widgetData["t_font_size"];
                
                                if (strTempFontSize != null && !strTempFontSize.Equals(string.Empty) && !strTempFontSize.Equals("null"))
                                {
                                    if (strTempFontSize.Contains("pt"))
                                    {
                                        fontSize = int.Parse(strTempFontSize.Replace("pt", string.Empty));
                                    }
                                    else
                                    {
                                        fontSize = int.Parse(strTempFontSize);
                                    }
                                }
                            }
                            else
                            {
                                fontSize = (int) widgetData["t_font_size"];
                            }
                        }
                    }

                    // For share actions the code passed on is the action type plus share_way. For
                    // example, share_way 2 passes (int)SHARE_ACTION + 2, and a missing share_way
                    // adds 0.
                    if (widgetActionType == ActionType.SHARE_ACTION)
                    {
                        IDictionary actionDic = widgetActionData as IDictionary;
                    
                        int share_way = 0;
                        if (actionDic.Contains("share_way"))
                        {
                            share_way = (int) widgetActionData["share_way"];
                        }
                        widgetTexture = UnityToPlatform.ActiveISARCustomControlImage((int) t_w, (int) t_h, hasIcon, (int) widgetActionType + share_way, controlText,
                            radius, widgetStartColor, Color.white,fontSize);
                    }
                    else
                    {
                        widgetTexture = UnityToPlatform.ActiveISARCustomControlImage((int) t_w, (int) t_h, hasIcon, (int) widgetActionType, controlText,
                            radius, widgetStartColor, Color.white,fontSize);
                    }
                    yield return widgetTexture;
                }
                break;
            // Shapes use the image prefab with a texture drawn from the size, an optional radius
            // (default 0) and the start colour.
            case Widget_Type.CUSTOM_SHAPE:
                if (ISARThemeDerivedManager.Instance)
                {
                    widgetObject = ISARThemeDerivedManager.Instance.mImageWidgetObject;
                }
                t_w = (float)(double)widgetData["width"];
                t_h = (float)(double)widgetData["height"];
                float radius_Shape = 0 ;
                if (widgetDataDic.Contains("radius"))
                {
                    UtilDebug.Log("Widget_Type.CUSTOM_SHAPE radius :  "+radius_Shape);
                    radius_Shape = (float)(double)widgetData["radius"];
                }
                widgetTexture = UnityToPlatform.ActiveISARDrawShapeControl((int) t_w, (int) t_h, radius_Shape, widgetStartColor);
                yield return widgetTexture;
                break;
            // Text controls require "text" and read t_font_size with the same string or number
            // rules as CUSTOM, default 12.
            case Widget_Type.TEXTCONTROL:
                if (ISARThemeDerivedManager.Instance)
                {
                    widgetObject = ISARThemeDerivedManager.Instance.mImageWidgetObject;
                }
                yield return widgetObject;
                    string controlTextTemp = (string)widgetData["text"];
                    int fontSiz = 12;
                    if (widgetData["t_font_size"] != null)
                    {
                        if (widgetData["t_font_size"].IsString)
                        {
                                string strTempFontSize = (string)widgetData["t_font_size"];
                    
                                    if (strTempFontSize != null && !strTempFontSize.Equals(string.Empty) && !strTempFontSize.Equals("null"))
                                    {
                                        if (strTempFontSize.Contains("pt"))
                                        {
                                            fontSiz = int.Parse(strTempFontSize.Replace("pt", string.Empty));
                                        }
                                        else
                                        {
                                            fontSiz = int.Parse(strTempFontSize);
                                        }
                                    }
                        }
                        else
                        {
                            fontSiz = (int)widgetData["t_font_size"];
                        }
                    }
                    t_w = (float)(double)widgetData["width"];
                    t_h = (float)(double)widgetData["height"];
                    widgetTexture = UnityToPlatform.ActiveISARDrawTextControl(controlTextTemp, fontSiz, (int)t_w,(int)t_h, widgetStartColor);
                    yield return widgetTexture;
                break;
            // SEQUENCE loads its prefab from Resources. The frame texture comes from the page
            // bundle under the name derived from resourceURL, or else from a png URL chosen by
            // ResourceIsRemoteOrLocalWithResourceURL.
            case Widget_Type.SEQUENCE:
                widgetObject = Resources.Load("SequenceWidget") as GameObject;
                yield return widgetObject;
                resourceURL = MyISARUnity.ResourceURLLocal((string)widgetData["md5"]);
                string widgeURL = MyISARUnity.ResourceNameInAssetBundleWithURL(resourceURL);
                if (pageAssetBundle != null && pageAssetBundle.Contains(widgeURL))
                {
                    AssetBundleRequest asyncAssetRequest = pageAssetBundle.LoadAssetAsync(widgeURL, typeof(Texture2D));
                    yield return asyncAssetRequest;
                    widgetTexture = (Texture2D) asyncAssetRequest.asset;
                }
                else
                {
                   widgeURL = MyISARUnity.ResourceIsRemoteOrLocalWithResourceURL(resourceURL, "png"); 
                    WWW imageRequest = new WWW(widgeURL);
                    yield return imageRequest;
                    if (imageRequest.error == null)
                    {
                        widgetTexture = imageRequest.texture;
                        if (!widgeURL.Contains("file://"))
                        {
                            widgeURL = MyISARUnity.ResourceLocalPathWithURL(resourceURL, "png");
                            imageRequest.Dispose();
                        }
                    }
                }

                break;
            // LIGHT creates a new GameObject with a white Light of the given type and intensity
            // and no cookie. ReloadWidgetObject builds the same object again from the stored
            // lightType and lightIntensity.
            case Widget_Type.LIGHT:
                widgetObject = new GameObject();
                lightType = (int)widgetData["light_type"];
                lightIntensity = (float)(double)widgetData["intensity"];
                Texture2D lightCookieTexture = null;
                widgetObject.AddComponent<Light>();
                widgetObject.GetComponent<Light>().color = new Color(1, 1, 1, 1);
                widgetObject.GetComponent<Light>().type = (LightType)lightType;
                widgetObject.GetComponent<Light>().cookie = lightCookieTexture;
                widgetObject.GetComponent<Light>().intensity = lightIntensity;
                break;
            // PARTICLE only creates a GameObject carrying a default ParticleSystem.
            case Widget_Type.PARTICLE:
                widgetObject = new GameObject();
                widgetObject.AddComponent<ParticleSystem>();
                break;
            // A red packet texture is loaded only when the widget does not autoplay. With custom
            // == 1 and an md5 it comes from the page bundle or its URL. Any other case, including
            // a failed download, falls back to the "RedPacketImage" resource, and that failure
            // leaves loadError untouched.
            case Widget_Type.REDPACKET:

                if (ISARThemeDerivedManager.Instance)
                {
                    widgetObject = ISARThemeDerivedManager.Instance.RedPacketWidgetObject;
                }

                yield return widgetObject;
                if (!autoPlay)
                {
                    if (widgetDataDic.Contains("custom"))
                    {
                        int customRedPacketImage = (int)widgetData["custom"];
                        if (customRedPacketImage == 1 && widgetDataDic.Contains("md5"))
                        { //自定义红包接收时的图片
                            string urlMd5 = (string)widgetData["md5"];
                            resourceURL = MyISARUnity.ResourceURLLocal(urlMd5);
                            if (pageAssetBundle != null && pageAssetBundle.Contains(urlMd5))
                            {
                                AssetBundleRequest asyncAssetRequest = pageAssetBundle.LoadAssetAsync(urlMd5, typeof(Texture2D));
                                yield return asyncAssetRequest;
                                widgetTexture = (Texture2D)asyncAssetRequest.asset;
                            }
                            else
                            {
                                WWW imageRequest = new WWW(resourceURL);
                                yield return imageRequest;
                                if (imageRequest.error == null)
                                {
                                    widgetTexture = imageRequest.texture;

                                    if (MyISARUnity.URLIsRemote(resourceURL))
                                    {
                                        resourceURL = MyISARUnity.GetResourceSavePath(urlMd5, resourceURL);
                                        MyISARUnity.WriteTextureToFile(widgetTexture, resourceURL);
                                    }
                                    loadError = string.Empty;
                                }
                                else
                                {
                                    widgetTexture = (Texture2D)Resources.Load("RedPacketImage", typeof(Texture2D));
                                }
                                imageRequest.Dispose();
                                imageRequest = null;
                            }
                        }
                        else
                        {
                            widgetTexture = (Texture2D)Resources.Load("RedPacketImage", typeof(Texture2D));
                        }
                    }
                    else
                    {
                        widgetTexture = (Texture2D)Resources.Load("RedPacketImage", typeof(Texture2D));
                    }
                }
                break;
        }

        // Called once for the whole switch. Only the error left in loadError at this point is
        // reported.
        checkLoadError(loadError);

        #region 初始化动效文件
        // A non-empty "appears" array is used as it is. Otherwise the single "defaultAppears"
        // object is serialized, wrapped in brackets and parsed again, so {"x":1} becomes the
        // one-element array [{"x":1}]. With neither key the widget is marked to appear on its own.
        if(widgetDataDic.Contains("appears") || widgetDataDic.Contains("defaultAppears")){
            JsonData appearsAnimations = null;
            bool bHasAppears = false;
            if(widgetDataDic.Contains("appears")){
                appearsAnimations = widgetData["appears"];
                // "appears" counts as present only if it is non-null, not empty or "[]", and an
                // array with at least one entry.
                if(appearsAnimations != null && !appearsAnimations.ToJson().Equals(string.Empty) && !appearsAnimations.ToJson().Equals("[]") && appearsAnimations.IsArray && appearsAnimations.Count>0){
                    bHasAppears = true;
                }
            }
            if(!bHasAppears && widgetDataDic.Contains("defaultAppears")){
                appearsAnimations = JsonMapper.ToObject("[" + widgetData["defaultAppears"].ToJson() + "]");
            }

            //初始化widget进场动效
            if (appearsAnimations.IsArray)
            {
                // Each enter group becomes one WidgetGroupAnimation in widgetAnimations, in JSON
                // order.
                for (int i = 0; i < appearsAnimations.Count; i++)
                {
                    JsonData oneGrounpAnimationData = appearsAnimations[i];
                    WidgetGroupAnimation widgetGroupAnimation = new WidgetGroupAnimation();
                    IDictionary oneGroupDataDic = oneGrounpAnimationData as IDictionary;
                    // Groups with a non-empty triggered_by array are skipped here and never added
                    // to widgetAnimations.
                    if (oneGroupDataDic.Contains("triggered_by"))
                    {
                        if (oneGrounpAnimationData["triggered_by"].IsArray && oneGrounpAnimationData["triggered_by"].Count>0)
                        {
                            continue;
                        }
                    }
                    widgetGroupAnimation.LoadGroupAnimation(oneGrounpAnimationData);
                    //此种类型的widget需要自动触发出现
                    if (widgetGroupAnimation.startTime < 0)
                    {
                        // A negative startTime on any group marks this widget as a trigger widget.
                        isTriggerWidget = true;
                    }
                    //载入自定义的提示声音
                    if (widgetGroupAnimation.musicType == MusicType.MUSICTYPE_CUSTOM)
                    {
                        // For a custom sound, soundEffectURL first holds the md5 key, which is
                        // resolved to a URL and loaded as an AudioClip. A remote file is also
                        // saved locally and soundEffectURL is pointed at that copy. A failed sound
                        // load is not recorded in loadError.
                        string resourceMD5 = widgetGroupAnimation.soundEffectURL;
                        string resourcePath = MyISARUnity.ResourceURLLocal(resourceMD5);
                        widgetGroupAnimation.soundEffectURL = resourcePath;
                        WWW musicRequest = new WWW(resourcePath);
                        yield return musicRequest;
                        if (musicRequest.error == null)
                        {
                            widgetGroupAnimation.soundEffectClip = musicRequest.audioClip;
                            if (widgetGroupAnimation.soundEffectClip != null)
                            {
                                if (MyISARUnity.URLIsRemote(resourcePath))
                                {
                                    string resourceLocalPath = MyISARUnity.GetResourceSavePath(resourceMD5,
                                        resourcePath);
                                    resourcePath = resourceLocalPath;
                                    widgetGroupAnimation.soundEffectURL = resourcePath;
                                    MyISARUnity.WriteDataToFile(resourceLocalPath, musicRequest.bytes);
                                }
                            }
                        }
                        musicRequest.Dispose();
                        musicRequest = null;
                    }
                    widgetAnimations.Add(widgetGroupAnimation);
                }
            }
        }else{
            //由于没有动画则自动出现
            isTriggerWidget = true;
        }

        //初始化widget消失动效
        if(widgetDataDic.Contains("disappears")){
            // The "disappears" value is wrapped in brackets the same way as defaultAppears, so a
            // single object becomes a one-element array of exit groups.
            JsonData disappearsAnimations = JsonMapper.ToObject("[" + widgetData["disappears"].ToJson() + "]");
            if (disappearsAnimations != null)
            {
                if (disappearsAnimations.IsArray)
                {
                    for (int i = 0; i < disappearsAnimations.Count; i++)
                    {
                        JsonData oneGrounpAnimationData = disappearsAnimations[i];
                        WidgetGroupAnimation widgetGroupAnimation = new WidgetGroupAnimation();
                        widgetGroupAnimation.LoadGroupAnimation(oneGrounpAnimationData);
                        //载入自定义的提示声音
                        if (widgetGroupAnimation.musicType == MusicType.MUSICTYPE_CUSTOM)
                        {
                            string resourceMD5 = widgetGroupAnimation.soundEffectURL;
                            string resourcePath = MyISARUnity.ResourceURLLocal(resourceMD5);
                            widgetGroupAnimation.soundEffectURL = resourcePath;
                            WWW musicRequest = new WWW(resourcePath);
                            yield return musicRequest;
                            if (musicRequest.error == null)
                            {
                                widgetGroupAnimation.soundEffectClip = musicRequest.audioClip;
                                if (widgetGroupAnimation.soundEffectClip != null)
                                {
                                    if (MyISARUnity.URLIsRemote(resourcePath))
                                    {
                                        string resourceLocalPath = MyISARUnity.GetResourceSavePath(resourceMD5,
                                            resourcePath);
                                        resourcePath = resourceLocalPath;
                                        widgetGroupAnimation.soundEffectURL = resourcePath;
                                        MyISARUnity.WriteDataToFile(resourceLocalPath, musicRequest.bytes);
                                    }
                                }
                            }
                            musicRequest.Dispose();
                            musicRequest = null;
                        }
                        widgetDisappearAniamtions.Add(widgetGroupAnimation);
                    }
                }
            }   
        }
        #endregion

        //初始化触发器
        ProcessWidgetTriggerActionData();

        //载入相册进展翻阅内容
        if (widgetActionType == ActionType.ALBUM && autoPlay)
        {
            // For autoplay albums, every carousel image is downloaded and written to its local
            // save path ahead of time. The textures are not kept, and Resources.UnloadUnusedAssets
            // afterwards frees them.
            if (widgetActionData != null)
            {
                IDictionary actionDic = widgetActionData as IDictionary;
                if (actionDic.Contains("carousel"))
                {
                    JsonData urlArray = widgetActionData["carousel"];
                    if (urlArray.IsArray)
                    {
                        for (int i = 0; i < urlArray.Count; i++)
                        {
                            string urlMd5 = (string)urlArray[i]["md5"];
                            string resourcePath = MyISARUnity.ResourceURLLocal(urlMd5);
                            if (MyISARUnity.URLIsRemote(resourcePath))
                            {
                                WWW imageRequest = new WWW(resourcePath);
                                yield return imageRequest;
                                if (imageRequest.error == null)
                                {
                                    resourcePath = MyISARUnity.GetResourceSavePath(urlMd5, resourcePath);
                                    MyISARUnity.WriteTextureToFile(imageRequest.texture, resourcePath);
                                }
                                imageRequest.Dispose();
                                imageRequest = null;
                            }
                        }
                        Resources.UnloadUnusedAssets();
                    }
                }
            }
        }

        // The handler runs whether or not the load failed; isLoadErrorWidget tells listeners which
        // case happened.
        if (widgetLoadedCompletedHandle != null)
        {
            widgetLoadedCompletedHandle(this);
        }
        if (modelAssetBundle != null)
        {
            // Unload(false) frees the bundle while keeping the model prefab in widgetObject and
            // modelObject usable.
            modelAssetBundle.Unload(false);
        }

    }

    //widget Triggere Action 解析
    #region widget Triggere Action

    private void ProcessWidgetTriggerActionData()
    {
        // Only TRIGGER widgets are processed. Each non-null entry in action.triggers becomes a
        // TriggerAction with an optional widget_id and one WidgetGroupAnimation parsed from the
        // same entry. A missing or empty "triggers" array leaves widgetTriggerArray untouched. The
        // method relies on widgetAllData being set, which LoadWidgetData does first.
        if (widgetActionType == ActionType.TRIGGER)
        {
            JsonData widgetAction = widgetAllData["action"];
            IDictionary widgetActionDataDic = widgetAction as IDictionary;
            if (widgetActionDataDic.Contains("triggers"))
            {
                JsonData triggersJsondata = widgetAction["triggers"];
                if (triggersJsondata.IsArray && triggersJsondata.Count > 0)
                {
                    widgetTriggerArray = new List<TriggerAction>();
                    for (int index = 0; index < triggersJsondata.Count; index++)
                    {
                        JsonData arrayTriggerData = triggersJsondata[index];
                        if (arrayTriggerData != null)
                        {
                            TriggerAction trigger = new TriggerAction();
                            if (((IDictionary)arrayTriggerData).Contains("widget_id"))
                            {
                                trigger.triggerWidgetID = (string)arrayTriggerData["widget_id"];
                            }
                            WidgetGroupAnimation widgetTriggerAnimation = new WidgetGroupAnimation();
                            widgetTriggerAnimation.LoadGroupAnimation(arrayTriggerData);
                            trigger.widgetTriggerAnimations.Add(widgetTriggerAnimation);
                            widgetTriggerArray.Add(trigger);
                        }
                    }
                }
            }
        }
    }

    #endregion


    /// <summary>
    /// 当主题播放播放的时候又重新创建新的widget镜像
    /// </summary>
    public IEnumerator ReloadWidgetObject()
    {

        // Picks a fresh widgetObject from the already parsed state without reading textures or
        // layout again, so it must run after LoadWidgetData. Prefab types take the current manager
        // prefab. MODEL reuses modelObject when set, LIGHT and PARTICLE build new objects, and
        // MUSIC only reassigns while isInitMusic is false, otherwise keeping its current
        // widgetObject.
        switch (widgetType)
        {
            case Widget_Type.GIFIMAGE:
                if (ISARThemeDerivedManager.Instance)
                {
                    widgetObject = ISARThemeDerivedManager.Instance.GifWidgetObject;
                }
                yield return widgetObject;
                break;

            case Widget_Type.VIDEO:
                if (ISARThemeDerivedManager.Instance)
                {
                    if (isAlphaVideo)
                    {
                        widgetObject = ISARThemeDerivedManager.Instance.TransparentVideoObject;
                    }
                    else
                    {
                        widgetObject = ISARThemeDerivedManager.Instance.VideoWidgetObject;
                    }
                }
                yield return widgetObject;
                break;
            case Widget_Type.MODEL:
                // Without a cached prefab the bundle is requested again from resourceURL, with the
                // same extension check and name lookup as in LoadWidgetData. This path neither
                // stores modelObject nor adds ModelMouseClick.
                if (modelObject == null)
                {
                    IDictionary widgetAllDataDic = widgetAllData as IDictionary;
                    if (widgetAllDataDic.Contains("model_file_md5"))
                    {
                        if (widgetAllData["model_file_md5"] != null && !((string) widgetAllData["model_file_md5"]).Equals(string.Empty))
                        {
                            //符合如果.fbx或者.unity3d这种格式，否则不符合则缩放变为0
                            string modelName = (string) widgetAllData["model_file_md5"];
                            if (!modelName.Substring(modelName.Length - 4).ToLower().Equals(".fbx") &&
                                !modelName.Substring(modelName.Length - 8).ToLower().Equals(".unity3d"))
                            {
                                widgetScale = new Vector3(0, 0, 0);
                                widgetScaleStart = new Vector3(0, 0, 0);
                                break;
                            }
                        }
                    }
                    // This local hides the modelRequest field, so the field stays null during a
                    // reload.
                    WWW modelRequest = WWW.LoadFromCacheOrDownload(resourceURL, 1);
                    yield return modelRequest;
                    // This checks only for a null error, while LoadWidgetData also treats an empty
                    // error as success.
                    if (modelRequest.error == null && modelRequest.assetBundle != null)
                    {
                        modelAssetBundle = modelRequest.assetBundle;

                        if (widgetAllDataDic.Contains("model_file_md5"))
                        {
                            if (widgetAllData["model_file_md5"] != null && !((string) widgetAllData["model_file_md5"]).Equals(string.Empty))
                            {
                                //符合如果.fbx或者.unity3d这种格式，否则不符合则缩放变为0
                                string modelName = (string) widgetAllData["model_file_md5"];
                                if (!modelName.Substring(modelName.Length - 4).ToLower().Equals(".fbx") &&
                                    !modelName.Substring(modelName.Length - 8).ToLower().Equals(".unity3d"))
                                {
                                    widgetScale = new Vector3(0, 0, 0);
                                    widgetScaleStart = new Vector3(0, 0, 0);
                                    break;
                                }
                                modelName = modelName.Remove(modelName.LastIndexOf('.'));
                                if (modelName.Contains("/"))
                                {
                                    string[] pathParts = modelName.Split('/');
                                    modelName = pathParts[pathParts.Length - 1];
                                }
                                if (modelAssetBundle.Contains(modelName))
                                {
                                    AssetBundleRequest assetRequest = modelAssetBundle.LoadAssetAsync(modelName);
                                    while (!assetRequest.isDone)
                                    {
                                        yield return null;
                                    }
                                    widgetObject = assetRequest.asset as GameObject;
                                }
                                else
                                {
                                    widgetObject = modelAssetBundle.mainAsset as GameObject;
                                }
                            }
                            else
                            {
                                widgetObject = modelAssetBundle.mainAsset as GameObject;
                            }
                        }
                        else
                        {
                            widgetObject = modelAssetBundle.mainAsset as GameObject;
                        }
                    }
                    modelRequest.Dispose();
                    modelRequest = null;
                }
                else
                {
                    widgetObject = modelObject;
                }
                break;
            case Widget_Type.MUSIC:
                if (ISARThemeDerivedManager.Instance)
                {
                    // Once isInitMusic is true, the existing widgetObject is kept instead of
                    // taking the shared music prefab again.
                    if (isInitMusic == false)
                    {
                        widgetObject = ISARThemeDerivedManager.Instance.MusicWidgetObject;
                    }
                }
                yield return widgetObject;
                break;
            // These four types share the image prefab. Their textures, made during LoadWidgetData,
            // are still held in widgetTexture.
            case Widget_Type.IMAGE:
            case Widget_Type.CUSTOM:
            case Widget_Type.CUSTOM_SHAPE:
            case Widget_Type.TEXTCONTROL:
                if (ISARThemeDerivedManager.Instance)
                {
                    widgetObject = ISARThemeDerivedManager.Instance.mImageWidgetObject;
                }
                yield return widgetObject;
                break;
            case Widget_Type.SEQUENCE:
                widgetObject = Resources.Load("SequenceWidget") as GameObject;
                yield return widgetObject;
                break;
            case Widget_Type.LIGHT:
                widgetObject = new GameObject();
                Texture2D lightCookieTexture = null;
                widgetObject.AddComponent<Light>();
                widgetObject.GetComponent<Light>().color = new Color(1, 1, 1, 1);
                widgetObject.GetComponent<Light>().type = (LightType)lightType;
                widgetObject.GetComponent<Light>().cookie = lightCookieTexture;
                widgetObject.GetComponent<Light>().intensity = lightIntensity;
                break;
            case Widget_Type.PARTICLE:
                widgetObject = new GameObject();
                widgetObject.AddComponent<ParticleSystem>();
                break;
            // Red packets only take the current prefab; unlike the other prefab cases, there is no
            // frame wait here.
            case Widget_Type.REDPACKET:
                if (ISARThemeDerivedManager.Instance)
                {
                    widgetObject = ISARThemeDerivedManager.Instance.RedPacketWidgetObject;
                }
                break;
        }

        if (widgetReloadCompleted != null)
        {
            widgetReloadCompleted(this);
        }
        if (modelAssetBundle != null)
        {
            // As in LoadWidgetData, Unload(false) releases the bundle but keeps the prefab that
            // was loaded from it.
            modelAssetBundle.Unload(false);
        }
    }




    /// <summary>
    /// 载入手表提示框
    /// </summary>
    public void LoadWatchDialog()
    {
        // Loads the "DialogPrefad" prefab from Resources and marks the widget initialized. No
        // texture or JSON is involved.
        widgetObject = Resources.Load<GameObject>("DialogPrefad");
        isInitialized = true;
    }


    /// <summary>
    /// iOS中的FastImage异步加载完成后回调
    /// </summary>
    /// <param name="t"></param>
    void AsyncLoadTextureFinished(FastTexture2D t)
    {
        // On success the native texture becomes widgetTexture. On failure the texture is left as
        // it was and the failed url is passed to iOSTextureLoadFailedHander, if one is set.
        if (t.isLoaded)
        {
            widgetTexture = t.NativeTexture;
        }
        else
        {
            if (iOSTextureLoadFailedHander != null)
            {
                iOSTextureLoadFailedHander(t.url);
            }
        }
    }


    /// <summary>
    /// 载入二值化的非彩色图片
    /// </summary>
    /// <returns></returns>
    public IEnumerator LoadGrayTexture(string url)
    {
        string unityURL = ("file://" + url);
        WWW www = new WWW(unityURL);
        yield return www;
        if (www.error == null)
        {
            widgetTexture = www.texture;
        }
        www.Dispose();
        www = null;
    }


    public void DestoryAllWidgetData() {
        // destroyWidgetData runs first, while the data is still present. The parsed JSON and both
        // animation lists are then dropped, with the lists set to null, so any later reader must
        // check for null. Textures, widgetObject, modelObject and the bundle are left untouched.
        if (destroyWidgetData != null) {
            destroyWidgetData();
        }
        widgetAllData = null;
        widgetActionData = null;
        widgetAnimations.Clear();
        widgetAnimations = null;
        widgetDisappearAniamtions.Clear();
        widgetDisappearAniamtions = null;
        if (widgetTriggerArray != null) {
            widgetTriggerArray.Clear();
        }
    }

    private void checkLoadError(string error)
    {
        // Null or empty means success, and nothing is changed.
        if (string.IsNullOrEmpty(error))
        {
            return;
        }

        // Any real error marks this widget and sets the global downloadResourcesError flag, even
        // when no loading screen is running.
        isLoadErrorWidget = true;
        MyISARUnity.downloadResourcesError = true;
        UtilDebug.Log("checkLoadError : "+error);
        // The platform is told about the failure only while the loading effect exists and is
        // running.
        if (ISARLoadEffectShow.Instance == null || !ISARLoadEffectShow.Instance.isRun)
        {
            return;
        }
        // Errors containing ConnectException, UnknownHostException, "Bad file length" or
        // FileNotFoundException are reported with code 1; every other error text is reported with
        // code 0.
        if (error.IndexOf("ConnectException")>=0 || error.IndexOf("UnknownHostException")>=0)
        {
            UnityToPlatform.ISARLoadTimeOutHandler(1);
        }
        else if (error.IndexOf("Bad file length") >= 0 || error.IndexOf("FileNotFoundException") >= 0)
        {
            UnityToPlatform.ISARLoadTimeOutHandler(1);
        }
        else
        {
            UnityToPlatform.ISARLoadTimeOutHandler(0);
        }
    }

    private UnityEngine.Color convertColor(String colorString)
    {
        // Takes a bare hex string without '#'. For example, "ff8000" parses to 16744448, giving r
        // = 1, g = 128/255 (about 0.502) and b = 0, with alpha always 1. A leading '#' or any
        // other unparsable text makes int.Parse throw, and white is returned instead. For eight
        // hex digits only the low six are used for rgb.
        if (colorString == null || colorString.Equals(string.Empty))
        {
            return new UnityEngine.Color(1,1,1,1);
        }
        try
        {
            int number = int.Parse(colorString, NumberStyles.HexNumber);
            return new UnityEngine.Color
            {
                r = Convert.ToByte((number >> 16) & 255) / 255f,
                g = Convert.ToByte((number >> 8) & 255) / 255f,
                b = Convert.ToByte(number & 255) / 255f,
                a = 1.0f
            };
        }
        catch (Exception)
        {
            return new UnityEngine.Color(1,1,1,1);
        }
    }
}
