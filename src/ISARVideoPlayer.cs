/*
 * Drives a MoviePlayHelper from a Unity component and mirrors its playback state onto a status
 * icon and onto this object's material. VideoPlayerStart stores the path, creates the helper and
 * sets isStart. After that, each OnRenderObject call moves through stages: it inits the player,
 * creates the video texture and loads the video, then polls until the video is prepared, then
 * pulls frame updates or polls status. Every state change goes through HandleStateChange, which
 * swaps the icon texture and visibility. HandleStateChange uses mIconObject on every call, so
 * LoadPlayIcon has to run before the first state change.
 */
using UnityEngine;
using System;
using System.Collections;

public class ISARVideoPlayer : MonoBehaviour {
	
	// Video textures
	public Texture m_playTexture;
	public Texture m_busyTexture;
	public Texture m_errorTexture;
	public Texture2D mDefaultTexture = null;	//default texture
	// Movie path
	private String mVideoPath = null;
	// The instance of video player plugin
	private MoviePlayHelper mVideoPlayer = null;
	// Tell we should initialize the player or not
	private bool mIsInited = false;
	// Tell we should prepare the player or not
	private bool mIsPrepared = false;
    /// <summary>
    /// Last state handed to HandleStateChange; the later stages compare fresh results against it so
    /// most changes are handled once per transition.
    /// </summary>
    private MoviePlayHelper.MediaPlayState mCurrentState = MoviePlayHelper.MediaPlayState.NOT_READY;
	/// <summary>
	/// State remembered at application pause, so resume can tell whether playback has to be
	/// restarted.
	/// </summary>
	public MoviePlayHelper.MediaPlayState mOldState = MoviePlayHelper.MediaPlayState.NOT_READY;
    public bool auto_play = true;	
    public bool playback = false;	
	/// <summary>
	/// Gates all work in OnRenderObject; set by VideoPlayerStart and cleared in OnDestroy.
	/// </summary>
	private bool isStart = false;
	public MoviePlayHelper MyVideoPlayer
	{
		get {return mVideoPlayer;}
	}
	
	public MoviePlayHelper.MediaPlayState CurrentState
	{
		get{	return mCurrentState;}
	}
	
	// Texture for video
	private Texture2D mVideoTexture = null;
	private MoviePlayHelper.MediaPlayType mMediaType = MoviePlayHelper.MediaPlayType.ON_TEXTURE;
	public MoviePlayHelper.MediaPlayType MediaType
	{
		set{mMediaType = value;}
		get{return mMediaType;}
	}
	
	/// <summary>
	/// Tells whether the video player plugin has been initialized
	/// </summary>
	/// <value><c>true</c> if isinited; otherwise, <c>false</c>.</value>
	public bool Isinited
	{
		get{return mIsInited;}
	}
	
	public string VideoURL
	{
		set{mVideoPath = value;}
	}
	public Vector2 VideoSize
	{
		// Queries the helper on each read, so it needs VideoPlayerStart to have created
		// mVideoPlayer.
		get {return new Vector2(mVideoPlayer.GetVideoTextureWidth(), mVideoPlayer.GetVideoTextureHeight());}
	}
	
	/// <summary>
	/// Seek target applied once, when the video becomes prepared on texture; only values above zero
	/// cause a seek.
	/// </summary>
	private float mSeekPosition = 0.0f;
		
	// Use this for initialization
	void Start () {
	}
		
	/// <summary>
	/// Chooses between pulling frames with UpdateMyVideoData and only polling status;
	/// HandleStateChange clears it for fullscreen playback and sets it for any other state.
	/// </summary>
	private bool isPlayableOnTexture = false;

	private GameObject mIconObject;
	private GameObject mDefalutImgObject;
	private bool mIconPlaneActive = false;
	/// <summary>
	/// Makes the first READY or PLAYING set the icon's rotation and play texture only once.
	/// </summary>
	private bool isPlayed = false;
	/// <summary>
	/// Set as soon as InitPlayer is attempted, so OnDestroy calls DeinitPlayer even when init or
	/// load failed.
	/// </summary>
	private bool playerIsInit= false;
	private bool isTextureSeted = false;
	/// <summary>
	/// Loads the play icon.
	/// </summary>
	public void LoadPlayIcon ()
	{
		// The icon is parented to this object's parent, which makes it a sibling placed 0.1 above
		// on local y. Its renderer stays hidden until HandleStateChange decides visibility, and
		// MouseClick is added only when the prefab lacks one.
		mIconObject = Instantiate (Resources.Load ("VideoIcon") as GameObject);
		mIconObject.transform.parent = this.transform.parent;
		mIconObject.transform.localPosition = new Vector3 (0.0f, 0.1f, 0.0f);
		mIconObject.transform.localScale *= MyISARUnity.fScaleLoadingAndReset;
	    mIconObject.GetComponent<Renderer> ().enabled = false;
		if (mIconObject.GetComponent<MouseClick> () == null) {
			mIconObject.AddComponent<MouseClick> ();
		}

	}

	public void LoadDefaultImg(string strPath, Vector3 vScale)
	{
		// Runs as a coroutine because the download is awaited across frames.
		StartCoroutine (LoadDefaultImgWWW (strPath, vScale));
	
	}
	private FastTexture2D fastWidgetTexture;
	private IEnumerator LoadDefaultImgWWW(string strPath, Vector3 vScale) {		
		string resourcePath = MyISARUnity.ResourceURLLocal(strPath);
		
		WWW www = new WWW(resourcePath);

		yield return www;
		// On success a new ImageWidget becomes a child slightly below center; the z scale of -1
		// mirrors it along its local z axis.
		if (www.error == null) {					
			mDefalutImgObject = Instantiate (Resources.Load ("ImageWidget") as GameObject);
			mDefalutImgObject.transform.parent = this.transform;
			mDefalutImgObject.transform.localPosition = new Vector3(0.0f, -0.1f, 0.0f);
			mDefalutImgObject.transform.localEulerAngles = new Vector3(0,0,0);
			mDefalutImgObject.GetComponent<Renderer> ().enabled = true;			
			mDefalutImgObject.GetComponent<Renderer> ().material.mainTexture = www.texture;
			mDefalutImgObject.transform.localScale = new Vector3(1f,1f,-1f);

			// For remote URLs the downloaded texture is also written to the path that
			// GetResourceSavePath returns.
			if (MyISARUnity.URLIsRemote(resourcePath)) {	//save file
				resourcePath = MyISARUnity.GetResourceSavePath(strPath, resourcePath);					
				MyISARUnity.WriteTextureToFile ((Texture2D)mDefalutImgObject.GetComponent<Renderer> ().material.mainTexture, resourcePath);
			}
		
		} else {
			UtilDebug.Log("LoadDefaultImgWWW error = "+www.error);	
		}
		// The request is disposed on both the success and the error path.
		www.Dispose ();
		www = null;

	}


	/// <summary>
	/// Builds the same ImageWidget as LoadDefaultImgWWW, but from the FastTexture2D's NativeTexture
	/// and without writing a file.
	/// </summary>
	private void AsyncLoadTextureFinished(FastTexture2D t) {
		if (t.isLoaded) {	
			UtilDebug.Log("AsyncLoadTextureFinished ");
			mDefalutImgObject = Instantiate (Resources.Load ("ImageWidget") as GameObject);
			mDefalutImgObject.transform.parent = this.transform;
			mDefalutImgObject.transform.localPosition = new Vector3(0.0f, -0.1f, 0.0f);
			mDefalutImgObject.transform.localEulerAngles = new Vector3(0,0,0);
			mDefalutImgObject.GetComponent<Renderer> ().enabled = true;			
			mDefalutImgObject.GetComponent<Renderer> ().material.mainTexture = t.NativeTexture;
			mDefalutImgObject.transform.localScale = new Vector3(1f,1f,-1f);			
		} else {
			UtilDebug.Log("load fast texture error = "+t.url);
		}
	}


	/// <summary>
	/// Returns the MediaPlayState
	/// </summary>
	/// <returns>Status of the video player</returns>
	public MoviePlayHelper.MediaPlayState GetVideoStatus ()
	{
		// These calls forward to the helper and need VideoPlayerStart to have run first.
		return mVideoPlayer.GetVideoStatus ();
	}
		
	/// <summary>
	/// Methods for playing control
	/// </summary>
	/// <param name="fullScreen">If set to <c>true</c> full screen.</param>
	/// <param name="seekPosition">Seek position.</param>
	public void Play (bool fullScreen, float seekPosition)
	{
		mVideoPlayer.PlayVideo (fullScreen, seekPosition);
	}
		
	public void Pause ()
	{
		mVideoPlayer.PauseVideo ();
	}
		
	public float GetCurrentPlayPosition ()
	{
		return mVideoPlayer.GetCurrentPlayPosition ();
	}

	public void VideoPlayerStart(String videourl)
	{	
		mVideoPath = videourl;
		// A null path reports ERROR and disables the component, but the helper is still created
		// and isStart is still set below.
		if (mVideoPath == null) {
			HandleStateChange (MoviePlayHelper.MediaPlayState.ERROR);
			mCurrentState = MoviePlayHelper.MediaPlayState.ERROR;
			this.enabled = false;
		} else {
			HandleStateChange (MoviePlayHelper.MediaPlayState.NOT_READY);
			mCurrentState = MoviePlayHelper.MediaPlayState.NOT_READY;
		}
		mVideoPlayer = new MoviePlayHelper ();
		mVideoPlayer.SetVideoName (mVideoPath);
		isStart = true;
	}
		
	void OnRenderObject() {  
		if(isStart){
			if(!mIsInited) {
				playerIsInit = true;
				// A failure in InitPlayer or LoadVideo reports ERROR, disables the component and
				// returns before mIsInited is set.
				if (!mVideoPlayer.InitPlayer()) {
					HandleStateChange (MoviePlayHelper.MediaPlayState.ERROR);
					this.enabled = false;
					return;
				}
				// The texture must exist before the prepare stage, which hands its native id to
				// the helper.
				InitVideoTexture();
				if ( !mVideoPlayer.LoadVideo(mMediaType, auto_play, 0, playback) ) {
					HandleStateChange (MoviePlayHelper.MediaPlayState.ERROR);
					this.enabled = false;
					return ;
				}
				mIsInited = true;
				// If audio is globally paused when loading finishes, the native player is told the
				// application is paused so the two stay in step.
				if (AudioListener.pause)
                {
					mVideoPlayer.ISARVideoPauseApplication(true);
                }
                }
                        
            else if ( !mIsPrepared ) {
				// Prepare stage: polls the status on each render until a usable state arrives.
				MoviePlayHelper.MediaPlayState state = mVideoPlayer.GetVideoStatus();
				if (state == MoviePlayHelper.MediaPlayState.ERROR) {
					HandleStateChange (MoviePlayHelper.MediaPlayState.ERROR);
					this.enabled = false;
				} 
				else if (state == MoviePlayHelper.MediaPlayState.NOT_READY)
				{
					HandleStateChange (state);
				}
                                else if(state < MoviePlayHelper.MediaPlayState.STOPPED)                                 
				{
					HandleStateChange (state);
					mCurrentState = state;
					isPlayableOnTexture = mVideoPlayer.VideoIsPlayableOnTexture();
					if ( isPlayableOnTexture ) {
						// The native id of mVideoTexture goes to the helper, which ties on-texture
						// playback to that texture.
						int id = mVideoTexture.GetNativeTextureID();
						mVideoPlayer.SetVideoMyTextureID(id);
	
						// Implementation of the simple seeking test 
						if ( mSeekPosition > 0 )
						{
							mVideoPlayer.VideoSeekTo ( mSeekPosition );
						}
					}
					else
					{
						state = mVideoPlayer.GetVideoStatus ();
						HandleStateChange (state);
						mCurrentState = state;
					}
					// Set in both branches, so this stage runs only once after a usable state.
					mIsPrepared = true;
				}
			}
			
			else if ( isPlayableOnTexture ) {
				MoviePlayHelper.MediaPlayState newState = mVideoPlayer.UpdateMyVideoData();
				if ( newState != mCurrentState ) {
					HandleStateChange (newState);
					mCurrentState = newState;
				}
				
				// NOT_READY is handled on every call, not only on a change, so the busy icon keeps
				// turning. At 60 fps each call rotates it by about 1.67 degrees, about 100 degrees
				// per second.
				if ( newState == MoviePlayHelper.MediaPlayState.NOT_READY ) {
						HandleStateChange (newState);
				} else if (newState == MoviePlayHelper.MediaPlayState.PLAYING) {						
					// Unity's cached render state is invalidated while playing, since the native
					// update can change graphics state outside Unity.
					GL.InvalidateState ();	 		
				}  

			} else {
				// Fullscreen path: only status is polled, and only changes are forwarded.
				MoviePlayHelper.MediaPlayState newState;
				newState = mVideoPlayer.GetVideoStatus ();
				if ( newState != mCurrentState ) {
					HandleStateChange (newState);
					mCurrentState = newState;
				}
			}
		}     
	}
	
	// This function should be called when one want to replay a video that 
	// has already been played once or more 
	public void ReloadVideo () 
	{
		// Reloads with the same settings from position 0. The stage flags are not reset, so
		// OnRenderObject continues in its update stage.
		this.enabled = true;
		// 4 arguments, mediaType, playImmediate, seekPosition, playback
		mVideoPlayer.LoadVideo (mMediaType, auto_play, 0, playback);
	}
	
	// Apps that can be interrupted by alert window or some other reaons should hand this function 
	// otherwise, video sound will still be played when the alert window pop out
	public void OnApplicationPause(bool pause) 
	{
		if (!mIsInited){
			return; //The first video may not initialized when Application pause. so it has to return.
		}
		
		// While the theme manager ties playback to tracking status, pause handling is left to it.
		if(ISARThemeDerivedManager.Instance!=null && ISARThemeDerivedManager.Instance.isChangeWithTrackingStatus){
			return;
		}

		if (pause) 
		{
			// mOldState is overwritten only when it isn't already PLAYING, so a remembered PLAYING
			// survives repeated pause calls.
			if(mOldState!= MoviePlayHelper.MediaPlayState.PLAYING){
				mOldState = mCurrentState;
				
			}
			// Active playback is paused and reported as PAUSED, which shows the play icon; in any
			// other state the player is only told the application paused.
			if(mCurrentState == MoviePlayHelper.MediaPlayState.PLAYING)
			{
				mVideoPlayer.OnPauseVideo ();
				mCurrentState = MoviePlayHelper.MediaPlayState.PAUSED;
				HandleStateChange( mCurrentState);
			}
			else{
				mVideoPlayer.ISARVideoPauseApplication(true);
			}
		}
		else 
		{
			
			// Playback restarts at the current position, not fullscreen, only if it was playing
			// before the pause and global audio isn't paused.
			if(mOldState == MoviePlayHelper.MediaPlayState.PLAYING && !AudioListener.pause)
			{
				mVideoPlayer.PlayVideo(false, mVideoPlayer.GetCurrentPlayPosition());

			}
			mOldState = mCurrentState;
			if(mCurrentState!= MoviePlayHelper.MediaPlayState.PLAYING){
				mVideoPlayer.ISARVideoPauseApplication(false);
			}
		}
	}


	
	void OnDestroy() 
	{
		// DeinitPlayer runs only once InitPlayer has been attempted.
		if (playerIsInit) {
			playerIsInit = false;
			mVideoPlayer.DeinitPlayer ();
		}

		if (mIconObject != null)
		{
			Destroy(mIconObject);
			mIconObject  = null;
		}
		if (mDefalutImgObject != null)
		{
			Destroy(mDefalutImgObject);
			mDefalutImgObject  = null;
		}

		// Clearing these stops OnRenderObject from doing further work.
		mIsInited = false;
		isStart = false;
		//http widget texture release
		if (fastWidgetTexture!=null) {
				Destroy(fastWidgetTexture);
				fastWidgetTexture = null;
		}

		if(mVideoTexture != null)
		{
			Destroy(mVideoTexture);
			mVideoTexture = null;
		}
		
	}
	
	public void DeinitVideoPlayer ()
	{
	}
	

	
	/// <summary>
	/// Shows the busy icon.
	/// </summary>
	public void ShowBusyIcon ()
	{
		// Needs LoadPlayIcon to have created mIconObject.
		mIconObject.GetComponent<Renderer> ().material.mainTexture = m_busyTexture;
	}
	

	
	/// <summary>
	/// Inits the video texture.
	/// </summary>
	private void InitVideoTexture () 
	{
		// Zero-size BGRA texture without mipmaps; its native id is what the prepare stage hands to
		// the helper. Clamp keeps edge texels from wrapping.
		mVideoTexture = new Texture2D(0, 0, TextureFormat.BGRA32, false);
		mVideoTexture.filterMode = FilterMode.Bilinear;
		mVideoTexture.wrapMode = TextureWrapMode.Clamp;

 	}
	
	private void HandleStateChange(MoviePlayHelper.MediaPlayState newState) 
	{
		mCurrentState = newState;
		// Make sure we set the planar texture to be the movie texture
		if((newState == MoviePlayHelper.MediaPlayState.PLAYING || newState == MoviePlayHelper.MediaPlayState.PAUSED) )
		{
			// Renderer.material gives this renderer its own material instance, so other objects
			// sharing the material are not changed.
			Material mat = GetComponent<Renderer>().material;
			mat.mainTexture = mVideoTexture;
			mat.mainTextureScale = new Vector2(1,1);
		}
		switch (newState) {

		case MoviePlayHelper.MediaPlayState.READY:
			if(!isPlayed)
			{
				isPlayed = true;
				mIconObject.transform.localRotation = Quaternion.identity;
				// Also show the video icon
				mIconObject.GetComponent<Renderer> ().material.mainTexture = m_playTexture;
				mIconPlaneActive = true;
			}
			break;
		case MoviePlayHelper.MediaPlayState.PLAYING:
			if(!isPlayed)
			{
				isPlayed = true;
				mIconObject.transform.localRotation =  Quaternion.Euler (new Vector3(0,0,0));
				mIconObject.GetComponent<Renderer> ().material.mainTexture = m_playTexture;
			}
			mIconPlaneActive = false;
			if(mDefalutImgObject!=null)
			{
				mDefalutImgObject.SetActive(false);
			}
			break;
		// Ended, paused and stopped all show the play icon upright and visible.
		case MoviePlayHelper.MediaPlayState.REACHED_END:
		case MoviePlayHelper.MediaPlayState.PAUSED:
		case MoviePlayHelper.MediaPlayState.STOPPED:
			mIconObject.transform.localRotation = Quaternion.identity;
			mIconObject.GetComponent<Renderer> () .material.mainTexture = m_playTexture;
			mIconPlaneActive = true;
			break;
		// Busy states turn the icon about world up by deltaTime times 100 degrees per call.
		case MoviePlayHelper.MediaPlayState.NOT_READY:
		case MoviePlayHelper.MediaPlayState.PLAYING_FULLSCREEN:
			mIconObject.GetComponent<Renderer> ().material.mainTexture = m_busyTexture;
			float rotationPerSecond = (Time.deltaTime) * 100f;
			mIconObject.transform.Rotate (Vector3.up * rotationPerSecond, Space.World);
			mIconPlaneActive = true;
			break;
		case MoviePlayHelper.MediaPlayState.ERROR:
			mIconObject.GetComponent<Renderer> ().material.mainTexture = m_errorTexture;
			mIconPlaneActive = true;
			break;
		// Any other state hides the icon.
		default:
			mIconPlaneActive = false;
			break;
		}
		
		mIconObject.GetComponent<Renderer> ().enabled = mIconPlaneActive;
		
		// Reset this flag to default value
		if ( newState == MoviePlayHelper.MediaPlayState.PLAYING_FULLSCREEN )
		{
			isPlayableOnTexture = false;
		} else if ( !isPlayableOnTexture ) {
			isPlayableOnTexture = true;
		}
	}
}
