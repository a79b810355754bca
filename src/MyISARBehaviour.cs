/*
 * Public methods taking plain or '&'-separated strings set shared configuration in static
 * MyISARUnity fields, start and tear down the AR theme prefab, toggle cloud scanning, camera and
 * focus, and pause media, and status changes go back out through UnityToPlatform. Each start
 * method destroys the current theme first, and DestroyARTheme undoes the camera and tracker
 * changes a theme made. In free mode, Update turns the object with the gyroscope. Every two
 * seconds it casts rays from 25 screen points at the theme plane and eases the theme back into
 * view when none of them hit.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using Vuforia;

public class MyISARBehaviour : MonoBehaviour
{
    /// <summary>
    /// The instantiated theme prefab; it is set by LoadARTheme and cleared by DestroyARTheme, whose
    /// teardown runs only while this is non-null.
    /// </summary>
    private GameObject  mARThemeObject;

    /// <summary>
    /// Assigned in StartFreeModel, so it stays null until free mode is first enabled.
    /// </summary>
    private Gyroscope gyro;
    /// <summary>
    /// Quaternion (0,0,-1,0), a 180° turn about z, applied after the gyro attitude in every
    /// free-mode rotation.
    /// </summary>
    private Quaternion rotFix;
    /// <summary>
    /// Left factor of the free-mode rotation; StartFreeModel derives it from the current rotation,
    /// and ResetGyroPosition replaces it with a fixed pose.
    /// </summary>
    private Quaternion initialRotation;
    /// <summary>
    /// Starts as the inverse of the attitude when free mode begins, so later attitudes act relative
    /// to that moment; during a reset it is eased toward moveToQuaternion.
    /// </summary>
    private Quaternion gyroInitialRotation;
    private Quaternion initialTransfrom;

    private bool isReset = false;

    private Vector2 mTouchStartPos;

    private GameObject mLoadingAnimationObject;
    private GameObject mScanAnimationObject;
    /// <summary>
    /// Scan-line visual; when it is unassigned, ScanEnable changes neither the visual nor cloud
    /// recognition.
    /// </summary>
    public GameObject ScanLineObject;

    /// <summary>
    /// Update reads gyro whenever this is true, and gyro is assigned only in StartFreeModel, so
    /// change this through FreeMode.
    /// </summary>
    public bool mFreeMode = false;

    public GameObject modelLight;

    public bool FreeMode 
    { 
        get
        {
            return mFreeMode;
        }
        // The start or stop routine runs before the flag is stored, so gyro and the base rotations
        // are ready before the next Update. Setting true again re-captures the current rotation
        // and attitude.
        set
        {
            if (value == true)
            {
                StartFreeModel();
            }
            else
            {
                StopFreeModel();
            }
            mFreeMode = value;
            Debug.Log("set FreeMode =" + (mFreeMode?"true":"false"));
        }
    }

    // init iSAR  data
	public void InitISARData(string dataArray)
	{
		Debug.Log ("InitISARData = " + dataArray);
        // Expects at least four '&'-separated fields: screen scale, music GIF path, server URL and
        // Android version; int.Parse throws if the first or fourth is not an integer. Example:
        // "2&gifs&host&19" sets screenScale 2 and androidSystemVersion 19.
        string[] resultArray = dataArray.Split ('&');
		int screenScale = int.Parse (resultArray [0]);
		MyISARUnity.screenScale = screenScale;
		MyISARUnity.musicGifFilePath = resultArray [1];
		MyISARUnity.serverURL = resultArray [2];
		MyISARUnity.androidSystemVersion = int.Parse (resultArray [3]);
	}

	private void ClearTargerName()
	{
		TargerLister targerLister = transform.GetComponent<TargerLister> ();
		if (targerLister) {
			targerLister.ClearTargerName ();
		}
	}

	public void SetISARThemeStatus(string status)
	{
		// Any integer is cast to ARThemeStatus without a range check and forwarded as is;
		// non-numeric text throws.
		int themeStatus = int.Parse (status);
		UnityToPlatform.U2PIASRThemeStatus ((ARThemeStatus)themeStatus);
	}

	
	// Use this for initialization
	void Start ()
	{
		// ISARStartedCallback is registered only when a QCARBehaviour exists in the scene.
		QCARBehaviour behaviour = (QCARBehaviour)FindObjectOfType(typeof(QCARBehaviour));
		if (behaviour)
			behaviour.RegisterQCARStartedCallback (ISARStartedCallback);

		// Scanning starts off; StartSearch turns it on.
		ScanEnable (false);

        // These subscriptions on static events are removed again in OnDestroy.
        InputController.SingleTapped += SingeTapAction;
        InputController.DoubleTapped += DoubleTapAction;
        InputController.BackButtonTapped += BackButtonTappedAction;

        // Twenty-five screen points sampled by CheckThemeIsInScreen, ordered from the centre
        // outward: the centre, inner quarter points, points along each edge, then the four
        // corners. With integer division on a 1080x1920 screen, index 0 is (540,960) and index 23
        // is (1080,1920).
        checkPoints = new Vector2[25];
        if (checkPoints != null)
        {
            checkPoints[0] = new Vector2(Screen.width/2, Screen.height/2);
            checkPoints[1] = new Vector2(Screen.width / 4, Screen.height / 4);
            checkPoints[2] = new Vector2(3 * Screen.width / 4, Screen.height / 4);
            checkPoints[3] = new Vector2(3 * Screen.width / 4, 3 * Screen.height / 4);
            checkPoints[4] = new Vector2(Screen.width / 4, 3 * Screen.height / 4);
            checkPoints[5] = new Vector2(Screen.width / 2, Screen.height / 4);
            checkPoints[6] = new Vector2(3 * Screen.width / 4, Screen.height / 2);
            checkPoints[7] = new Vector2(Screen.width / 2, 3 * Screen.height / 4);
            checkPoints[8] = new Vector2(Screen.width / 4, Screen.height / 2);
            checkPoints[9] = new Vector2(Screen.width / 4, 0);
            checkPoints[10] = new Vector2(3 * Screen.width / 4, 0);
            checkPoints[11] = new Vector2(Screen.width, Screen.height / 4);
            checkPoints[12] = new Vector2(Screen.width, 3 * Screen.height / 4);
            checkPoints[13] = new Vector2(3 * Screen.width / 4, Screen.height);
            checkPoints[14] = new Vector2(Screen.width / 4, Screen.height);
            checkPoints[15] = new Vector2(0, 3 * Screen.height / 4);
            checkPoints[16] = new Vector2(0, Screen.height / 4);
            checkPoints[17] = new Vector2(Screen.width / 2, 0);
            checkPoints[18] = new Vector2(Screen.width, Screen.height / 2);
            checkPoints[19] = new Vector2(Screen.width / 2, Screen.height);
            checkPoints[20] = new Vector2(0, Screen.height / 2);
            checkPoints[21] = new Vector2(0,0);
            checkPoints[22] = new Vector2(Screen.width,0);
            checkPoints[23] = new Vector2(Screen.width,Screen.height);
            checkPoints[24] = new Vector2(0,Screen.height);
        }

        // When left null, it falls back to the child named Spotlight.
        if (modelLight == null) {
            modelLight = transform.FindChild("Spotlight").gameObject;
        }
	}


	public void SingeTapAction ()
    {
        Debug.Log("SingeTapAction");
        // The manager is looked up on every tap, so taps do nothing while no theme exists.
        ISARThemeManager themeManager = (ISARThemeManager)FindObjectOfType(typeof(ISARThemeManager));
        if (themeManager)
        {
            themeManager.SingeTapAction();
        }
    }

    public void DoubleTapAction() {
        ISARThemeManager themeManager = (ISARThemeManager)FindObjectOfType(typeof(ISARThemeManager));
        if (themeManager) {
            themeManager.DoubleTapAction();
        }
    }

    public void BackButtonTappedAction() {
        Debug.Log("******************* BackButtonTappedAction");
    }

    /// <summary>
    /// True while gyroInitialRotation is being eased toward moveToQuaternion after a reset.
    /// </summary>
    bool isMoveThemeToScreen = false;
    /// <summary>
    /// Seconds since the last on-screen check in free mode.
    /// </summary>
    float checkThemeInScreenTimer = 0;

    /// <summary>
    /// Easing target; StartFreeModel sets it equal to gyroInitialRotation, so nothing moves until a
    /// reset changes it.
    /// </summary>
    Quaternion moveToQuaternion;

    Vector2[] checkPoints;

	// Update is called once per frame
	void Update ()
    {
        // Touch input is processed only once the AR status has reached STATUS_ARTHEME.
        if (MyISARUnity.arStatus >= ARStatus.STATUS_ARTHEME)
        {
		    InputController.UpdateInput();
        }

        if (mFreeMode)
        {
            if (isMoveThemeToScreen == true)
            {
                // Lerp factor deltaTime*1.5: at 60 fps, t is about 0.025, so each frame closes
                // about 2.5% of the remaining gap and the motion slows as it nears the target.
                gyroInitialRotation = Quaternion.Lerp(gyroInitialRotation, moveToQuaternion, Time.deltaTime * 1.5f);
                if (gyroInitialRotation.Equals(moveToQuaternion))
                {
                    isMoveThemeToScreen = false;
                }
                // The rotation is initialRotation * inverse(start attitude) * attitude * rotFix.
                // Right after StartFreeModel the middle terms cancel, and the extra 180° about z
                // in initialRotation cancels rotFix, so the pose is unchanged and then follows
                // only device motion since that moment.
                Quaternion value = gyroInitialRotation * gyro.attitude * rotFix;
                transform.localRotation = initialRotation * value;
            }
            else
            {
                Quaternion value = gyroInitialRotation * gyro.attitude * rotFix;
                transform.localRotation = initialRotation * value;
            }
            // The check runs once the timer passes 2 seconds, then the timer restarts from 0.
            if (checkThemeInScreenTimer > 2.0f)
            {
                checkThemeInScreenTimer = 0;
                CheckThemeIsInScreen();
            }
            else
            {
                checkThemeInScreenTimer = checkThemeInScreenTimer + Time.deltaTime;
            }
        }
	}

	public void ISARStartedCallback()
    {
		// set scan status
		UnityToPlatform.U2PIASRThemeStatus (ARThemeStatus.STATUS_CAMERA);
       
		// Registering RGB888 frames here is what lets CameraImageRequest later fetch an RGB888
		// camera image.
		CameraDevice.Instance.SetFrameFormat(Image.PIXEL_FORMAT.RGB888, true);
        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
    }

	// handle application pause or resume
	void BehaviourPause(bool pause)
	{
		// Forwards the pause state to every GIF, music, video and photo-loop behaviour found in
		// the scene; entries that fail the null check are skipped.
		GIFPlayBehaviour[] gifPlayBehaviours = (GIFPlayBehaviour[])FindObjectsOfType (typeof(GIFPlayBehaviour));
		if (gifPlayBehaviours != null && gifPlayBehaviours.Length > 0) {
			for(int i=0;i<gifPlayBehaviours.Length;i++)
			{
				GIFPlayBehaviour gifPlayBehaviour = gifPlayBehaviours[i];
				if(gifPlayBehaviour)
				{
					gifPlayBehaviour.ApplicationPause(pause);
				}
			}
		}

		ISARMusicPlayer[] musicPlayers = (ISARMusicPlayer[])FindObjectsOfType(typeof(ISARMusicPlayer));
		if (musicPlayers != null && musicPlayers.Length > 0) {
			for(int i=0;i<musicPlayers.Length;i++)
			{
				ISARMusicPlayer musicPlayer = musicPlayers[i];
				if(musicPlayer)
				{
					musicPlayer.ApplicationPause(pause);
				}
			}
		}
		else
		{
			// When no music player components are found, the music objects held by MyISARUnity are
			// paused instead.
			MyISARUnity.PauseAllMusicObject(pause);
		}

		ISARVideoPlayer[] videoPlayers = (ISARVideoPlayer[])FindObjectsOfType(typeof(ISARVideoPlayer));
		if (videoPlayers != null && videoPlayers.Length > 0) {
			for(int i=0;i<videoPlayers.Length;i++)
			{
				ISARVideoPlayer videoPlayer = videoPlayers[i];
				if(videoPlayer)
				{
					videoPlayer.ApplicationPause(pause);
				}
			}
		}

		PhotoLoopBehaviour[] photoLoops = (PhotoLoopBehaviour[])FindObjectsOfType(typeof(PhotoLoopBehaviour));
		if (photoLoops != null && photoLoops.Length > 0) {
			for(int i=0;i<photoLoops.Length;i++)
			{
				PhotoLoopBehaviour photoLoop = photoLoops[i];
				if(photoLoop)
				{
					photoLoop.ApplicationPause(pause);
				}
			}
		}
	}

	public void ApplicationPause()
	{
		Debug.Log ("ApplicationPause *******");
		// Unlike OnApplicationPause, this also records the flag in MyISARUnity and pauses media;
		// the platform is sent 1 for paused and 0 for resumed.
		MyISARUnity.appIsPaused = true;
		BehaviourPause (true);
		UnityToPlatform.ActiveISARUnityPaused (1);
	}
	
	public void ApplicationResume()
	{
		Debug.Log("ApplicationResume *******"); 
		MyISARUnity.appIsPaused = false;
		BehaviourPause(false);
		UnityToPlatform.ActiveISARUnityPaused (0);
        
		// In UnAR mode the camera was stopped by StartThemeFromOther, so frame format and focus
		// are restored only in other modes. Clearing and then setting RGB888 requests the format
		// again after the resume.
		if (MyISARUnity.themeMode != ThemeMode.UnAR_MODE) {
			CameraDevice.Instance.SetFrameFormat (Image.PIXEL_FORMAT.RGB888, false);
			CameraDevice.Instance.SetFrameFormat (Image.PIXEL_FORMAT.RGB888, true);
			CameraDevice.Instance.SetFocusMode (CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
		}
	}

    public void SetCameraFocus()
    {
        Debug.Log("SetCameraFocus *************");
        CameraDevice.Instance.SetFrameFormat(Image.PIXEL_FORMAT.RGB888, false);
        CameraDevice.Instance.SetFrameFormat(Image.PIXEL_FORMAT.RGB888, true);
        // Trigger autofocus does a single focus pass; DelayResetCameraFocus switches back to
        // continuous focus 0.5 s later, unless StopAllCoroutines in DestroyARTheme cancels it
        // first.
        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO);
        StartCoroutine(DelayResetCameraFocus());
    }

    private IEnumerator DelayResetCameraFocus()
    {
        yield return new WaitForSeconds(0.5f);
        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
    }


    /// <summary>
    /// Removes the handlers added in Start so the static InputController events stop calling this
    /// destroyed component.
    /// </summary>
    private void OnDestroy() {
        InputController.SingleTapped -= SingeTapAction;
        InputController.DoubleTapped -= DoubleTapAction;
        InputController.BackButtonTapped -= BackButtonTappedAction;
    }

    private void OnApplicationPause(bool pause) {
        // Unity calls this when the application pauses or resumes. It only reports the state and,
        // on resume, restores the camera; appIsPaused and media are handled by ApplicationPause
        // and ApplicationResume.
        UnityToPlatform.ActiveISARUnityPaused(pause ? 1 : 0);

        if (!pause) {
            if (MyISARUnity.themeMode != ThemeMode.UnAR_MODE) {
                CameraDevice.Instance.SetFrameFormat(Image.PIXEL_FORMAT.RGB888, false);
                CameraDevice.Instance.SetFrameFormat(Image.PIXEL_FORMAT.RGB888, true);
                CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
            }
        }

    }

	public void StartThemeFromSearch(string themeInfo)
	{
		// Tears down any current theme first; DestroyARTheme also resets themeMode to AR_MODE
		// before it is set again below.
		DestroyARTheme ();

        // Expects "width&height&target" with numeric first two fields; float.Parse throws
        // otherwise.
        string[] themeInfoArray = themeInfo.Split ('&');
		float themeWidth = float.Parse (themeInfoArray [0]);
		float themeHeight = float.Parse (themeInfoArray [1]);

        string theTargetName = themeInfoArray [2];
        // In DEPEND_ON_MODE the TargerLister is left alone and no loading animation is shown, but
        // the target name is still stored in MyISARUnity.
        if (MyISARUnity.arplayMode != ARPlayModel.DEPEND_ON_MODE)
        {
            TargerLister targerLister = transform.GetComponent<TargerLister>();
            if(targerLister)
            {
                targerLister.SetTargetName(theTargetName);
            }
        }
        MyISARUnity.targetName = theTargetName;

		// Sizes are divided by 10: "300&200&t" gives arThemeSize (30, 20).
		MyISARUnity.arThemeSize = new Vector2(themeWidth/10.0f,themeHeight/10.0f);
		Debug.Log ("AR Size =" + MyISARUnity.arThemeSize.ToString());

		MyISARUnity.themeMode = ThemeMode.AR_MODE;
        // The coroutine instantiates the theme, and scanning stops right away without waiting for
        // it.
        StartCoroutine (LoadARTheme (theTargetName));
        ScanEnable(false);

        if (MyISARUnity.arplayMode != ARPlayModel.DEPEND_ON_MODE)
        {
            LoadLoadingAnimationObject();
        }
	}

	public void StartThemeFromOther(string themeInfo)
	{
		DestroyARTheme ();

		string[] themeInfoArray = themeInfo.Split ('&');
		float themeWidth = float.Parse (themeInfoArray [0]);
		float themeHeight = float.Parse (themeInfoArray [1]);
		string theTargetName = themeInfoArray [2];
		TargerLister targerLister = transform.GetComponent<TargerLister>();
		if (targerLister)
		{
			targerLister.SetTargetName(theTargetName);
		}

		MyISARUnity.targetName = theTargetName;
		MyISARUnity.arThemeSize = new Vector2(themeWidth/10.0f,themeHeight/10.0f);

		// UnAR_MODE themes run with the camera stopped below; DestroyARTheme starts the camera
		// again when such a theme is torn down.
		MyISARUnity.themeMode = ThemeMode.UnAR_MODE;

        QCARBehaviour qcarBehaviour = (QCARBehaviour)FindObjectOfType(typeof(QCARBehaviour));
        if (qcarBehaviour)
        {
            qcarBehaviour.UpdateCameraPositionNoAniamtion();
        }

		StartCoroutine (LoadARTheme (theTargetName));
        ScanEnable(false);
		LoadLoadingAnimationObject();
		StopCamera ();
	}

	public void InitARTheme(string targetName)
	{
        // Leaves the target name, size and scanning unchanged; themeMode ends as AR_MODE through
        // DestroyARTheme.
        DestroyARTheme();
		StartCoroutine (LoadARTheme (targetName));
	}

	IEnumerator LoadARTheme(string targetName)
    {
		mARThemeObject = (GameObject)Instantiate(Resources.Load("ARTheme"));
        // Yielding a plain object resumes the coroutine on the next frame, so INIT is reported and
        // ISARThemeStart runs one frame after instantiation.
        yield return mARThemeObject;

        UnityToPlatform.U2PIASRThemeStatus (ARThemeStatus.STATUS_INIT);

        ISARThemeManager themeManager = mARThemeObject.GetComponent<ISARThemeManager>();
        // ISARThemeStart runs only when the prefab root carries an ISARThemeManager.
        if (themeManager)
        {
			themeManager.ISARThemeStart();
        }
	}

	public void DestroyARTheme()
	{
        // Full teardown needs both a theme object and an AR status past STATUS_UNARTHEME;
        // otherwise only themeMode and the loading animation are reset.
        if (MyISARUnity.arStatus > ARStatus.STATUS_UNARTHEME && mARThemeObject != null)
        {
            if (MyISARUnity.themeMode == ThemeMode.UnAR_MODE)
            {
                Debug.Log("UnAR start camera ***************************");
                StartCamera();
            }
            // In trigger mode the tracker's data sets are destroyed along with the theme.
            if (MyISARUnity.arplayMode == ARPlayModel.TRIGGER_MODE)
            {
                ObjectTracker objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
                objectTracker.DestroyAllDataSets(true);
            }

            // Halts this component's coroutines, including a pending LoadARTheme, animation load
            // or focus reset, before the object they use is destroyed.
            StopAllCoroutines();

            Destroy(mARThemeObject);

			mARThemeObject = null;
            DisableModelLight();
            // Goes through the property, so the gyroscope is disabled too.
            FreeMode = false;

            QCARBehaviour qcarBehaviour = (QCARBehaviour)FindObjectOfType(typeof(QCARBehaviour));
            if (qcarBehaviour)
            {
                qcarBehaviour.UpdateCameraPositionNoAniamtion();
            }

            MyISARUnity.RemoveAllJavaObject ();
            UnityToPlatform.U2PIASRThemeStatus(ARThemeStatus.STATUS_UNINIT);
			// Assets are unloaded now and again in ClearAsset after 0.2 s, once the object marked
			// by Destroy has been removed at the end of the frame.
			Resources.UnloadUnusedAssets ();
			System.GC.Collect ();

			// Started after StopAllCoroutines, so it is not cancelled by it.
			StartCoroutine(ClearAsset());
        }
        MyISARUnity.themeMode = ThemeMode.AR_MODE;
		DestoryAnimationObject ();
	}

	private IEnumerator ClearAsset()
	{
		yield return new WaitForSeconds (0.2f);
		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();

		// Logs every GameObject with its children and grandchildren, and also the culling mask and
		// projection of any child named Camera.
		foreach(var curTransform in FindObjectsOfType(typeof(GameObject)))
		{
			var fTransform = (GameObject)curTransform;
			Debug.Log("gameobject name is :" + fTransform.name);
			
			foreach (Transform stran in fTransform.transform)
			{
				Debug.Log("1  name is :" + stran.name);
				if(stran.name.Equals("Camera"))
				{
					Camera orthCamera = stran.gameObject.GetComponent<Camera>();
					if (orthCamera)
					{
						Debug.Log(" 1111 culling = " + orthCamera.cullingMask + "    camera projection = "  + orthCamera.orthographic);
					}
					else
					{
						Debug.Log("1111 not get orthCamera");
					}
				}
				
				foreach (Transform sstran in stran)
				{
					Debug.Log("2 name is :" + sstran.name);
				}
			}
		}
	}

    // set MyISARUnity.arplayMode
    public void SetPlayMode(string mode)
    {
		// The string must hold the enum's integer value; non-numeric text throws, and undefined
		// numbers are cast without a check.
		MyISARUnity.arplayMode = (ARPlayModel)int.Parse (mode);

		// Switching to trigger mode clears all loaded data sets right away.
		if (MyISARUnity.arplayMode == ARPlayModel.TRIGGER_MODE) {
			ObjectTracker objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
			objectTracker.DestroyAllDataSets(true);
				}
    }

	public void SetUDID(string udid)
	{
		MyISARUnity.UDID = udid;
	}

	public void ClearARTarger()
	{
		TargerLister targerLister = transform.GetComponent<TargerLister> ();
		if (targerLister) {
			targerLister.ClearTargerName ();
		}
	}

    // set server url
    public void SetServerURL(string url)
    {
        MyISARUnity.serverURL = url;
    }

    private void MakeScreenCapture()
    {
        StartCoroutine(GetCapture());
    }

    IEnumerator GetCapture()
    {
        // Waiting for the end of the frame lets ReadPixels copy the fully rendered screen.
        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();

        byte[] imageByte = tex.EncodeToPNG();

        // save image to file
        string imagePath = Application.persistentDataPath + "/capture.png";
        // Each capture overwrites capture.png in persistentDataPath.
        File.WriteAllBytes(imagePath, imageByte);
        imageByte = null;
        // The temporary texture is destroyed so its memory is released.
        Destroy(tex);
        tex = null;
    }
    

    public void CameraRotateOnComplete()
    {
    }

    // start free model move
    public void StartFreeModel()
    {
        // gyro and rotFix are created once and kept across free-mode sessions.
        if (gyro == null)
        {
            gyro = Input.gyro;
            rotFix = new Quaternion(0, 0, -1f, 0);
        }
        
        gyro.enabled = true;
        // The added 180° about z offsets the 180° in rotFix, so the current pose becomes the base.
        initialRotation = transform.localRotation * Quaternion.Euler(0f, 0f, 180f);
        checkThemeInScreenTimer = 0;
        isMoveThemeToScreen = false;
        // Captures the inverse of the current attitude, so later attitudes are measured from this
        // moment.
        gyroInitialRotation = Quaternion.Inverse(gyro.attitude);
        // Target equals the current value, so Update has nothing to ease until a reset.
        moveToQuaternion = gyroInitialRotation;
        isReset = false;
    }

    public void StopFreeModel()
    {
        // gyro is null if free mode never started, so it is checked first.
        if (gyro != null)
        {
            if (gyro.enabled == true)
            {
                gyro.enabled = false;
            }
        }

        checkThemeInScreenTimer = 0;
        isMoveThemeToScreen = false;
    }

    public void CheckThemeIsInScreen()
    {
        // Needs Camera.main and a themePlane with a collider on the theme manager.
        ISARThemeManager themeManager = (ISARThemeManager)FindObjectOfType(typeof(ISARThemeManager));
        if (themeManager)
        {
            bool hasHit = false;
            // Casts a ray from each check point against the theme plane's collider only, up to
            // 1000 units, stopping at the first hit; the reset runs only when all 25 rays miss.
            for (int i = 0; i < checkPoints.Length; i++)
            {
                Ray ray = Camera.main.ScreenPointToRay(checkPoints[i]);
                RaycastHit hit = new RaycastHit();
                if (themeManager.themePlane.collider.Raycast(ray, out hit, 1000))
                {
                    hasHit = true;
                    break;
                }
            }
            if(hasHit == false)
            {
                Debug.Log("Theme is not in Screen");
                ResetGyroPosition();
            }
        }
    }

    private void ResetGyroPosition()
    {
        if (isReset == false)
        {
            isReset = true;
            // The new easing target is the inverse of the current attitude, the value that cancels
            // the attitude in Update's product.
            moveToQuaternion = Quaternion.Inverse(gyro.attitude);
        }
        else
        {
            moveToQuaternion = Quaternion.Inverse(gyro.attitude);
        }

        // The base rotation jumps to 90° about x and 180° about z, while gyroInitialRotation eases
        // over the following frames.
        initialRotation = Quaternion.Euler(90f, 0f, 180f);
        isMoveThemeToScreen = true;

        Vector2 themeSize = MyISARUnity.arThemeSize;
       
        // Requires a QCARBehaviour on this same GameObject.
        QCARBehaviour qcarBehaviour = gameObject.GetComponent<QCARBehaviour>();
        // Height scales with the projection matrix's horizontal factor and the theme width: with
        // m00 = 2 and width 10, z = 2*10*5/0.765625 ≈ 130.6.
        float z = (qcarBehaviour.PrimaryCamera.projectionMatrix.m00 * themeSize.x) * 5.0f / 0.765625f;

        // iTween moves this object to (0, z, 0) over 0.5 s with ease-out.
        iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(0f, z, 0f), "easeType", "easeOutQuad", "time", 0.5f));
    }

    #region CloudAR Methed

    // start search 
    public void StartSearch()
    {
        // Shows the scan line and enables cloud recognition, then stops AR and grabs one camera
        // frame; without a QCARBehaviour no frame is captured.
        ScanEnable(true);
        QCARBehaviour qcarBehaviour = (QCARBehaviour)FindObjectOfType(typeof(QCARBehaviour));
        if (qcarBehaviour)
        {
            qcarBehaviour.StopAR();

            StartCoroutine(CameraImageRequest());
         }
    }

    private void CameraImageRequestAsync()
    {
    }

    private IEnumerator CameraImageRequest()
    {
        yield return new WaitForEndOfFrame();
        // Depends on RGB888 having been registered with SetFrameFormat; a null image is only
        // logged.
        Image img = CameraDevice.Instance.GetCameraImage(Image.PIXEL_FORMAT.RGB888);
        yield return img;

        if (img != null)
        {
            byte[] pixels = img.Pixels;
            yield return pixels;
            // save image to file
            string imagePath = Application.persistentDataPath + "/cameraCapture.txt";
            // Raw pixel bytes with no header, so the buffer width and height are passed with the
            // path; each request overwrites the same file.
            File.WriteAllBytes(imagePath, pixels);
            pixels = null;
            yield return new WaitForSeconds(0.1f);
            UnityToPlatform.U2PISARCameraImageBuffer(imagePath, img.BufferWidth, img.BufferHeight);
        }
        else
        {
            Debug.Log(" GRAYSCALE image is null");
        }
    }

    // start camera preview
    public void StartCamera()
    {
        // Each step logs a failure, but the next step still runs.
        if (!CameraDevice.Instance.Init(CameraDevice.CameraDirection.CAMERA_BACK))
        {
            Debug.Log("Camera init failed");
        }

        if (!CameraDevice.Instance.SelectVideoMode(CameraDevice.CameraDeviceMode.MODE_OPTIMIZE_SPEED))
        {
            Debug.Log("Camera SelectVideoMode failed");
        }

        if (!CameraDevice.Instance.Start())
        {
            Debug.Log("Camera Start failed");
        }

        // Frame format and continuous focus are set again after the restart, as in
        // ISARStartedCallback.
        CameraDevice.Instance.SetFrameFormat(Image.PIXEL_FORMAT.RGB888, false);
        CameraDevice.Instance.SetFrameFormat(Image.PIXEL_FORMAT.RGB888, true);
        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
    }

    // stop camera preview
    public void StopCamera()
    {
        // Deinit follows Stop; for UnAR themes, DestroyARTheme calls StartCamera to undo this.
        if (!CameraDevice.Instance.Stop())
        {
            Debug.Log("Camera Stop failed");
        }

        if (!CameraDevice.Instance.Deinit())
        {
            Debug.Log("Camera Deinit failed");
        }

        // Clears the colour buffer to opaque black and leaves depth untouched.
        GL.Clear(false, true, new Color(0, 0, 0, 1));

        VideoBackgroundBehaviour videoBackgroundBehaviour = (VideoBackgroundBehaviour)FindObjectOfType(typeof(VideoBackgroundBehaviour));
        if (videoBackgroundBehaviour)
        {
            videoBackgroundBehaviour.ResetBackgroundPlane(false);
        }
    }

    #endregion

    #region GameObject Method

    public void LoadLoadingAnimationObject()
    {
        StartCoroutine(AsyncLoadAnimationObject());
    }

    private IEnumerator AsyncLoadAnimationObject()
    {
        // Any previous loading animation is destroyed first, so at most one instance is held.
        DestoryAnimationObject();
        mLoadingAnimationObject = (GameObject)Instantiate(Resources.Load("SOmobileFX_portal_4"));
        yield return mLoadingAnimationObject;
    }

    public void DestoryAnimationObject()
    {
        if (mLoadingAnimationObject != null)
        {
            Destroy(mLoadingAnimationObject);
            mLoadingAnimationObject = null;
            // Unused assets are unloaded and a garbage collection is forced after each removal.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }

    public void LoadScanAnimationObject()
    {
        StartCoroutine(AsyncLoadScanAnimationObject());
    }

    private IEnumerator AsyncLoadScanAnimationObject()
    {
        // Replaces any previous scan animation, so at most one is held.
        DestoryScanAnimationObject();
        mScanAnimationObject = (GameObject)Instantiate(Resources.Load("LoadingObject"));
        yield return mScanAnimationObject;
    }

    public void DestoryScanAnimationObject()
    {
        if (mScanAnimationObject != null)
        {
            Destroy(mScanAnimationObject);
            mScanAnimationObject = null;
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }

    /// <summary>
    /// scan api in ISAR core api
    /// </summary>
    /// <param name="enable"></param>
    public void ScanEnable(bool enable)
    {
        if (enable == true)
        {
            StartScanLine();
        }
        else
        {
            StopScanLine();
        }
    }

    public void StartScanLine()
    {
        // Cloud recognition is enabled only when the scan-line object is assigned.
        if (ScanLineObject != null)
        {
            ScanLineObject.SetActive(true);

            CloudRecoBehaviour cloudRecoBehaviour = (CloudRecoBehaviour)FindObjectOfType(typeof(CloudRecoBehaviour));
            if (cloudRecoBehaviour)
            {
                cloudRecoBehaviour.CloudRecoEnabled = true;
            }
        }
    }

    public void StopScanLine()
    {
        if (ScanLineObject != null)
        {
            // Cloud recognition is turned off only if the scan line is currently active in the
            // hierarchy.
            if (ScanLineObject.activeInHierarchy)
            {
                CloudRecoBehaviour cloudRecoBehaviour = (CloudRecoBehaviour)FindObjectOfType(typeof(CloudRecoBehaviour));
                if (cloudRecoBehaviour)
                {
                    cloudRecoBehaviour.CloudRecoEnabled = false;
                }
                ScanLineObject.SetActive(false);
            }
        }
    }
    #endregion

    #region Recorder Methed
    public void StartRecoring()
    {
        Debug.Log("StartRecoring ****************************");
    }

    public void EndRecoring()
    {
        Debug.Log("EndRecoring *****************************");
    }
    #endregion

    // screen sleep
    public void ScreenSleep(string sleep)
    {
        // Only the exact, case-sensitive "true" sets 0; any other text, including "True", sets 30.
        if (sleep.Equals("true"))
        {
            Screen.sleepTimeout = 0;
        }
        else
        {
            Screen.sleepTimeout = 30;
        }
    }

    public void EnableModelLight(float lightIntensity) {
        if (modelLight != null) {
            modelLight.SetActive(true);
            // Requires a Light component on modelLight.
            modelLight.GetComponent<Light>().intensity = lightIntensity;
        }
    }

    public void DisableModelLight() {
        if (modelLight != null) {
            modelLight.SetActive(false);
        }
    }

}
