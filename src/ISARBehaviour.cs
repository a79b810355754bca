/*
 * Drives an AR camera's Unity Camera. On wake it asks for webcam permission, waits for a
 * permission flag, starts the native camera and sets a projection matrix taken from the native
 * wrapper and scaled to the video aspect. Each frame, Update polls the native pose through
 * CheckImageTracking and writes it to the transform unless a camera animation is running. When
 * tracking is lost in free mode, the gyroscope drives the rotation instead. Tracking state is
 * shared through static MyISARUnity fields, and camera switching and app pause/resume tear down
 * and rebuild the native camera in coroutines.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;


public abstract class ISARBehaviour : MonoBehaviour
{
    /// <summary>
    /// "NotFound" is the sentinel for no target; ClearTargerName restores it.
    /// </summary>
    private string currentTargteName = "NotFound";
    public string CurrentTargteName
    {
        get
        {
            return currentTargteName;
        }
        set
        {
            // A null assignment is ignored and the old name kept; SetTargetName writes the field
            // directly and skips this check.
            if (value != null)
            {
                currentTargteName = value;
            }
        }
    }
    protected ISARBehaviour() { }

    /**
     * 用于Inspector隐藏变量
     */
    //gravity mode
    private bool mFreeMode = false;
    [HideInInspector]
    [SerializeField]
    public int trackerNum = 0;
    //值为ture支持自由模式
    [SerializeField, HideInInspector]
    private bool isSupportFreeModeReal = false;
    //isSupportFreeModeReal 是否支持自由模式
    public bool isSupportFreeMode {
        // In ALL or SLAM track mode free mode counts as supported whatever the serialized flag
        // says; the setter only changes that flag.
        get {
            if (YXSLAMVARManager.ISARGetTrackMode() == TrackMode.ALL ||
                YXSLAMVARManager.ISARGetTrackMode() == TrackMode.SLAM) {
                return true;
            }
            return isSupportFreeModeReal;
        }
        set {
            isSupportFreeModeReal = value;
        }
    }

    public bool FreeMode
    {
        get
        {
            return mFreeMode;
        }
        set
        {
            // StartFreeModel or StopFreeModel runs before mFreeMode changes, so they still see the
            // previous value.
            if (value)
            {
                StartFreeModel();
            }
            else
            {
                StopFreeModel();
            }
            mFreeMode = value;
        }
    }

    [HideInInspector, SerializeField]
    public Camera cameraObject;


    private void Awake()
    {
        // The Camera on this GameObject is cached here; UpdateProjection reads its clip planes and
        // writes its projection matrix through this reference.
        cameraObject = this.gameObject.GetComponent<Camera>();
        StartCoroutine(RequestAndInitCamera());
    }


    private void Start()
    {
        initShadow();
        YXSLAMVARManager.ISARGetTrackMode();
    }

    protected virtual void initShadow()
    {
    }
    private IEnumerator RequestAndInitCamera()
    {
        // Reports camera status to the platform, then waits for the permission prompt and, after
        // it, for MyISARUnity.bRequestPermissions, checking once per frame. With permission it
        // initializes the default camera and disables this behaviour if that fails. When Start
        // succeeds the background plane is told its config changed, and UpdateProjection then runs
        // after either branch.
        UnityToPlatform.U2PIASRThemeStatus(ARThemeStatus.STATUS_CAMERA);

        // 请求或向用户询问摄像头权限
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);

        while (!MyISARUnity.bRequestPermissions)
        {
            yield return new WaitForEndOfFrame();
        }

        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
        {
            if (!ISARCamera.Instance.Init(ISARCamera.CameraDirection.CAMERA_DEFAULT))
            {
                this.enabled = false;
            }
            else if (ISARCamera.Instance.Start())
            {
                CameraPlaneBehaviour cp = UnityEngine.Object.FindObjectOfType<CameraPlaneBehaviour>();
                if (cp != null)
                {
                    cp.OnVideoBackgroundConfigChanged();
                }
            }

            UpdateProjection();
        }
    }

    /**
     * 切换摄像头的方法
     */
    public void SwitchCamera()
    {
        // The background texture, AR and the native camera are all torn down first; the camera is
        // rebuilt in the other direction one frame later by DelayFlipCamera.
        CameraPlaneBehaviour player = UnityEngine.Object.FindObjectOfType<CameraPlaneBehaviour>();
        if (player != null)
        {
            player.DestroyCameraTexture();
        }
        ISARDerivedBehaviour.Instance.StopAR();
        ISARCamera.Instance.Stop();
        ISARCamera.Instance.Deinit();

        StartCoroutine(DelayFlipCamera());
    }

    IEnumerator DelayFlipCamera()
    {
        yield return new WaitForEndOfFrame();
        // Front flips to back, and any other direction goes to front. If Init or Start fails the
        // coroutine ends without updating the projection or notifying the platform.
        if (!ISARCamera.Instance.Init(ISARCamera.Instance.arCameraDirection == ISARCamera.CameraDirection.CAMERA_FRONT ? ISARCamera.CameraDirection.CAMERA_BACK : ISARCamera.CameraDirection.CAMERA_FRONT))
        {
            yield break;
        }
        if (!ISARCamera.Instance.Start())
        {
            yield break;
        }
        UpdateProjection();
        CameraPlaneBehaviour cp = UnityEngine.Object.FindObjectOfType<CameraPlaneBehaviour>();
        if (cp != null)
        {
            cp.OnVideoBackgroundConfigChanged();
        }

        // The platform is told about the new camera 0.1 s after the projection and background have
        // been refreshed.
        yield return new WaitForSeconds(0.1f);
        UnityToPlatform.ActiveISARCameraIsChanged();
    }

    /* 
     * 打开手机闪光灯的方法
     * */
    public void OpenFlashTorch()
    {
        ISARCamera.Instance.SetFlashTorchMode(true);
    }

    /* 
     * 关闭手机闪光灯的方法
     * */
    public void CloseFlashTorch()
    {
        ISARCamera.Instance.SetFlashTorchMode(false);
    }

    /* 
     * 设置摄像完持续自动对焦方法
     * */
    public void SetCameraFocusMode()
    {
        ISARCamera.Instance.SetFocusMode(ISARCamera.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
    }

    //显示分辨率设置
    public void ResetScreenSize()
    {
        // Only shrinks: when the current width is over 640, the height is scaled by the same ratio
        // and rounded up to even. Example: 1080x1920 gives 1920*640/1080 = 1137 in integer
        // division, which is odd, so 640x1138 is set full screen.
        int dstWidth = 640;//设置实际可用显示分辨率
        int srcWidth = Screen.currentResolution.width;
        if (srcWidth > dstWidth)
        {
            int height = Screen.currentResolution.height;
            int dstHeight = Mathf.FloorToInt(height * dstWidth / srcWidth);
            if (dstHeight % 2 != 0)
            {
                dstHeight++;
            }
            Screen.SetResolution(dstWidth, dstHeight, true);
        }
    }

    public void ClearTargerName()
    {
        currentTargteName = "NotFound";
    }
    public void SetTargetName(string name)
    {
        currentTargteName = name;
    }
    //检查图像跟踪
    private void CheckImageTracking()
    {
        // The pose is read only while both the camera and AR are running. Status 0 means tracking
        // and any other value means lost. UpdateTrackingStatus is called on a change, or once
        // after AR starts because of the first-update flag.
        if (ISARCamera.Instance.CameraIsRun() && ISARWrapper.Instance.ISARIsRun())
        {
            ISARWrapper.Instance.ISARUpdateCameraPose(ref poseD);

            	var status = poseD.status == 0 ? TrackingStatus.TRACKING : TrackingStatus.LOST;
            	if (MyISARUnity.trackingStatus != status || MyISARUnity.bStartARFirstUpdateTrackStatus)
            	{
            	    MyISARUnity.bStartARFirstUpdateTrackStatus = false;
            	    UpdateTrackingStatus(status);
            	}
            	if (status == TrackingStatus.TRACKING && !isMakeAnimation)
            	{
            	    // x and z are shifted by the theme offset (offset.x from x, offset.y from z)
            	    // and y is kept. The orientation is copied as x, y, z, w. Both are skipped
            	    // while isMakeAnimation is set, so an animation is not overwritten.
            	    transform.localPosition = new Vector3(poseD.position[0] - MyISARUnity.arThemeOffsetSize.x, poseD.position[1], poseD.position[2] - MyISARUnity.arThemeOffsetSize.y);
            	    transform.rotation = new Quaternion(poseD.orientation[0], poseD.orientation[1], poseD.orientation[2], poseD.orientation[3]);
            	    
            	}
        }

    }

    void Update()
    {

        // Only IMAGE and ALL modes poll. In ALL mode while lost, polling is every frame until
        // fDelayTimeStartAR has passed since AR began, and after that at most once per
        // fDelayTimeTrackLostFixModel (1 s), timed by fBeginTimeTrackLostFixModel.
        if (MyISARUnity.trackMode == TrackMode.IMAGE || MyISARUnity.trackMode == TrackMode.ALL)
        {
            if (MyISARUnity.trackMode == TrackMode.ALL)
            {
                if (MyISARUnity.trackingStatus == TrackingStatus.LOST)
                {
                    if (Time.time - MyISARUnity.fBeginTimeStartAR > MyISARUnity.fDelayTimeStartAR)
                    {
                        if (Time.time - fBeginTimeTrackLostFixModel > this.fDelayTimeTrackLostFixModel)
                        {
                            fBeginTimeTrackLostFixModel = Time.time;
                            CheckImageTracking();
                        }
                    }
                    else
                    {
                        CheckImageTracking();
                    }
                }
                else
                {
                    CheckImageTracking();
                }
            }
            else
            {
                CheckImageTracking();
            }

            
        }

        // Gyro rotation applies only when tracking is lost, free mode is on, the model comes from
        // AR_MODE_FROM_OTHER and free mode is supported. The result is initialRotation *
        // gyroInitialRotation * attitude * rotFix.
        if (MyISARUnity.trackingStatus == TrackingStatus.LOST && mFreeMode && MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_OTHER && this.isSupportFreeMode)
        {
            if (gyro == null || !Input.gyro.enabled)
            {
                return;
            }
            Quaternion rot = gyroInitialRotation * gyro.attitude * rotFix;
            transform.localRotation = initialRotation * rot;
        }
    }

    //相机移动动画的时候屏蔽掉图像跟踪使用
    [HideInInspector]
    [SerializeField]
    public bool isMakeAnimation = false;
    /// <summary>
    /// Clearing the flag lets CheckImageTracking write poses again.
    /// </summary>
    public void cameraAnimationCompleted()
    {
        isMakeAnimation = false;
    }

    //摄像头sdk信息变化摄像头矩阵变化
    private void UpdateProjection()
    {
        // The 16 native values fill the matrix through its index, which is column-major. camRatio
        // is the width the video would span at full screen height, and m[0] is scaled by camRatio
        // / Screen.width. Example: with a 640x480 image on a 1920x1080 screen, camRatio =
        // 480*1080/640 = 810 and m[0] is multiplied by 0.421875.
        Matrix4x4 m = Matrix4x4.identity;
        float[] v = ISARWrapper.Instance.GetProjectionMatrixForAndroid(cameraObject.nearClipPlane, cameraObject.farClipPlane, 0);
        for (int i = 0; i < 16; i++)
        {
            m[i] = v[i];
        }
        var size = ISARRenderer.Instance.GetVideoTextureInfo();

        float camRatio = (size.imageSize.y * Screen.height) / size.imageSize.x;
        float win_height = Screen.height;

        if (camRatio != Screen.width)
        {
            float xRatio = (camRatio / Screen.width);
            m[0] *= xRatio;
        }

        if (win_height != Screen.height)
        {
            float yRatio = (win_height / Screen.height);

            m[5] *= yRatio;
        }

        cameraObject.projectionMatrix = m;

    }

    public virtual void StartAR()
    {
        ISARWrapper.Instance.StartAR();
    }

    public virtual void StopAR()
    {
        ISARWrapper.Instance.StopAR();
    }

    public void LoadTemplate(string filePath)
    {
        ISARWrapper.Instance.ISARLoadTempLate(filePath);
    }


    /// <summary>
    /// The base only stores the status in MyISARUnity.trackingStatus, which CheckImageTracking
    /// compares against on each poll and which Update reads.
    /// </summary>
    public virtual void UpdateTrackingStatus(TrackingStatus status)
    {
        MyISARUnity.trackingStatus = status;

    }


    /// <summary>
    /// Empty hook for subclasses.
    /// </summary>
    public virtual void ARThemeChanged(string themeName, Vector2 size)
    {
    }


    /**
     * 自由模式
     */

    #region Free Mode
    private Gyroscope gyro;//陀螺仪插件
    /*
     * 启动陀螺仪
	 */
    private bool isMoveThemeToScreen = false;
    private float checkThemeInScreenTimer = 0;
    public void StartFreeModel()
    {
        // Support is checked on the shared ISARDerivedBehaviour instance, not on this object. The
        // gyro is enabled if it was never fetched or is off. The base rotation is fixed at
        // Euler(90,0,0)*Euler(0,0,180) whenever Input.gyro is non-null, and the gyro offset and
        // screen-check state are reset.
        if (!ISARDerivedBehaviour.Instance.isSupportFreeMode)
        {
            return;
        }
        if (gyro == null || (gyro != null && !gyro.enabled))
        {
            EnableGYROInput(true);
        }
        if (Input.gyro != null)
        {
            initialRotation = Quaternion.Euler(90, 0, 0) * Quaternion.Euler(0, 0, 180);
        }
        else
        {
            initialRotation = this.transform.localRotation * Quaternion.Euler(0, 0, 180);
        }
        checkThemeInScreenTimer = 0;
        isMoveThemeToScreen = false;
        gyroInitialRotation = Quaternion.identity;
        moveToQuaternion = gyroInitialRotation;
        isReset = false;

    }

    /*
     * 关闭陀螺仪
	 */
    public void StopFreeModel()
    {
        // Only the screen-check timer and move flag are reset; the gyro stays enabled, and Update
        // stops rotating because the FreeMode setter clears mFreeMode.
        if (!ISARDerivedBehaviour.Instance.isSupportFreeMode)
        {
            return;
        }
        checkThemeInScreenTimer = 0;
        isMoveThemeToScreen = false;
    }

    public void EnableGYROInput(bool enabled)
    {
        if (!ISARDerivedBehaviour.Instance.isSupportFreeMode)
        {
            return;
        }
        // Input.gyro is fetched only once, and rotFix is then set to a 180° turn about z.
        if (gyro == null)
        {
            gyro = Input.gyro;
            rotFix = new Quaternion(0, 0, -1f, 0);
        }
        gyro.enabled = enabled;
    }

    public virtual void CheckThemeIsInScreen()
    {

    }


    //MARK:自由模式移动时的效果
    Quaternion moveToQuaternion;
    Quaternion rotFix;//陀螺仪移动的方向需要修正方向

    private Quaternion initialRotation;//陀螺仪初始化的方向   
    Quaternion gyroInitialRotation;

    private bool isReset = false;


    /*
     * 相机方向归一化
	 */
    protected void ResetGyroPosition()
    {
        // Reads gyro.attitude, so the gyro has to have been fetched by EnableGYROInput.
        // moveToQuaternion becomes the inverse of the current attitude and the base rotation
        // becomes Euler(90,0,180).
        if (!ISARDerivedBehaviour.Instance.isSupportFreeMode)
        {
            return;
        }
        if (!isReset)
        {
            isReset = true;
        }
        moveToQuaternion = Quaternion.Inverse(gyro.attitude);
        initialRotation = Quaternion.Euler(90, 0, 180);
        isMoveThemeToScreen = true;
    }
    #endregion



    //安卓
    Quaternion initialTransfrom;
    //切换回来时需要刷新
    private void OnApplicationPause(bool pause)
    {
        // On pause a running camera is deinitialized and the gyro disabled. On resume, free mode
        // restarts the gyro after a delay. An uninitialized camera is rebuilt, with directions
        // below CAMERA_FRONT mapped to back and others to front; an initialized one is just
        // restarted.
        if (pause)
        {
            if (ISARCamera.Instance.CameraIsRun())
            {
                ISARCamera.Instance.Deinit();
            }
            if (gyro != null) {
                gyro.enabled = false;
            }
        }
        else
        { // resume
            if (mFreeMode)
            {
                coroutine = StartCoroutine("DelayResetGyroForAndroid");
            }
            
            // The cast requires ISARCamera.Instance to be an ISARCameraImpl.
            if (!((ISARCameraImpl)ISARCamera.Instance).mCameraIsInit)
            {
                ISARCamera.CameraDirection tCam = ISARCamera.Instance.arCameraDirection < ISARCamera.CameraDirection.CAMERA_FRONT ? ISARCamera.CameraDirection.CAMERA_BACK : ISARCamera.CameraDirection.CAMERA_FRONT;
                StartCoroutine(RequestAndInitCamera_Restart(tCam));
            }
            else
            {
                ISARCamera.Instance.Start();
            }
        }
    }


    /// <summary>
    /// Like RequestAndInitCamera, but it sends no platform status and has no permission-flag wait,
    /// projection update or background notification.
    /// </summary>
    private IEnumerator RequestAndInitCamera_Restart(ISARCamera.CameraDirection pCamera)
    {
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);

        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
        {
            if (!ISARCamera.Instance.Init(pCamera))
            {
                this.enabled = false;
                yield break;
            }

            if (!ISARCamera.Instance.Start())
            {
                yield break;
            }

        }
    }

    /// <summary>
    /// After resume the gyro is refetched and held off for 0.5 s, then re-enabled, a full second
    /// after the coroutine starts.
    /// </summary>
    private IEnumerator DelayResetGyroForAndroid()
    {
        //等待0.5秒
        yield return new WaitForSeconds(0.5f);
        gyro = Input.gyro;
        if (gyro != null)
        {
            gyro.enabled = false;
        }


        //等待0.5秒
        yield return new WaitForSeconds(0.5f);

        gyro.enabled = true;
    }
    /// <summary>
    /// Reused buffer that ISARUpdateCameraPose fills by ref on each poll.
    /// </summary>
    private PoseData poseD = new PoseData();

    /// <summary>
    /// Starting at -1 lets the first throttled poll pass at once.
    /// </summary>
    private float fBeginTimeTrackLostFixModel = -1;
    private float fDelayTimeTrackLostFixModel = 1;
    private Vector3 mTrackingPosition;
    private Quaternion mTrackingOrientation;
    private Coroutine coroutine = null;
    private int trackingStatus = -1;
}
