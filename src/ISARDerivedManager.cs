/*
 * Applies settings and commands that arrive as strings. It writes them into shared static fields
 * on MyISARUnity, ISARThemeDerivedManager and RaycastAutoEvent, or into components on its own
 * GameObject. InitWeather adds the ISARGyroController and ISARWeatherController that the other
 * weather methods use, and DestroyWeather removes them; those methods do nothing while no weather
 * controller is present. The loading animation is one prefab instance, created on first use and
 * then reused. LoadLoadingAnimationObject cancels and clears the previous effect, waits, then
 * resets progress to zero, and UpdateLoadingProgress feeds percentages to both the effect and
 * UnityToPlatform.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ISAR管理器
/// </summary>
public class ISARDerivedManager : ISARManager
{
    public GameObject mLoadingAnimationObject;//主题下载动画
    #region 静态引用

    /// <summary>
    /// Cached instance, filled on first access by a scene search.
    /// </summary>
    private static ISARDerivedManager mISARManager;
    public static ISARDerivedManager Instance
    {
        get
        {
            // The search runs only while the cache compares null, so a destroyed instance triggers
            // a new search; with no such component in the scene the getter returns null.
            if (mISARManager == null)
            {
                mISARManager = GameObject.FindObjectOfType(typeof(ISARDerivedManager)) as ISARDerivedManager;
            }

            return mISARManager;
        }
    }
    #endregion

    /// <summary>
    /// 步骤13: 指定资源服务器URL
    /// </summary>
    /// <param name="urls"></param>
    public void SetResourcesServerURL(string urls)
    {
        // Parts are split on "[&]" with empties dropped, so "a[&]b[&]c[&]d" gives four URLs in
        // order. Fewer than four parts leave all four settings unchanged, and parts after the
        // fourth are ignored.
        string[] urlArray = urls.Split(new string[] { "[&]" }, System.StringSplitOptions.RemoveEmptyEntries);
        if (urlArray != null && urlArray.Length >= 4)
        {
            MyISARUnity.cdn_pic = urlArray[0];
            MyISARUnity.cdn_pic_full = urlArray[1];
            MyISARUnity.cdn_resource = urlArray[2];
            MyISARUnity.reserveResourcesServerURL = urlArray[3];
        }

    }

    public void SetIsSupportPaging(string parameters)
    {
        // Only the exact, case-sensitive "true" enables paging; "True" or any other text disables
        // it, and null throws.
        if (parameters.Equals("true"))
        {
            MyISARUnity.isSupportPaging = true;
        }
        else
        {
            MyISARUnity.isSupportPaging = false;
        }
    }

    /// <summary>
    /// 初始化天气组件
    /// </summary>
    /// <param name="parameters"></param>
    public void InitWeather(string parameters)
    {
        // When the front camera is active, SwitchCamera is called before the weather components
        // are set up.
        if (ISARCamera.Instance.arCameraDirection == ISARCamera.CameraDirection.CAMERA_FRONT)
        {
            ISARDerivedBehaviour.Instance.SwitchCamera();
        }

        // Components are added only if absent, so repeated InitWeather calls reuse the existing
        // gyro and weather controllers.
        ISARGyroController gyroController = this.gameObject.GetComponent<ISARGyroController>();
        if (gyroController == null)
        {
            this.gameObject.AddComponent<ISARGyroController>();
        }

        ISARWeatherController controller = this.gameObject.GetComponent<ISARWeatherController>();
        if (controller == null)
        {
            controller = this.gameObject.AddComponent<ISARWeatherController>();
        }
        // An empty string selects defaults (null, -1, null). A null string reaches Split in the
        // else branch and throws.
        if(parameters != null && parameters.Length == 0)
        {
            controller.InitAllWeatherName(null, -1, null);
        }
        else
        {
            // Expected form is "weather*index*name1,name2". For example, "rain*2*a,b" gives
            // weather "rain", index 2 and lock names ["a","b"]. Two parts omit the names, and four
            // or more parts call nothing. A non-numeric index makes int.Parse throw.
            string[] paraArray = parameters.Split('*');
            if (paraArray.Length == 3)
            {
                string weatherStr = paraArray[0];
                int locIndex = int.Parse(paraArray[1]);
                string lockObjNamesStr = paraArray[2];
                string[] lockObjNames = lockObjNamesStr.Split(',');
                controller.InitAllWeatherName(weatherStr, locIndex, lockObjNames);
            }
            else if (paraArray.Length == 2)
            {
                string weatherStr = paraArray[0];
                int locIndex = int.Parse(paraArray[1]);
                controller.InitAllWeatherName(weatherStr, locIndex, null);
            }
            else if (paraArray.Length == 1)
            {
                // With a single part, that part is the whole string, so the whole string is parsed
                // as the index.
                int locIndex = int.Parse(parameters);
                controller.InitAllWeatherName(null, locIndex, null);
            }
        }
    }

    /// <param name="typeString"></param>
    public void ShowHazeEffect(string typeString)
    {
        // The type is parsed before the controller check, so a bad string throws even when no
        // weather is set up.
        int type = int.Parse(typeString);

        ISARWeatherController weatherController = this.gameObject.GetComponent<ISARWeatherController>();
        if (weatherController)
        {
            weatherController.showHazeEffect(type);
        }

    }

    public void ShowOrHideWeather(string str)
    {
        // bool.Parse accepts "true"/"false" in any case and throws on anything else.
        bool showWeather = bool.Parse(str);
        ISARWeatherController weatherController = this.gameObject.GetComponent<ISARWeatherController>();
        if (weatherController)
        {
            weatherController.ShowOrHide(showWeather);
        }
    }

    public void PlayWeatherSound(string parameters)
    {
        // The string needs at least one '*', otherwise reading paraArray[1] throws. For example,
        // "true*False" plays the sound (any first part containing "true") and passes false as the
        // stop flag.
        string[] paraArray = parameters.Split('*');
        string playString = paraArray[0];
        string stopSoundString = paraArray[1];

        ISARWeatherController weatherController = this.gameObject.GetComponent<ISARWeatherController>();
        if (weatherController)
        {
            weatherController.PlayEffectSound(playString.Contains("true"), bool.Parse(stopSoundString));
        }
    }
    /// <summary>
    /// Destroy takes effect at the end of the frame, so GetComponent in the same frame can still
    /// return these controllers.
    /// </summary>
    public void DestroyWeather()
    {
        ISARWeatherController weatherController = this.gameObject.GetComponent<ISARWeatherController>();
        if (weatherController)
        {
            GameObject.Destroy(weatherController);
            weatherController = null;
        }
        ISARGyroController gyroController = this.gameObject.GetComponent<ISARGyroController>();
        if (gyroController)
        {
            GameObject.Destroy(gyroController);
            gyroController = null;
        }
    }
    public void ClearLastFunction_ClearEffect()
    {
        if(mLoadingAnimationObject != null)
        {
            
            // Assumes the animation object carries ISARLoadEffectShow.
            mLoadingAnimationObject.GetComponent<ISARLoadEffectShow>().CancelInvoke_ClearEffect();
        }
    }
    /// <summary>
    /// 加载动画
    /// </summary>
    public override void LoadLoadingAnimationObject()
    {
        // Does nothing while loading animations are switched off.
        if (MyISARUnity.isSupportLoadingAnim == true)
        {
            StartCoroutine(AsyncLoadAnimationObject());
        }
    }

    //异步延时加载
    IEnumerator AsyncLoadAnimationObject()
    {

        // Order matters: pending invokes on the old effect are cancelled first, then after 0.1 s
        // its effect is cleared before the same object is reused.
        ClearLastFunction_ClearEffect();

        yield return new WaitForSeconds(0.1f);

        DestoryLoadingAnimationObject();

        if (mLoadingAnimationObject == null)
        {
            // Instantiated only once; later calls reuse the kept object.
            mLoadingAnimationObject = (GameObject)Instantiate(Resources.Load("Prefad/LoadEffect"));
        }
        // Yielding a plain object waits one frame before the component is read.
        yield return mLoadingAnimationObject;
        ISARLoadEffectShow loadEffect = mLoadingAnimationObject.GetComponent<ISARLoadEffectShow>();
        if (loadEffect)
        {
            // Each new load starts the display at 0 progress.
            loadEffect.showJindu(0f);
        }

    }
    /// <summary>
    /// Clears the effect but keeps the GameObject for the next load.
    /// </summary>
    public override void DestoryLoadingAnimationObject()
    {

        if (mLoadingAnimationObject != null)
        {
            mLoadingAnimationObject.GetComponent<ISARLoadEffectShow>().clearEffect();
        }
    }

    /// <param name="progress"></param>
    public void UpdateLoadingProgress(float progress)
    {
        // Progress is a 0–1 fraction shown as a percentage, e.g. 0.42 becomes 42.
        if (mLoadingAnimationObject != null)
        {
            ISARLoadEffectShow loadEffect = mLoadingAnimationObject.GetComponent<ISARLoadEffectShow>();
            mLoadingAnimationObject.GetComponent<ISARLoadEffectShow>().showJindu(progress*100);

            // Each temporary effect copies the theme root's world rotation so it faces the same
            // way as the theme.
            if (loadEffect != null && loadEffect.tempEffectList != null && (ISARThemeDerivedManager.Instance != null) && (ISARThemeDerivedManager.Instance.gameObject != null))
            {
                for (int i = 0; i < loadEffect.tempEffectList.Length; i++)
                {
                    if (loadEffect.tempEffectList[i] != null)
                    {
                        loadEffect.tempEffectList[i].transform.eulerAngles = ISARThemeDerivedManager.Instance.gameObject.transform.eulerAngles;
                    }
                }
            }
        }
        // The platform is notified even when no animation object exists.
        UnityToPlatform.ActiveISARShowLoadProgress(progress*100);
    }
    public void SetThemeResourceFolder(string folder)
    {
        // Null or empty clears the folder to null.
        if (folder != null && folder.Length > 0)
        {
            MyISARUnity.mThemeResourcesFolder = folder;
        }
        else
        {
            MyISARUnity.mThemeResourcesFolder = null;
        }
    }
    public void ARThemeIsSupportMove(string parameters)
    {
       
        // bool.Parse throws on any text other than "true"/"false" in any case; the same holds for
        // the scale and rotate switches below.
        MyISARUnity.fingerIsCanDrag = bool.Parse(parameters);
    }
    public void ARThemeIsSupportScale(string parameters)
    {
        MyISARUnity.fingerIsCanScale = bool.Parse(parameters);
    }
    public void ARThemeIsSupportRotate(string parameters)
    {
        MyISARUnity.fingerIsCanRotate = bool.Parse(parameters);
    }

    //重置主题位置
    public void ResetARThemePosition()
    {
        // The flag for the current mode source decides: search uses
        // isSupportShowAndHideWithTrackingStatus, AR_MODE_FROM_OTHER uses the discovery flag, and
        // any other source yields false.
        bool _isSupportChangeWithTrackingStatus = (ISARThemeDerivedManager.isSupportShowAndHideWithTrackingStatus && MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_SEARCH) || ((ISARThemeDerivedManager.isSupportShowAndHideWithTrackingStatus_FromDiscovery == true) && (MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_OTHER));
        // The theme is recentered only when tracking is lost and the theme is not set to hide with
        // tracking.
        if ((MyISARUnity.trackingStatus == TrackingStatus.LOST)  && (_isSupportChangeWithTrackingStatus == false))
        {
            ISARDerivedBehaviour.Instance.ResetScreenCenter();
        }
    }


    public void ARThemeIsSupportFreeMode(string parameters)
    {
        // Without gyro support the request is forced to false, so free mode cannot be turned on.
        bool isSurpoortGyro = UnityToPlatform.U2PCheckIsSurpportGyro();
        if(!isSurpoortGyro)
        {
            parameters = "false";
        }
        
        ISARDerivedBehaviour.Instance.isSupportFreeMode = bool.Parse(parameters);
    }

     #region 主题快照保存查看
    //用于主题内容截图保存和查看截图的路径，例如: /UnityTheme/UGC-ThemeAR-save/
    public void SetSaveDataPath(string str)
    {
        MyISARUnity.saveDataPath = str;
    }

    #endregion

    //搜索模式，主题是否支持跟踪状态隐藏显示
    public void ARThemeIsSupportShowAndHideWithTrackStatusSearch(string parameters)
    {
        // The flag is always stored, but visibility is reapplied only while the theme came from
        // search.
        ISARThemeDerivedManager.isSupportShowAndHideWithTrackingStatus = bool.Parse(parameters);

        if(MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_SEARCH)
        {
            // Because the source is search here, this reduces to the flag just set.
            bool _isSupportChangeWithTrackingStatus = (ISARThemeDerivedManager.isSupportShowAndHideWithTrackingStatus && MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_SEARCH) || ((ISARThemeDerivedManager.isSupportShowAndHideWithTrackingStatus_FromDiscovery == true) && (MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_OTHER));

            // The theme is hidden only in AR mode with tracking lost and the flag on; in every
            // other case it is shown, so turning the flag off makes a hidden theme visible.
            if ((_isSupportChangeWithTrackingStatus == true) && (MyISARUnity.themeMode == ThemeMode.AR_MODE) && (MyISARUnity.trackingStatus == TrackingStatus.LOST))
            {
                // Skipped when no theme manager exists.
                if (ISARThemeDerivedManager.Instance)
                {
                    ISARThemeDerivedManager.Instance.ThemeShowAndHide(false);
                }
            }
            else
            {
                if (ISARThemeDerivedManager.Instance)
                {
                    ISARThemeDerivedManager.Instance.ThemeShowAndHide(true);
                }
            }
        }
    }
    //发现模式，主题是否支持跟踪状态隐藏显示
    public void ARThemeIsSupportShowAndHideWithTrackStatusDiscovery(string parameters)
    {
        // Mirrors the search variant for themes from AR_MODE_FROM_OTHER, using the discovery flag.
        ISARThemeDerivedManager.isSupportShowAndHideWithTrackingStatus_FromDiscovery = bool.Parse(parameters);

        if (MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_OTHER)
        {
            // Because the source is AR_MODE_FROM_OTHER, this reduces to the discovery flag just
            // set.
            bool _isSupportChangeWithTrackingStatus = (ISARThemeDerivedManager.isSupportShowAndHideWithTrackingStatus && MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_SEARCH) || ((ISARThemeDerivedManager.isSupportShowAndHideWithTrackingStatus_FromDiscovery == true) && (MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_OTHER));

            if ((_isSupportChangeWithTrackingStatus == true) && (MyISARUnity.themeMode == ThemeMode.AR_MODE) && (MyISARUnity.trackingStatus == TrackingStatus.LOST))
            {
                if (ISARThemeDerivedManager.Instance)
                {
                    ISARThemeDerivedManager.Instance.ThemeShowAndHide(false);
                }
            }
            else
            {
                if (ISARThemeDerivedManager.Instance)
                {
                    ISARThemeDerivedManager.Instance.ThemeShowAndHide(true);
                }
            }
        }
    }

    public void ARThemeIsSupportAnchorEvent(string parameters)
    {
        RaycastAutoEvent.isSupportRaycastEvent = bool.Parse(parameters);
    }

    public void ARThemeIsSupportRemindArrowOutside(string parameters)
    {
        MyISARUnity.isSupportRemindArrowOutsideCameraField = bool.Parse(parameters);
    }

    public void ARThemeIsNeedLongClickToControl(string parameters)
    {
        MyISARUnity.bNeedLongClickControlTheme = bool.Parse(parameters);
    }

    public void ARRequestAndInitCamera()
    {
        // Only raises the request flag; nothing here opens the camera.
        MyISARUnity.bRequestPermissions = true;
    }

    //因为主题的加载动画会存在资源不存在的情况，希望可以有一个开关来关闭动画
    public void ARThemeIsSupportLoadingAnim(string parameters)
    {
        bool value = bool.Parse(parameters);
        MyISARUnity.isSupportLoadingAnim = value;
        // Turning animations off also clears any current effect; turning them on starts nothing
        // until the next load.
        if(value == false)
            DestoryLoadingAnimationObject();
    }

    //手指控制类型
    public void ARThemeFingerControlType(string parameters)
    {
        // int.Parse throws on non-numeric text.
        MyISARUnity.iTypeFingerControl = int.Parse(parameters);
    }
}
