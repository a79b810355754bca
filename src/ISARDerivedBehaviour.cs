/*
 * A Unity MonoBehaviour that positions the AR camera over an image-tracked theme, reacts to
 * tracking gains and losses, and passes theme settings from platform strings into the static
 * MyISARUnity state. When tracking is gained, UpdateTrackingStatus realigns the camera either
 * instantly, by a 0.5 s iTween, or by handing control to the gyroscope. The gyroscope path runs as
 * a chain of named coroutines: UpdateCameraPositionAndRotationAniamtionCompleted, then
 * CheckGyroEnabled, then StartPointSlam. Losing tracking stops that chain by the same names and
 * hides shadows and the theme image. Camera height comes from one formula shared by several
 * methods, and CheckThemeIsInScreen raycasts a 5x5 screen grid to decide when to reset the
 * gyroscope.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class ISARDerivedBehaviour : ISARBehaviour
{
    /// <summary>
    /// Screen sample points for CheckThemeIsInScreen, built on first use by the CheckPoints getter
    /// and then kept for the life of the component.
    /// </summary>
    private Vector2[] checkPoints;
    /// <summary>
    /// Start time of the current wait in CheckGyroEnabled, which gives the gyroscope up to 0.5 s to
    /// become enabled.
    /// </summary>
    private float beginTime
;
    /// <summary>
    /// Texture fetched once by SetISARCameraQuality and drawn by OnGUI; while it is null, OnGUI
    /// draws nothing.
    /// </summary>
    private Texture2D bgBook
;
    /// <summary>
    /// Set only when SetISARCameraQuality obtains a texture; nothing in this class clears it.
    /// </summary>
    private bool isShowBgBook
;
    private static ISARDerivedBehaviour mISARDerivedBehaviour = null;
    /// <summary>
    /// Looks up the first ISARDerivedBehaviour in the scene and caches it; if none exists it
    /// returns null and searches again on the next access.
    /// </summary>
    public static ISARDerivedBehaviour Instance
    {
        get
        {
            if (mISARDerivedBehaviour == null)
                mISARDerivedBehaviour = GameObject.FindObjectOfType<ISARDerivedBehaviour>();
            return mISARDerivedBehaviour;
        }
    }

    protected override void initShadow()
    {
        base.initShadow();
    }

    /// <summary>
    /// 设置相机拍摄角度
    /// </summary>
    public void SetCameraRotate(string rotationString)
    {
        // Expects exactly three comma-separated numbers, e.g. "10,20,30" gives Euler angles (10,
        // 20, 30); any other count is ignored, and a token that is not a number makes float.Parse
        // throw.
        string[] tokens = rotationString.Split(new char[] { ',' });
        if (tokens != null && tokens.Length == 3)
        {
            Vector3 rotation = new Vector3(float.Parse(tokens[0], CultureInfo.InvariantCulture), float.Parse(tokens[1], CultureInfo.InvariantCulture), float.Parse (tokens[2], CultureInfo.InvariantCulture));
            MyISARUnity.themeRotate = rotation;
        }

    }

    /// <summary>
    /// 设置是否隐藏VB中填充的图片,1为是，0 为否，默认为1隐藏
    /// </summary>
    public void SetThemeImageHidden(string hidden)
    {
        // "1" hides the image and any other integer shows it; non-numeric text makes int.Parse
        // throw.
        MyISARUnity.themeImageHidden = int.Parse(hidden) == 1;
    }

    /// <summary>
    /// 主题改变时回调
    /// Callback when the theme is changed
    /// </summary>
    public override void ARThemeChanged(string themeName, Vector2 size)
    {
        // Acts only in cache play mode once the theme has finished loading; earlier calls are
        // dropped.
        if (MyISARUnity.arplayMode == ARPlayMode.MODE_CACHE && MyISARUnity.arStatus >= ARThemeStatus.STATUS_LOAD_FINISHED)
        {
            // Packs the size and name with '&', e.g. size (2, 3) and name "book" give "2&3&book".
            string themeData = size.x + "&" + size.y + "&" + themeName;

            ISARDerivedManager.Instance.StartThemeFromCache(themeData);

            DataSetLoadBehaviour.Instance.DeactiveDatasetsExceptName(themeName);
        }
    }

    // 重力感应以前的位置 
    /// <summary>
    /// Resets the gyro controller.
    /// </summary>
    public void ResetGyroController()
    {
        // Does nothing unless tracking is active and free mode is supported.
        if (MyISARUnity.trackingStatus == TrackingStatus.TRACKING && Instance.isSupportFreeMode)
        {
            // 根据阴影开关判断阴影状态
            if (MyISARUnity.isShowShadow && ISARThemeDerivedManager.Instance != null)
            {
                ISARThemeDerivedManager.Instance.EnableModelShadow(true);
            }
            UpdateCameraPositionAndRotationAniamtion();
        }
    }
    /// <summary>
    /// 更新track状态
    /// </summary>
    public override void UpdateTrackingStatus(TrackingStatus status)
    {
        base.UpdateTrackingStatus(status);

        if (status == TrackingStatus.TRACKING)
        {
            // Stops any camera tween still running so the realignment below starts from the
            // current pose.
            iTween.Stop(this.gameObject);
            // 根据参数来决定是否停止更新姿态
            if ((!ISARThemeDerivedManager.isSupportShowAndHideWithTrackingStatus && MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_SEARCH)
                || (!ISARThemeDerivedManager.isSupportShowAndHideWithTrackingStatus_FromDiscovery && MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_OTHER))
            {
                UpdateCameraPositionAndRotationAniamtion();
            }
            // 根据阴影开关判断阴影状态
            if (MyISARUnity.isShowShadow && ISARThemeDerivedManager.Instance != null)
            {
                ISARThemeDerivedManager.Instance.EnableModelShadow(true);
            }
            ThemeImageAppear(true);
        }
        else
        {
            // Stops the camera tween and the gyroscope coroutine chain by name; these string
            // overloads stop only coroutines started by name, as every StartCoroutine call in this
            // class does.
            iTween.Stop(this.gameObject);
            isMakeAnimation = false;
            StopCoroutine("UpdateCameraPositionAndRotationAniamtionCompleted");
            StopCoroutine("CheckGyroEnabled");
            StopCoroutine("StartPointSlam");
            // Free mode is turned off, so control can only return through
            // UpdateCameraPositionAndRotationAniamtion when tracking comes back.
            FreeMode = false;
            if (ISARThemeDerivedManager.Instance != null)
            {
                ISARThemeDerivedManager.Instance.ResetInitPoint();
            }
            if (ISARLoadEffectShow.Instance != null)
            {
                ISARLoadEffectShow.Instance.SetLoadingAnimTrans();
            }
            // 根据阴影开关判断阴影状态
            if (ISARThemeDerivedManager.Instance)
            {
                ISARThemeDerivedManager.Instance.EnableModelShadow(false);
            }
            ThemeImageAppear(false);
            // 实景剧本杀使用
            if(MyISARUnity.arplayMode == ARPlayMode.MODE_DEPEND_ON)
            {
                // 主题状态回调
                UnityToPlatform.U2PIASRThemeStatus(ARThemeStatus.STATUS_WAITTING_INFOMATION);
                // 加载正在加载动画
                if (ISARDerivedManager.Instance != null)
                {
                    ISARDerivedManager.Instance.LoadLoadingAnimationObject();
                }
            }
            if (ISARThemeDerivedManager.Instance != null)
            {
                FingerUtils.SetParticleSystemScale(ISARThemeDerivedManager.Instance.gameObject, null, false);
            }
        }

        // 通知Android端 AR状态
        UnityToPlatform.U2PISARARStatus((int)status);
        if (ISARThemeDerivedManager.Instance)
        {
            // Touch-finger handling is switched on only for LOST, and off for every other status.
            ISARThemeDerivedManager.Instance.BeginTouchFinger(status == TrackingStatus.LOST);
            bool isShowObjectWhenTrackLost = ((ISARThemeDerivedManager.isSupportShowAndHideWithTrackingStatus && MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_SEARCH)
                || (ISARThemeDerivedManager.isSupportShowAndHideWithTrackingStatus_FromDiscovery && MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_OTHER));
            // Hides the theme only when it is configured to follow tracking for its source, the
            // app is in AR mode, and the stored MyISARUnity.trackingStatus is LOST; in every other
            // case the theme is shown.
            if (isShowObjectWhenTrackLost 
                && MyISARUnity.themeMode == ThemeMode.AR_MODE 
                && MyISARUnity.trackingStatus == TrackingStatus.LOST)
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

    /// <summary>
    /// 显示或隐藏阴影定位面
    /// </summary>
    public void ShowOrHideShadowPlane(bool isShow = false)
    {
        if (ISARThemeDerivedManager.Instance)
        {
            ISARThemeDerivedManager.Instance.EnableModelShadow(isShow);
        }
    }

    public override void StartAR()
    {
        base.StartAR();
        // 开始AR 不做任何操作
    }

    public override void StopAR()
    {
        base.StopAR();
        // 开始AR 不做任何操作，由开启AR统一处理
    }

    /// <summary>
    /// 白板定位面中心不在屏幕内则重置重力
    /// </summary>
    public override void CheckThemeIsInScreen()
    {
        if (ISARThemeDerivedManager.Instance)
        {
            // 检测主题是否都在AR屏幕内
            bool isThemeCentreInScreen = false;
            var hit = new RaycastHit();
            // Points are tested in CheckPoints order, centre first, and a hit on the theme plane
            // ends the search at once.
            for (int i = 0; i < CheckPoints.Length; i++)
            {
                var ray = Camera.main.ScreenPointToRay(CheckPoints[i]);

                // 如果定位面包含点
                if (ISARThemeDerivedManager.Instance.themePlane.GetComponent<Collider>().Raycast(ray, out hit, 1000.0f))
                {
                    isThemeCentreInScreen = true;
                    break;
                }
                // Any collider on an object tagged "3D" also counts as in view; this tag search
                // runs again for every point that misses the plane.
                GameObject[] objs = GameObject.FindGameObjectsWithTag("3D");
                if (objs != null)
                {
                    foreach (var obj in objs)
                    {
                        Collider collider = obj.GetComponent<Collider>();
                        if (collider != null)
                        {
                            if (collider.Raycast(ray, out hit, 1000.0f))
                            {
                                isThemeCentreInScreen = true;
                                break;
                            }
                        }
                    }
                }
            }
            // A gyro reset happens only if none of the 25 rays hit the theme plane or a "3D"
            // collider within 1000 units.
            if (isThemeCentreInScreen == false)
            {
                ResetGyroPosition();
            }
        }
    }

    /// <summary>
    /// 主题显示或隐藏
    /// </summary>
    private void ThemeImageAppear(bool appear)
    {
        if (ISARThemeDerivedManager.Instance)
        {
            ISARThemeDerivedManager.Instance.SetThemeAppear(appear);
        }
    }

    private void PauseRedPacketWhenLost(bool pause)
    {
        // Pauses or resumes the GameController on the first object tagged "RedPacket"; if that
        // object or its controller is missing, nothing happens.
        GameObject game = GameObject.FindWithTag("RedPacket");
        if (game != null)
        {
            GameController controller = game.GetComponent<GameController>();
            if (controller != null)
            {
                controller.PauseGame(pause);
            }
        }
    }

    /// <summary>
    /// 演示旋转360度
    /// </summary>
    public void UpdateCameraRotateAround()
    {
        // The camera is first put back at its default pose, so each call applies the stored
        // rotation from that pose and rotations do not accumulate.
        UpdateCameraPositionAndRotationNoAniamtion();
        if (MyISARUnity.themeMode == ThemeMode.UnAR_MODE && MyISARUnity.arStatus > ARThemeStatus.STATUS_UNINIT)
        {
            // Rotations orbit the world origin and are applied in x, y, z order; a zero component
            // is skipped, and changing the order changes the final pose.
            Vector3 rotate = MyISARUnity.themeRotate;
            if (rotate.x != 0)
            {
                transform.RotateAround(Vector3.zero, Vector3.right, rotate.x);
            }
            if (rotate.y != 0)
            {
                transform.RotateAround(Vector3.zero, Vector3.up, rotate.y);
            }
            if (rotate.z != 0)
            {
                transform.RotateAround(Vector3.zero, Vector3.forward, rotate.z);
            }
        }
    }

    /// <summary>
    /// 主题动态模式下没有动画
    /// </summary>
    public void UpdateCameraPositionAndRotationNoAniamtion()
    {
        isMakeAnimation = false;

        // Camera height is proportional to the projection's m00 and the theme width, e.g. m00 =
        // 1.5 and width 1 give 1.5 * 1 * 5 / 0.765625 ≈ 9.80; the same formula appears in every
        // method that places the camera.
        float modellPositionY = cameraObject.projectionMatrix.m00 * MyISARUnity.arThemeSize.x * 5f / 0.765625f;

        gameObject.transform.position = new Vector3(0, modellPositionY, 0);
        // 模型角度
        gameObject.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));

        // The front camera is placed mirrored below the origin and turned 180 degrees about y, so
        // the values set just above are always replaced.
        if (ISARCamera.Instance.arCameraDirection == ISARCamera.CameraDirection.CAMERA_FRONT)
        {
            gameObject.transform.position = new Vector3(0, -modellPositionY, 0);
            gameObject.transform.rotation = Quaternion.Euler(new Vector3(90, 180, 0));
        }
        else
        {
            gameObject.transform.position = new Vector3(0, modellPositionY, 0);
            gameObject.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
        }

    }

    public void UpdateCameraPositionAndRotationAniamtion()
    {
        // 当使用Slam定位方式时自由模式接收陀螺仪改变相机方向
        if (YXSLAMVARManager.ISARGetTrackMode() == TrackMode.SLAM)
        {
            FreeMode = true;
            ResetARThemePositionAndAngle(false);
        }
        // 不支持陀螺仪或者不支持自由模式
        else if (Input.gyro == null || !Instance.isSupportFreeMode)
        {
            PlayAnimCamera();
        }
        // 支持陀螺仪与自由模式时保持陀螺仪的控制
        else if (Instance.isSupportFreeMode)
        {
            StartCoroutine("UpdateCameraPositionAndRotationAniamtionCompleted");
        }
    }

    private void PlayAnimCamera()
    {
        isMakeAnimation = false;
        float modellPositionY = cameraObject.projectionMatrix.m00 * MyISARUnity.arThemeSize.x * 5f / 0.765625f;

        // The theme object is reset to the stored picture angle at its local origin before the
        // camera moves, so the tween ends over an upright theme.
        Vector3 pictureAngle = MyISARUnity.picture_angle;
        if (ISARThemeDerivedManager.Instance)
        {
            GameObject target = ISARThemeDerivedManager.Instance.gameObject;
            target.transform.localEulerAngles = pictureAngle;
            target.transform.localPosition = new Vector3(0, 0, 0);
        }

        if (ISARCamera.Instance.arCameraDirection == ISARCamera.CameraDirection.CAMERA_FRONT)
        {
            iTween.RotateTo(this.gameObject, iTween.Hash("rotation", new Vector3(90, 180, 0), "easeType", "easeOutQuad", "time", 0.5f));
            iTween.MoveTo(this.gameObject, iTween.Hash("position", new Vector3(0, -modellPositionY, 0), "easeType", "easeOutQuad", "time", 0.5f));
        }
        else
        {
            iTween.RotateTo(this.gameObject, iTween.Hash("rotation", new Vector3(90, 0, 0), "easeType", "easeOutQuad", "time", 0.5f));
            iTween.MoveTo(this.gameObject, iTween.Hash("position", new Vector3(0, modellPositionY, 0), "easeType", "easeOutQuad", "time", 0.5f));
        }
        // The completion coroutine waits only one frame, so gyro handoff begins while the 0.5 s
        // tween is still running.
        if (Instance.isSupportFreeMode)
        {
            StartCoroutine("UpdateCameraPositionAndRotationAniamtionCompleted");
        }
    }

    public IEnumerator UpdateCameraPositionAndRotationAniamtionCompleted()
    {
        // Waits one frame, then checks tracking again, because tracking may have been lost since
        // this coroutine was started.
        yield return null;

        // 考虑到跟踪的延迟,仅当跟踪还持续进行时才重启陀螺仪
        if (MyISARUnity.trackingStatus == TrackingStatus.TRACKING)
        {
            // Free mode is enabled unless plain image tracking is in use; themes from other
            // sources enable it even with image tracking.
            if (YXSLAMVARManager.ISARGetTrackMode() != TrackMode.IMAGE ||MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_OTHER)
            {
                FreeMode = true;
            }
            // 根据阴影开关判断阴影状态
            if (ISARThemeDerivedManager.Instance != null)
            {
                ISARThemeDerivedManager.Instance.EnableModelShadow(true);
            }
            if (Input.gyro != null)
            {
                StartCoroutine("CheckGyroEnabled");
            }
        }
    }


    private IEnumerator StartPointSlam()
    {
        // SLAM is started only while the camera runs, a theme exists and tracking is not active,
        // and only when the track mode is SLAM or NULL.
        if (ISARCamera.Instance.CameraIsRun() && ISARThemeDerivedManager.Instance != null && ISARThemeDerivedManager.Instance.gameObject != null
            && MyISARUnity.trackingStatus != TrackingStatus.TRACKING)
        {
            UtilDebug.Log("EnableGYROInput StartPointSlam 0");

            if (YXSLAMVARManager.ISARGetTrackMode() == TrackMode.SLAM
                || YXSLAMVARManager.ISARGetTrackMode() == TrackMode.NULL)
            {
                // The SLAM start point is the exact screen centre, e.g. (540, 960) on a 1080x1920
                // screen.
                YXSLAMVARManager.StartAR(new Vector2(Screen.width / 2f, Screen.height / 2f));
            }

        }
        yield return null;
    }

    public IEnumerator CheckGyroEnabled()
    {
        yield return null;
        beginTime = Time.time;
        // Polls once per frame until the gyroscope is enabled or 0.5 s have passed, whichever
        // comes first.
        while (Input.gyro != null && !Input.gyro.enabled && Time.time - beginTime < 0.5f)
        {
            yield return new WaitForEndOfFrame();
        }
        if (ISARDerivedManager.Instance != null)
        {
            // The theme is reset with animation whether or not the gyroscope became enabled.
            ResetARThemePositionAndAngle(true);
        }

        if (Input.gyro != null && Input.gyro.enabled)
        {
            // When the gyroscope is on, waits 0.55 s, then stops any earlier StartPointSlam before
            // starting it again, so only one copy runs at a time.
            yield return new WaitForSeconds(0.55f);
            StopCoroutine("StartPointSlam");
            StartCoroutine("StartPointSlam");
        }
        yield return null;
    }

    public void ResetARThemePositionAndAngle(bool bAnim)
    {
        if (ISARThemeDerivedManager.Instance != null && ISARThemeDerivedManager.Instance.gameObject != null)
        {
            float modellPositionY = cameraObject.projectionMatrix.m00 * MyISARUnity.arThemeSize.x * 5f / 0.765625f;
            bool isShowObjectWhenTrackLost = ((ISARThemeDerivedManager.isSupportShowAndHideWithTrackingStatus && MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_SEARCH)
                || (ISARThemeDerivedManager.isSupportShowAndHideWithTrackingStatus_FromDiscovery && MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_OTHER));

            // Repositions the theme only while tracking and only when the theme is not set to show
            // and hide with tracking; in those other cases its pose is left as it is.
            if (MyISARUnity.trackingStatus == TrackingStatus.TRACKING
                && !isShowObjectWhenTrackLost)
            {
                ISARThemeDerivedManager.Instance.ResetPointAngleAndPositionMILANIX(modellPositionY, bAnim);
            }
        }
        // The particle scale reset runs even when no repositioning happened.
        if (ISARThemeDerivedManager.Instance != null)
        {
            FingerUtils.SetParticleSystemScale(ISARThemeDerivedManager.Instance.gameObject, null, false);
        }
    }

    public void ResetCameraPosition(bool isAnimation)
    {
        isMakeAnimation = false;
        float modellPositionY = cameraObject.projectionMatrix.m00 * MyISARUnity.arThemeSize.x * 5f / 0.765625f;
        // Only the height is changed; rotation is left as it is, and the tween takes 0.5 s with
        // easeOutQuad.
        if (isAnimation)
        {
            iTween.MoveTo(this.gameObject, iTween.Hash("position", new Vector3(0, modellPositionY, 0), "easeType", "easeOutQuad", "time", 0.5f));
        }
        else
        {
            gameObject.transform.position = new Vector3(0, modellPositionY, 0);
        }
    }


    public void SetFreeMode(bool freeMode)
    {
        FreeMode = freeMode;
    }

    /// <summary>
    /// 删除自由模式后点击屏幕中间重置视角 并且保证铺满屏幕
    /// </summary>
    public void ResetScreenCenter()
    {
        // Requires ISARThemeDerivedManager.Instance to exist.
        ISARThemeDerivedManager.Instance.ResetPoint();
    }

    public Vector2[] CheckPoints
    {
        get
        {
            if (this.checkPoints == null)
            {
                // 25 points on a 5x5 grid at 0, 1/4, 1/2, 3/4 and the full width and height: the
                // centre first, then the inner ring, then edge midpoints, then corners; integer
                // division means a 1081-pixel width gives a centre x of 540.
                this.checkPoints = new Vector2[25];
                this.checkPoints[0] = new Vector2(Screen.width / 2, Screen.height / 2);
                this.checkPoints[1] = new Vector2(Screen.width / 4, Screen.height / 4);
                this.checkPoints[2] = new Vector2(3 * Screen.width / 4, Screen.height / 4);
                this.checkPoints[3] = new Vector2(3 * Screen.width / 4, 3 * Screen.height / 4);
                this.checkPoints[4] = new Vector2(Screen.width / 4, 3 * Screen.height / 4);
                this.checkPoints[5] = new Vector2(Screen.width / 2, Screen.height / 4);
                this.checkPoints[6] = new Vector2(3 * Screen.width / 4, Screen.height / 2);
                this.checkPoints[7] = new Vector2(Screen.width / 2, 3 * Screen.height / 4);
                this.checkPoints[8] = new Vector2(Screen.width / 4, Screen.height / 2);
                this.checkPoints[9] = new Vector2(Screen.width / 4, 0f);
                this.checkPoints[10] = new Vector2(3 * Screen.width / 4, 0f);
                this.checkPoints[11] = new Vector2(Screen.width, Screen.height / 4);
                this.checkPoints[12] = new Vector2(Screen.width, 3 * Screen.height / 4);
                this.checkPoints[13] = new Vector2(3 * Screen.width / 4, Screen.height);
                this.checkPoints[14] = new Vector2(Screen.width / 4, Screen.height);
                this.checkPoints[15] = new Vector2(0f, 3 * Screen.height / 4);
                this.checkPoints[16] = new Vector2(0f, Screen.height / 4);
                this.checkPoints[17] = new Vector2(Screen.width / 2, 0f);
                this.checkPoints[18] = new Vector2(Screen.width, Screen.height / 2);
                this.checkPoints[19] = new Vector2(Screen.width / 2, Screen.height);
                this.checkPoints[20] = new Vector2(0f, Screen.height / 2);
                this.checkPoints[21] = new Vector2(0f, 0f);
                this.checkPoints[22] = new Vector2(Screen.width, 0f);
                this.checkPoints[23] = new Vector2(Screen.width, Screen.height);
                this.checkPoints[24] = new Vector2(0f, Screen.height);
            }
            return this.checkPoints;
        }
    }

    public void SetISARCameraQuality(string quality)
    {
        // The texture is requested only once; after a texture has been obtained, later calls do
        // nothing.
        if (bgBook
 == null)
        {
            bgBook

                = UnityToPlatform.ActiveIARPoiu7283hd39442hdh();
            if (bgBook

 != null)
            {
                isShowBgBook
 = true;
            }
        }
    }

    private void OnGUI()
    {
        // Draws the texture at native size in the bottom-left corner on every GUI event while the
        // flag is set.
        if (isShowBgBook && bgBook
 != null)
            GUI.DrawTexture(new Rect(0, Screen.height - bgBook.height, bgBook.width, bgBook.height), bgBook
);
    }
}
