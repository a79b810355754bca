/*
 * Coordinates the life cycle of an AR theme: it searches for a target, loads the ARTheme prefab,
 * shows or hides it, and tears it down again. Public methods take string arguments, usually
 * '&'-separated fields, and report progress through UnityToPlatform. Most state is shared through
 * static fields on MyISARUnity, such as arStatus, arplayMode, themeMode, targetName and the
 * destroy type. Each StartTheme entry point first tears down any loaded theme and then runs
 * LoadARTheme. Teardown runs DestroyThemeObject, then ResetARStatus, then ResetThemeDataStatus;
 * delayed coroutines finish the cleanup half a second later.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public abstract class ISARManager : MonoBehaviour {

    private GameObject mARThemeObject;
    private Vector2 mTouchStartPos;
    // Scanning animation for identification
    private GameObject mScanAnimationObject;

    [HideInInspector]
    public GameObject modelLight;

    private bool isSearchOther = false;

    public List<AudioClip> soundEffectList = new List<AudioClip>();

    //------------------- initialize ISAR setting --------------------------
    public void InitISARData(string dataArray) {
        // Expects at least two integer fields; for example "2&25" sets screenScale 2 and
        // androidSystemVersion 25. A missing field throws IndexOutOfRangeException and a
        // non-number throws FormatException.
        string[] dataNum = dataArray.Split('&');
        MyISARUnity.screenScale = int.Parse(dataNum[0]);
        MyISARUnity.androidSystemVersion = int.Parse(dataNum[1]);
    }

    private void ClearTargerName() {
        ISARDerivedBehaviour.Instance.ClearTargerName();
    }

    public void SetISARThemeStatus(string status) {
        UnityToPlatform.U2PIASRThemeStatus((ARThemeStatus)int.Parse (status));
    }

    public void EnableDebuger(string enable) {
        // Substring match, so any argument containing "true" turns logging on.
        Debuger.EnableLog = enable.Contains ("true") ? true : false;
    }

    public void UseAssetBundle(string use) {
        MyISARUnity.assetBundleURLKey = use.Contains ("true") ? "unity3d_ios_url" : "unity3d_ios_url__";
    }

    // Use this for initialization
    void Start () {
        // Logging and the scan effect start off until the platform enables them.
        Debuger.EnableLog = false;
        ScanEnable (false);

        if (modelLight == null) {
            // Needs a child named "Light" when modelLight is unassigned; without one, the
            // .gameObject access throws.
            modelLight = gameObject.transform.FindChild ("Light").gameObject;
        }

        // An AudioSource is added only when there are sound effects to play, and an existing one
        // is reused.
        if (soundEffectList.Count > 0) {
            AudioSource player = gameObject.GetComponent<AudioSource>();
            if (player == null) {
                player = gameObject.AddComponent<AudioSource>();
            }
            MyISARUnity.setAudioSource (player, soundEffectList);
        }

        // if close mebile sleep
        StartCoroutine (sleepHandler ());
    }

    private IEnumerator sleepHandler() {
        // The one-second wait defers keeping the screen awake, capping the frame rate at 30 and
        // reporting the screen size.
        yield return new WaitForSeconds (1);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 30;
        UnityToPlatform.ISARScreenWHHandler (Screen.width, Screen.height);
    }

    /// <summary>
    ///  callback of open camera finish
    /// </summary>
    public void ARCameraStartedCallback() {
    }

    public void ArCameraFocusState() {
        UnityToPlatform.ISARCameraCanOpenHandler (true);
    }

    public void PlayRecognitionSuccessSoundEffect() {
        MyISARUnity.PlayRecognitionSound ();
    }
    

    void Update () {

    }

    void OnApplicationFocus(bool isFocus) {
    }

    void printfAllGameObjecName() {
        UnityEngine.Object[] gameObjects = UnityEngine.Object.FindSceneObjectsOfType(typeof(Transform));
        for(int i=gameObjects.Length-1; i> -1; --i)
        {
            Transform go = (Transform)gameObjects[i];
        }
    }

    void OnApplicationPause(bool pause) {
        // The platform receives 1 for paused and 0 for resumed; a running screen recording is
        // stopped on pause.
        UnityToPlatform.ActiveISARUnityPaused(pause ? 1 : 0);
        if (pause) {
            ScreenRecordBehaviour srb = GameObject.FindObjectOfType<ScreenRecordBehaviour> ();
            if(srb)
                srb.StopScreenRecording ();
        }
    }

    #region  1. start AR theme from cache
    public void StartThemeFromCache(string themeInfo) {
        UtilDebug.Log ("StartThemeFromCache : " + themeInfo);
        // Coroutines are started and stopped by name so a second call cancels a load still in
        // progress before starting the new one.
        StopCoroutine ("StartThemeFromCacheAsync");
        StartCoroutine ("StartThemeFromCacheAsync", themeInfo);
    }

    private IEnumerator StartThemeFromCacheAsync(string themeInfo) {
        UtilDebug.Log("StartThemeFromCacheAsync : " + themeInfo);
        // A status beyond STATUS_SEARCH means a theme is loaded; it is torn down and given half a
        // second to settle before the new one starts.
        if (MyISARUnity.arStatus > ARThemeStatus.STATUS_SEARCH) {
            DestroyThemeObjectWithType (0);
            ResetThemeDataStatus ();
            MyISARUnity.themeRotate = Vector3.zero;
            MyISARUnity.themeImageHidden = false;
            if (ISARDerivedBehaviour.Instance) {
                ISARDerivedBehaviour.Instance.SetFreeMode (false);
                ISARDerivedBehaviour.Instance.UpdateCameraPositionAndRotationNoAniamtion ();
            }

            yield return new WaitForSeconds (0.5f);
        } else {
            yield return new WaitForEndOfFrame ();
        }

        // Fields are width, height and target name; "200&100&cover" gives arThemeSize (20, 10) and
        // arThemeOffsetSize (100, 50).
        string[] themeDic = themeInfo.Split('&');
        float sx = float.Parse (themeDic[0]);
        float sy = float.Parse (themeDic[1]);
        string targetName = themeDic[2];

        // In MODE_DEPEND_ON the target name is stored but not passed to SetTargetName.
        if (MyISARUnity.arplayMode != ARPlayMode.MODE_DEPEND_ON) {
            MyISARUnity.SetTargetName(targetName);
        }
        MyISARUnity.targetName = targetName;
        MyISARUnity.arThemeSize = new Vector2 (sx / 10.0f, sy / 10.0f);
        MyISARUnity.arThemeOffsetSize = new Vector2 (sx, sy) / 2.0f;
        if (ISARDerivedBehaviour.Instance) {
            ISARDerivedBehaviour.Instance.UpdateCameraPositionAndRotationNoAniamtion ();
        }
        MyISARUnity.themeMode = ThemeMode.AR_MODE;
        ScanEnable (false);

        // Waits for the load to finish before starting the loading animation.
        yield return StartCoroutine (LoadARTheme (targetName));
        if (MyISARUnity.arplayMode != ARPlayMode.MODE_DEPEND_ON) {
            LoadLoadingAnimationObject ();
        }
        isSearchOther = false;
    }

    #endregion

    #region 2. startThemeFromSearch
        
    public void StartThemeFromSearch(string themeInfo) {
        UtilDebug.Log ("StartThemeFromSearch : " + themeInfo);
        if (MyISARUnity.arStatus > ARThemeStatus.STATUS_SEARCH) {
            DestroyThemeObjectWithType (0);
            ResetARStatus();
            ResetThemeDataStatus ();
        }
        string[] themeDic = themeInfo.Split('&');
        float sx = float.Parse (themeDic[0]);
        float sy = float.Parse (themeDic[1]);
        string targetName = themeDic[2];

        // An optional fourth field selects the model source: 2 maps to AR_MODE_FROM_OTHER and any
        // other number is cast straight to ThemeARModel. Without that field, themeARModelFrom
        // keeps its previous value.
        if (themeDic.Length > 3) {
            int themeARFrom = int.Parse (themeDic [3]);
            if (themeARFrom == 2) {
                MyISARUnity.themeARModelFrom = ThemeARModel.AR_MODE_FROM_OTHER;
            } else {
                MyISARUnity.themeARModelFrom = (ThemeARModel)int.Parse (themeDic [3]);
            }
        }

        if (MyISARUnity.arplayMode != ARPlayMode.MODE_DEPEND_ON) {
            MyISARUnity.SetTargetName(targetName);
        }
        MyISARUnity.targetName = targetName;
        MyISARUnity.arThemeSize = new Vector2 (sx / 10.0f, sy / 10.0f);
        MyISARUnity.arThemeOffsetSize = new Vector2 (sx, sy) / 2.0f;
        if (ISARDerivedBehaviour.Instance) {
            // A theme from search stays in AR mode at the default camera pose. Other sources orbit
            // the camera, and only source value 2 stays in AR mode.
            if (MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_SEARCH) {
                MyISARUnity.themeMode = ThemeMode.AR_MODE;
                ISARDerivedBehaviour.Instance.UpdateCameraPositionAndRotationNoAniamtion ();
            } else {
                ISARDerivedBehaviour.Instance.UpdateCameraRotateAround ();
                int themeARFrom = themeDic.Length > 3 ? int.Parse (themeDic [3]) : 0;
                if (themeARFrom == 2) {
                    MyISARUnity.themeMode = ThemeMode.AR_MODE;
                } else {
                    MyISARUnity.themeMode = ThemeMode.UnAR_MODE;
                }
            }
        }
        ISARDerivedBehaviour.Instance.EnableGYROInput (true);
        // Unlike the cache path, the load is not awaited; it reads isSearchOther only after its
        // first one-frame yield, so the assignment below takes effect.
        StartCoroutine (LoadARTheme(targetName));
        ScanEnable (false);

        if (MyISARUnity.arplayMode != ARPlayMode.MODE_DEPEND_ON) {
            LoadLoadingAnimationObject ();
        }
        isSearchOther = false;
    }
    #endregion

    #region 3. startThemeFromOther
    public void StartThemeFromOther(string themeInfo) {
        UtilDebug.Log ("StartThemeFromOther : " + themeInfo);
        if (MyISARUnity.arStatus > ARThemeStatus.STATUS_SEARCH) {
            DestroyThemeObjectWithType (0);
            ResetARStatus();
            ResetThemeDataStatus ();
        }

        ISARDerivedBehaviour.Instance.EnableGYROInput (true);
        string[] themeDic = themeInfo.Split('&');
        float sx = float.Parse (themeDic[0]);
        float sy = float.Parse (themeDic[1]);
        string targetName = themeDic[2];

        MyISARUnity.SetTargetName (targetName);
        MyISARUnity.targetName = targetName;
        MyISARUnity.arThemeSize = new Vector2 (sx / 10.0f, sy / 10.0f);
        MyISARUnity.arThemeOffsetSize = new Vector2 (sx, sy) / 2.0f;
        // Themes started this way always run in non-AR mode with tracking stopped.
        MyISARUnity.themeMode = ThemeMode.UnAR_MODE;
        if (ISARDerivedBehaviour.Instance) {
            ISARDerivedBehaviour.Instance.UpdateCameraRotateAround ();
        }

        StartCoroutine (LoadARTheme(targetName));
        ScanEnable (false);
        LoadLoadingAnimationObject ();
        ISARDerivedBehaviour.Instance.StopAR();
        // Read by LoadARTheme one frame later, so touch input begins as if tracking were lost.
        isSearchOther = true;
        // Switches to the rear camera when the front one is active.
        if (ISARCamera.Instance.arCameraDirection == ISARCamera.CameraDirection.CAMERA_FRONT) {
            ISARDerivedBehaviour.Instance.SwitchCamera ();
        }
    }
    #endregion

    #region 4. Add a function InitARTheme
    public void InitARTheme(string targetName) {
        if (MyISARUnity.arStatus > ARThemeStatus.STATUS_SEARCH) {
            DestroyThemeObjectWithType (0);
            ResetARStatus();
            ResetThemeDataStatus ();
        }

        StartCoroutine (LoadARTheme (targetName));
    }
    #endregion

    #region 5. load Theme
    IEnumerator LoadARTheme(string targetName) {
        
        // The theme comes from the Resources prefab "ARTheme"; yielding the new object waits one
        // frame before it is positioned and started.
        mARThemeObject = (GameObject)GameObject.Instantiate(Resources.Load("ARTheme"));
        yield return mARThemeObject;
        mARThemeObject.transform.localPosition = new Vector3 (0, 0, 0);
        FingerUtils.fullScreenContrlGo_Theme = mARThemeObject;
        // STATUS_INIT is reported before ISARThemeStart runs.
        UnityToPlatform.U2PIASRThemeStatus(ARThemeStatus.STATUS_INIT);

        ISARThemeManager themeManager = mARThemeObject.GetComponent<ISARThemeManager> ();
        if (themeManager) {
            themeManager.ISARThemeStart ();
        }

        if (isSearchOther) {
            ISARThemeDerivedManager.Instance.BeginTouchFinger (true);
        } else {
            // Touch input begins in lost mode when tracking is currently lost.
            bool isLost = MyISARUnity.trackingStatus == TrackingStatus.LOST ? true : false;
            if (ISARThemeDerivedManager.Instance) {
                ISARThemeDerivedManager.Instance.BeginTouchFinger (isLost);
            }
        }

        if (MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_OTHER) {
            ISARThemeDerivedManager.Instance.ResetInitPoint ();
        }
        
        // Hiding on tracking loss is enabled separately for search-sourced and other-sourced
        // themes. The theme starts hidden only when hiding is enabled for its source, it is in AR
        // mode and tracking is lost; in every other case it is shown.
        bool bSupport = ((ISARThemeDerivedManager.isSupportShowAndHideWithTrackingStatus && MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_SEARCH) || (ISARThemeDerivedManager.isSupportShowAndHideWithTrackingStatus_FromDiscovery && MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_OTHER));
        if (bSupport && MyISARUnity.themeMode == ThemeMode.AR_MODE && MyISARUnity.trackingStatus == TrackingStatus.LOST) {
            if (ISARThemeDerivedManager.Instance) {
                ISARThemeDerivedManager.Instance.ThemeShowAndHide (false);
            }
        } else {
            if (ISARThemeDerivedManager.Instance) {
                ISARThemeDerivedManager.Instance.ThemeShowAndHide (true);
            }
        }

        // SLAM tracking or an other-sourced theme switches to free mode; the extra frame lets that
        // take effect before the pose is reset.
        if (YXSLAMVARManager.ISARGetTrackMode () == TrackMode.SLAM || MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_OTHER) {
            ISARDerivedBehaviour.Instance.FreeMode = true;
            yield return null;
            ISARDerivedBehaviour.Instance.ResetARThemePositionAndAngle (false);
        }

        YXSLAMVARManager.ISARGetTrackMode ();
        if (YXSLAMVARManager.ISARGetTrackMode () == TrackMode.SLAM || YXSLAMVARManager.ISARGetTrackMode () == TrackMode.MarkerLess) {
            // SLAM and MarkerLess tracking start AR at the screen centre, for example (540, 960)
            // on a 1080x1920 screen.
            YXSLAMVARManager.StartAR (new Vector2 (Screen.width / 2.0f, Screen.height / 2.0f));
        }
    }
    #endregion

    #region  6. theme hidden
    public void ThemeHidden(string hidden) {
        GameController gc = GameObject.FindObjectOfType<GameController> ();
        // Ignored while a GameController exists and reports its load unfinished.
        if (gc != null && gc.isLoadOk == false) {
            return;
        }

        if (mARThemeObject == null) {
            return;
        }
        // Substring match on "true", unlike SetThemeHidden, which needs an exact "true".
        if (hidden.Contains ("true")) {
            mARThemeObject.SetActive (false);
        } else {
            mARThemeObject.SetActive (true);
        }
    }
    #endregion

    #region 7. Exit  AR state
    public void ResetARStatus() {
        ISARDerivedBehaviour.Instance.FreeMode = false;

        // Teardown depends on play mode: XML stops tracking and destroys all datasets, DEPEND_ON
        // only leaves free mode, and CACHE deactivates cached datasets, stops tracking and clears
        // the target name.
        if (MyISARUnity.arplayMode == ARPlayMode.MODE_XML) {
            if (ISARDerivedBehaviour.Instance) {
                ISARDerivedBehaviour.Instance.StopAR ();
            }
            DataSetLoadBehaviour.Instance.DestroyAllDataSets (true);
        } else if (MyISARUnity.arplayMode == ARPlayMode.MODE_DEPEND_ON) {
        } else if (MyISARUnity.arplayMode == ARPlayMode.MODE_CACHE) {
            if (DataSetLoadBehaviour.Instance) {
                DataSetLoadBehaviour.Instance.ActiveCacheDatasets(false);
            }
            if (ISARDerivedBehaviour.Instance) {
                ISARDerivedBehaviour.Instance.StopAR ();
            }
            ISARDerivedBehaviour.Instance.ClearTargerName ();
        }
    }
    #endregion

    #region 8. reset Theme Status
    public void ResetThemeDataStatus() {
        MyISARUnity.themeImageHidden = false;
        MyISARUnity.themeRotate = Vector3.zero;
        MyISARUnity.downloadResourcesError = false;
        if (ISARDerivedBehaviour.Instance) {
            ISARDerivedBehaviour.Instance.SetFreeMode (false);
            ISARDerivedBehaviour.Instance.UpdateCameraPositionAndRotationNoAniamtion ();
        }
        // STATUS_UNINIT is reported after local flags and the camera pose are reset.
        UnityToPlatform.U2PIASRThemeStatus (ARThemeStatus.STATUS_UNINIT);
    }
    #endregion


    #region 9. Destroy Theme Object
    public void DestroyThemeObjectWithType(int type) {
        // The type is read later by ClearAsset: 1 makes it report destroy completion to the
        // platform, while 0, used by the start paths, reports nothing.
        MyISARUnity.iTypeDestroy = type;
        DestroyThemeObject ();
    }
    public void DestroyThemeObject() {
        
        if (mARThemeObject != null) {
            Destroy (mARThemeObject);
            mARThemeObject = null;
            // Custom audio is stopped only when there was a theme object to destroy.
            MyISARUnity.StopCustomAudio ();
        }
        // Android audio objects and scene cleanup are both delayed 0.5 seconds, so Destroy calls
        // made here have completed before they run.
        StartCoroutine (DelayProcessAndroidAudio());
        DisableModelLight ();
        StartCoroutine (ClearAsset ());
        DestoryLoadingAnimationObject ();

        Resources.UnloadUnusedAssets ();
        System.GC.Collect ();
    }


    IEnumerator DelayProcessAndroidAudio() {
        yield return new WaitForSeconds (0.5f);
        MyISARUnity.RemoveAllJavaObject ();
    }
    #endregion

    #region 9.destroy ARTheme
    public void DestroyARTheme(string type) {
        // Stores the platform's destroy type, which is echoed back in ISARDestroyThemeOkHanlder.
        MyISARUnity.androidDestoryType = int.Parse (type);
        DestroyARTheme ();
    }
    public void DestroyARTheme() {
        // A loaded theme reports completion later, from ClearAsset, because it is destroyed with
        // type 1. During search or before it, completion is reported at once.
        if (MyISARUnity.arStatus > ARThemeStatus.STATUS_SEARCH) {
            DestroyThemeObjectWithType (1);
            ResetARStatus ();
            ResetThemeDataStatus ();
        } else if (MyISARUnity.arStatus == ARThemeStatus.STATUS_SEARCH) {
            ScanEnable (false);
            UnityToPlatform.ISARDestroyThemeOkHanlder(MyISARUnity.androidDestoryType);
        } else {
            UnityToPlatform.ISARDestroyThemeOkHanlder(MyISARUnity.androidDestoryType);
        }
        // Every branch leaves themeMode at AR_MODE for the next theme.
        MyISARUnity.themeMode = ThemeMode.AR_MODE;
    }

    IEnumerator ClearAsset() {
        yield return new WaitForSeconds (0.5f);
        // Cleanup runs only when status is STATUS_UNINIT after the delay. It destroys every scene
        // object whose name is not in this list, including children of listed objects if their own
        // names are not listed.
        if (MyISARUnity.arStatus == ARThemeStatus.STATUS_UNINIT) {
            UnityEngine.Object[] gameObjects = UnityEngine.Object.FindSceneObjectsOfType (typeof(Transform));
            for (int i = gameObjects.Length - 1; i > -1; --i) {
                Transform go = (Transform)gameObjects [i];
                if (!go.name.Equals ("ISARCamera") && !go.name.Equals ("CameraBackground") && !go.name.Equals ("Light")
                         && !go.name.Equals("Plane") && !go.name.Equals("ShadowPlane_2") && !go.name.Equals("ShadowPlane") 
                        && !go.name.Equals("Shadowlight") && !go.name.Equals("ShadowPl") && !go.name.Equals ("Sphere") 
                        && !go.name.Equals ("MessengerHelperClick") && !go.name.Equals ("FullScreenTouchGameObject") 
                        && !go.name.Equals ("MessengerHelperClickRaycastEvent") && !go.name.Equals ("raycastUI") 
                        && !go.name.Equals ("Canvas") && !go.name.Equals ("raycastUI0")  && !go.name.Equals ("raycastUI1") 
                        && !go.name.Equals ("raycastUI2") && !go.name.Equals ("EventSystem") && !go.name.Equals ("SLAMCheckHitPlane")) {
                    Destroy (go.gameObject);
                    // Nulling go stops the ShadowPlane_2 check below from touching a destroyed
                    // object; ShadowPlane_2 itself is kept but deactivated.
                    go = null;
                }
                if (go != null && go.name.Equals ("ShadowPlane_2")) {
                    go.gameObject.SetActive (false);
                }
            }
        }

        Resources.UnloadUnusedAssets ();
        System.GC.Collect ();
        ISARDerivedBehaviour.Instance.ShowOrHideShadowPlane (false);
        // Only type 1 teardowns, from DestroyARTheme, tell the platform the destroy is finished.
        if(MyISARUnity.iTypeDestroy == 1) {
            UnityToPlatform.ISARDestroyThemeOkHanlder(MyISARUnity.androidDestoryType);
        }
    }
    #endregion

    #region 10. setmode
    public void SetPlayMode(string mode) {
        // The integer is cast directly to ARPlayMode; switching to XML mode discards every loaded
        // dataset.
        MyISARUnity.arplayMode = (ARPlayMode)int.Parse (mode);
        if (MyISARUnity.arplayMode == ARPlayMode.MODE_XML) {
            DataSetLoadBehaviour.Instance.DestroyAllDataSets (true);
        }
    }
    #endregion
    #region 11.
    public void SetUDID(string udid) {
        MyISARUnity.UDID = udid;
    }
    #endregion

    public void ClearARTarger() {
        ISARDerivedBehaviour.Instance.ClearTargerName ();
    }

    #region 14. Server URL
    public void SetServerURL(string url) {
        MyISARUnity.serverURL = url;
    }
    #endregion

    #region 15. Screen Capture
    private void MakeScreenCapture() {
        // Always uses the half-size capture.
        StartCoroutine (GetCaptureAndroid ());
    }

    IEnumerator GetCapture() {
        // ReadPixels must wait until the frame has finished rendering, or it reads an incomplete
        // back buffer.
        yield return new WaitForEndOfFrame ();

        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D (width, height, TextureFormat.RGB24, false);
        tex.ReadPixels (new Rect (0, 0, width, height), 0, 0);
        tex.Apply ();

        byte[] imageByte = tex.EncodeToJPG ();
        string imagePath = Application.persistentDataPath + "/capture.jpg";
        // Overwrites capture.jpg on every call; the 0.1-second wait below comes before the
        // platform is told the path.
        File.WriteAllBytes (imagePath, imageByte);
        imageByte = null;
        Destroy (tex);
        tex = null;

        yield return new WaitForSeconds (0.1f);
        UnityToPlatform.U2PISARCaptureScreenCompletion (imagePath);
    }

    IEnumerator GetCaptureAndroid() {
        yield return new WaitForEndOfFrame ();

        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D (width, height, TextureFormat.RGB24, false);
        tex.ReadPixels (new Rect (0, 0, width, height), 0, 0);
        tex.Apply ();

        tex.filterMode = FilterMode.Point;
        // Blitting into a half-size render texture with point filtering downsamples the capture.
        // For example, 1080x1920 becomes 540x960, and integer division drops the last pixel on odd
        // sizes.
        RenderTexture rt = RenderTexture.GetTemporary (width/2, height/2);
        rt.filterMode = FilterMode.Point;
        RenderTexture.active = rt;
        Graphics.Blit (tex, rt);

        Texture2D newTex = new Texture2D(width/2, height/2, TextureFormat.RGB24, false);
        newTex.ReadPixels (new Rect (0, 0, width/2, height/2), 0, 0);
        newTex.Apply ();
        // The active render texture is cleared before the temporary one is released.
        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary (rt);

        byte[] imageByte = newTex.EncodeToJPG ();
        string imagePath = MyISARUnity.saveDataPath + "/capture.jpg";
        File.WriteAllBytes (imagePath, imageByte);
        imageByte = null;
        Destroy (tex);
        tex = null;
        Destroy (newTex);

        yield return new WaitForSeconds (0.1f);
        UnityToPlatform.U2PISARCaptureScreenCompletion (imagePath);
    }
    #endregion

    #region start Search
    public void StartSearch() {
        // Search status is set before tracking starts so DetectLocalDataset sees it. XML mode goes
        // straight to a camera image request, while CACHE mode first tries local datasets.
        MyISARUnity.arStatus = ARThemeStatus.STATUS_SEARCH;
        ScanEnable (true);

        if (ISARDerivedBehaviour.Instance) {
            if (MyISARUnity.arplayMode == ARPlayMode.MODE_XML) {
                ISARDerivedBehaviour.Instance.StopAR ();
                StartCoroutine (CameraImageRequest ());
            } else if (MyISARUnity.arplayMode == ARPlayMode.MODE_CACHE) {
                ISARDerivedBehaviour.Instance.StartAR ();
                DataSetLoadBehaviour.Instance.ActiveCacheDatasets (true);
                // Started by name so StopSearch can cancel it.
                StartCoroutine ("DetectLocalDataset");
            }
        }
    }

    public void StopSearch() {
        ISARDerivedBehaviour.Instance.StopAR ();
        DataSetLoadBehaviour.Instance.ActiveCacheDatasets (false);
        StopCoroutine ("DetectLocalDataset");
    }

    IEnumerator DetectLocalDataset() {
        yield return new WaitForSeconds (1f);
        // If no target has changed the status within one second, local tracking is stopped and the
        // search falls back to a camera image request.
        if (MyISARUnity.arStatus == ARThemeStatus.STATUS_SEARCH) {
            ISARDerivedBehaviour.Instance.StopAR ();
            DataSetLoadBehaviour.Instance.ActiveCacheDatasets (false);
            yield return new WaitForSeconds (0.1f);
            yield return StartCoroutine (CameraImageRequest ());
        }
    }
    #endregion

    #region launch camera image request
    IEnumerator CameraImageRequest() {
        yield return new WaitForEndOfFrame ();
    }

    public void StartCamera() {
        if (!ISARCamera.Instance.Start ()) {
        }
    }

    public void StopCamera() {
        if (!ISARCamera.Instance.Stop ()) {
        }

        // Clears the colour buffer to opaque black, leaving depth untouched.
        GL.Clear (false, true, new Color (0, 0, 0, 1));
    }
    #endregion

    #region 19 frameAnimation load and destory
    /// <summary>
    /// Empty here; subclasses may override these to show and remove a loading animation.
    /// </summary>
    public virtual void LoadLoadingAnimationObject() {
    }

    public virtual void DestoryLoadingAnimationObject() {
    }
    #endregion

    public void ScanEnable(bool enable) {
        ISARCameraEffectBehaviour.Instance.SetScanEnable (enable);
    }
        
    #region Set Theme's graph can't display in the  ISAR
    public void SetThemeHidden(string hidden) {
        if (mARThemeObject == null) {
            return;
        }
        if (hidden.Equals ("true")) {
            mARThemeObject.SetActive (false);
        } else {
            mARThemeObject.SetActive (true);
        }
    }
    #endregion

    #region model illumination
    public void EnableModelLight(float lightIntensity) {
        if (modelLight != null) {
            modelLight.SetActive (true);
            // Requires a Light component on modelLight.
            modelLight.GetComponent<Light> ().intensity = lightIntensity;
        }
    }

    public void DisableModelLight() {
        if (modelLight != null) {
            modelLight.SetActive (false);
        }
    }
    #endregion

}
