using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System;

public static class MyISARUnity
{

	public static string reserveResourcesServerURL = "http://10.0.1.61";
	public static string preferredResourcesServerURL = "https://files.example";

	/// <summary>
	/// URL templates: GetResourceURLWithMD5 replaces MD5 with the resource name and FORMAT with its
	/// type. In cdn_pic it also replaces SIZE with arImageSize; cdn_pic_full is chosen instead when
	/// arImageSize is "0".
	/// </summary>
	public static string cdn_pic = "https://cdn.example/MD5.FORMAT?x-oss-process=image/resize,w_SIZE,limit_1,format,png";
	public static string cdn_pic_full = "https://cdn.example/MD5.FORMAT?x-oss-process=image/format,png";
	public static string cdn_resource = "https://cdn.example/MD5.FORMAT";

	public static string UDID;

	public static int androidSystemVersion;

	public static ARPlayMode arplayMode = ARPlayMode.MODE_COMMON;

	public static ThemeMode themeMode = ThemeMode.AR_MODE;

	public static Vector2 arThemeSize;

	public static Vector2 arThemeOffsetSize;

	public static float fScaleLoadingAndReset = 0.35277778f;

	public static float globalTimeLine = -1f;

	public static ARThemeStatus arStatus = ARThemeStatus.STATUS_UNINIT;



	/// <summary>
	/// Names the per-target resource folder used by ResourcesSaveFolderPath and the animation cache
	/// file. It is read at call time, so it must be set before those paths are built.
	/// </summary>
	public static string targetName;

	public static Vector2 themeImageSize;

	public static string serverURL = null;

	public static int screenScale = 1;
	public static string musicGifFilePath = null;


	public static string testModelPath = null;

	/// <summary>
	/// Testing whether the record button is pressed to stop
	/// </summary>
	public static bool isStartRecord = false;


	/// <summary>
	/// Testing the current theme model
	/// </summary>
	public static TrackMode trackMode = TrackMode.FIX;

	/// <summary>
	/// Image size as text. Cached png, jpg and jpeg names get it as a suffix, such as abc-240.png,
	/// and CDN image URLs get it as their size. It is changed through ResolvingThemeARImageSize.
	/// </summary>
	public static String arImageSize = "240";


	public static string currentThemeID;

	public static TrackingStatus trackingStatus;

	public static string themeTitle = string.Empty;
	public static string themeTopicID = string.Empty;

	public static Vector3 themeRotate = Vector3.zero;

	public static bool themeImageHidden = false;

	public static bool fingerIsCanDrag = true;
	public static bool fingerIsCanScale = true;
	public static bool fingerIsCanRotate = true;

	public static bool downloadResourcesError = false;

	/// <summary>
	/// Android destory type.
	/// 0 : slient destory. 
	/// </summary>
	public static int androidDestoryType = 0;

    public static ISARVideoPlayer waitFullScreenVideo = null;


	/// <summary>
	/// Testing whether shadow modeling is present
	/// </summary>
	public static bool isShowShadow = false;

	/// <summary>
	/// When non-null, ResourcesSaveFolderPath returns it as is for every extension, skipping the
	/// per-target and noExtension folders and their creation.
	/// </summary>
	public static string mThemeResourcesFolder = null;




	/// <summary>
	/// Testing whether the current model supports page turning
	/// </summary>
	public static bool isSupportPaging = true;

	/// <summary>
	/// Testing whether the current model supports off-screen arrow hints
	/// </summary>
	public static bool isSupportRemindArrowOutsideCameraField = true;

	/// <summary>
	/// Testing current touch mode
	/// </summary>
	public static TouchModel touchModel = TouchModel.MODE_NEED_LONGCLICK;

	/// <summary>
	///  Testing the current model need to long press up to manipulate the model
	/// </summary>
	public static bool bNeedLongClickControlTheme = true;

	/// <summary>
	///  Testing that the current model needs to be delayed rendering after recognition, delay is fDelayTimeStartAR.
	/// </summary>
	public static bool bStartARFirstUpdateTrackStatus = false;

	/// <summary>
	/// The record begin time.
	/// </summary>  
	public static float fBeginTimeStartAR = 0;

	/// <summary>
	/// The record fDelayTimeStartAR.
	/// </summary> 
	public static float fDelayTimeStartAR = 1;

	/// <summary>
	/// From search or other thapp .
	/// </summary> 
	public static ThemeARModel themeARModelFrom = ThemeARModel.AR_MODE_FROM_SEARCH;

	public static bool bRequestPermissions = false;

	/// <summary>
	/// The need is supports searching animation.
	/// </summary> 
	public static bool isSupportLoadingAnim = true;

	/// <summary>
	/// type of build.
	/// </summary> 
	private static string unityVersion = "511";

	/// <summary>
	/// type of self server build.
	/// </summary> 
	private static string selfServerUnityVersion = "5";

	/// <summary>
	/// The finger touch control.
	/// </summary> 
	public static int iTypeFingerControl = 0;

	/// <summary>
	/// Destory action.
	/// </summary> 
	public static int iTypeDestroy = 1;

	/// <summary>
	/// Must be set by setAudioSource before any play or stop call, otherwise those calls throw
	/// NullReferenceException.
	/// </summary>
	private static AudioSource audioSource;
	private static AudioClip defaultAudioClip;
	private static AudioClip RecognitionSuccessAudioClip;

	public static string assetBundleURLKey = "unity3d_android_url";

	// add for dynamic
	public static string dynamicImageSizeString = null;
	public static string dynamicGifSizeString = null;

	public static Vector3 picture_angle = Vector3.zero;

	/// <summary>
	/// Each dictionary maps string keys to Android Java objects. Lookups use the first dictionary
	/// that holds a key, and removal drops that whole dictionary.
	/// </summary>
	public static List<Dictionary<string,AndroidJavaObject>> javaObjectList = new List<Dictionary<string, AndroidJavaObject>>(); 

	/// <summary>
	/// soundList needs at least two clips: index 0 becomes the default sound and index 1 the
	/// recognition sound. A shorter list throws ArgumentOutOfRangeException.
	/// </summary>
	public static void setAudioSource(AudioSource _audioSource, List<AudioClip> soundList)
	{
		audioSource = _audioSource;

		defaultAudioClip = soundList [0];

		RecognitionSuccessAudioClip = soundList [1];
	}

	/// <summary>
	/// All play methods share one AudioSource, so each call replaces and restarts whatever clip was
	/// playing.
	/// </summary>
	public static void PlayDefaultSound()
	{
		audioSource.clip = defaultAudioClip;

		audioSource.Play ();
	}

	public static void PlayRecognitionSound()
	{
		audioSource.clip = RecognitionSuccessAudioClip;

		audioSource.Play ();
	}

	public static void PlayCustomAudio(AudioClip audioClip)
	{
		audioSource.clip = audioClip;

		audioSource.Play ();
	}

	public static void StopCustomAudio()
	{
		audioSource.Stop ();
		// Clearing the clip after stopping drops the reference to the caller's clip.
		audioSource.clip = null;
	}

	/// <summary>
	/// Sets the target name.
	/// </summary>
	/// <param name="name">Name.</param>
	public static void SetTargetName(string name)
	{
		// Sets the name only on ISARDerivedBehaviour's instance; MyISARUnity.targetName, which the
		// folder and cache paths read, stays unchanged.
		ISARDerivedBehaviour.Instance.CurrentTargteName = name;
	}

	/// <summary>
	/// Returns saveDataPath/Resources/Information, creating it if missing;
	/// Directory.CreateDirectory also creates the missing parent folders. The animation cache files
	/// live here.
	/// </summary>
	public static  string AnimationInformationFilePath()
	{
		string path = ResourcesFilePath ();
		path += "/Information";
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
		
		return path;
	}

	public static string saveDataPath = Application.persistentDataPath;

	/// <summary>
	/// Picks the save folder for MD5-named resources. mThemeResourcesFolder wins if it is set.
	/// Otherwise a non-empty extension gives saveDataPath/Resources/targetName, and a null or empty
	/// one gives saveDataPath/Resources/noExtension; the folder is created if missing.
	/// </summary>
	public static string ResourcesSaveFolderPath(string fileExtension)
	{
		if ( mThemeResourcesFolder != null )
		{
			return mThemeResourcesFolder;
		}

		string resourcePath = null;

		if (fileExtension != null && fileExtension.Length > 0) {
			resourcePath = MyISARUnity.saveDataPath+"/Resources"+"/" + targetName;
			if (!Directory.Exists(resourcePath)) {
				Directory.CreateDirectory(resourcePath);
			}
		} else {
			resourcePath = MyISARUnity.saveDataPath+"/Resources/"+"noExtension";
			if (!Directory.Exists(resourcePath)) {
				Directory.CreateDirectory(resourcePath);
			}
		}


		return resourcePath;
	}

	/// <summary>
	/// Every extension, including none, resolves to the same saveDataPath/Resources folder, so the
	/// result matches the parameterless overload.
	/// </summary>
	public static string ResourcesFilePath(string fileExtension)
	{
		string resourcePath = null;
		
		if (fileExtension != null && fileExtension.Length > 0 ) {
			
			if (fileExtension.ToLower().Equals("mp4"))
			{
				resourcePath = saveDataPath+"/Resources";
			}
			else
			{
				resourcePath = saveDataPath+"/Resources";
			}

		} else {

			resourcePath = saveDataPath+"/Resources";

		}
		
		if (!Directory.Exists(resourcePath))
		{
			Directory.CreateDirectory(resourcePath);
		}
		
		return resourcePath;
	}
	
	public static string ResourcesFilePath()
	{
		string resourcePath = saveDataPath+"/Resources";
		if (!Directory.Exists(resourcePath))
		{
			Directory.CreateDirectory(resourcePath);
		}
		
		return resourcePath;
	}
	
	/// <summary>
	/// Takes the last '/' segment of the URL and keeps the text before its first '-'. For
	/// '.../abc-androidv5.unity3d' the result is 'abc'; a segment without '-' is returned whole,
	/// extension included.
	/// </summary>
	public static string ResourceNameInAssetBundleWithURL(string resourceURL)
	{
		string targetNameInAssetBundle = null;
		
		string[] parts = resourceURL.Split('/');
		string lastPart = parts[parts.Length - 1];
		string[] secondParts = lastPart.Split('-');
		if( secondParts.Length > 0 )
		{
			targetNameInAssetBundle = secondParts[0];

		}
		else
		{
			targetNameInAssetBundle = targetNameInAssetBundle.Substring(0, targetNameInAssetBundle.Length - 4);
		}
		return targetNameInAssetBundle;
	}

	/// <summary>
	/// Same name extraction as ResourceNameInAssetBundleWithURL with 'RESOURCE' prepended, so
	/// '.../abc-x.png' gives 'RESOURCEabc'.
	/// </summary>
	public static string ThemeImageResourceNameInAssetBundleWithURL(string resourceURL)
	{
		string targetNameInAssetBundle = null;

		string[] parts = resourceURL.Split('/');
		string lastPart = parts[parts.Length - 1];
		string[] secondParts = lastPart.Split('-');
		if( secondParts.Length > 0 )
		{
			targetNameInAssetBundle = secondParts[0];
			targetNameInAssetBundle = "RESOURCE" + targetNameInAssetBundle;
		}
		else
		{
			targetNameInAssetBundle = targetNameInAssetBundle.Substring(0, targetNameInAssetBundle.Length - 4);
		}
		return targetNameInAssetBundle;
	}

	public static string ResourceIsRemoteOrLocalWithResourceURL(string resourceURL,string type)
	{
		string localPath = ResourcesFilePath() + "/" + Md5Sum(resourceURL) + "."+type;

		if (File.Exists(localPath)) {
			if(!type.ToLower().Equals("gif") && !type.ToLower().Equals("mp3") && !type.ToLower().Equals("wav") && !type.ToLower().Equals("caf") )
				localPath = "file://"+localPath;
		} else {
			localPath = resourceURL;
		}
		
		return localPath;
	}

	/// <summary>
	/// Resources url local or remote.
	/// </summary>
	/// <returns>The URL local or remote.</returns>
	/// <param name="resourceURL">Resource UR.</param>
	public static string ResourceURLLocalOrRemote(string resourceURL)
	{
		// The extension comes from ISARGetpathExtension and may be null, in which case the cached
		// name has no extension.
		string type = ISARGetpathExtension(resourceURL);

		return ResourceURLLocalOrRemote (resourceURL, type);
	}
	
	/// <summary>
	/// Names ending in 'zip' without a dot, such as 'abc_zip', are split on '_', and all others on
	/// '.'; the second part is the type. md5 must be at least four characters long, or
	/// Substring(Length - 4) throws.
	/// </summary>
	public static string ResourcePathWithMD5(string md5)
	{
		string[] md5Parts = new string[]{string.Empty};
		
		string md5str = md5;

		if (md5str.Substring(md5str.Length - 3).ToLower().Equals("zip") && 
		    !md5str.Substring(md5str.Length - 4).ToLower().Equals(".zip")) {
			
			md5Parts = md5.Split ('_');
			
		} else {
			
			md5Parts = md5.Split ('.');
		}
		
		string type = null;
		if (md5Parts != null && md5Parts.Length > 1) {
			type = md5Parts [1];
		}
		
		string resourcePath;
		
		string newtype = type;
		
		// Without a type, the name goes under the noExtension folder unchanged.
		if (type == null) {
			resourcePath = MyISARUnity.ResourcesSaveFolderPath (null) + "/" + md5Parts [0];
			
		}
		// add for unity resource
		else {
			string imageSize = arImageSize;
			
			
			// Zip resources are stored as unity3d bundles with an '-androidv' suffix. 'abc.zip'
			// becomes abc-androidv5.unity3d, while 'abc_zip' keeps the whole name:
			// abc_zip-androidv5.unity3d.
			if (newtype.ToLower ().Equals ("zip")) {
				newtype = "unity3d";


				type = "unity3d";

				imageSize = "androidv" + selfServerUnityVersion;
				
				if (md5str.Substring(md5str.Length -4).ToLower().Equals(".zip")) {
					
					resourcePath = MyISARUnity.ResourcesSaveFolderPath (type) + "/" + md5Parts [0]+"-"+imageSize+"."+newtype;
					
				} else {
					
					resourcePath = MyISARUnity.ResourcesSaveFolderPath (type) + "/" + md5 +"-"+imageSize+"."+newtype;
				}
				
			}
			else if ((newtype.ToLower ().Equals ("png") ||
			         newtype.ToLower ().Equals ("jpg") ||
			         newtype.ToLower ().Equals ("jpeg") ) &&
			         (!UnityToPlatform.U2PISARIsOfflineRecognitionType() ||
					 MyISARUnity.themeARModelFrom != ThemeARModel.AR_MODE_FROM_SEARCH) ) {
				
				
				resourcePath = MyISARUnity.ResourcesSaveFolderPath (type) + "/" + md5Parts [0]+"-"+imageSize+"."+newtype;
				
			} else {
				
				resourcePath = MyISARUnity.ResourcesSaveFolderPath (type) + "/" + md5Parts [0]+"."+newtype;
				
			}
		}
		
		UtilDebug.Log("resourcePath 00 : "+resourcePath + " == " + UnityToPlatform.U2PISARIsOfflineRecognitionType() + " == " + MyISARUnity.themeARModelFrom);
		
		if (System.IO.File.Exists(resourcePath))
		{
			resourcePath = "file://"+resourcePath;
		}
		else {
			if ( !UnityToPlatform.U2PISARIsOfflineRecognitionType() ||
			   MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_OTHER ) {
				resourcePath = MyISARUnity.GetResourceURLWithMD5 (md5);
			}
			else {
				resourcePath = "file://"+resourcePath;
			}

		}
		
		UtilDebug.Log("resourcePath 22 : "+resourcePath + " == " + UnityToPlatform.U2PISARIsOfflineRecognitionType() + " == " + MyISARUnity.themeARModelFrom);
		return resourcePath;
		
	}
	
	
	public static string ResourceURLLocal(string md5)
	{
		
		return ResourcePathWithMD5(md5);
		
	}


	/// <summary>
	/// Returns empty for a null or empty url. Otherwise it returns the local save path, which
	/// depends only on md5.
	/// </summary>
	public static string GetResourceSavePath(string md5 , string url)
	{
		if (string.IsNullOrEmpty (url)) {
			return string.Empty;
		}


		return GetResourceLocalPath (md5, false);
	}

	public static string GetResourceLocalPath(string md5 , bool isCDN)
	{

		string [] md5Parts = new string[]{string.Empty};
		
		string md5str = md5;
		
		if (md5str.Substring(md5str.Length - 3).ToLower().Equals("zip") && 
		    !md5str.Substring(md5str.Length - 4).ToLower().Equals(".zip")) {
			
			md5Parts = md5.Split ('_');
			
		} else {
			
			md5Parts = md5.Split ('.');
		}
		
		string type = null;
		if (md5Parts != null && md5Parts.Length > 1) {
			type = md5Parts [1];
		}
		
		string resourcePath;
		
		string newtype = type;
		
		if (type == null) {
			resourcePath = MyISARUnity.ResourcesSaveFolderPath (null) + "/" + md5Parts [0];
			
		}
		// add for unity resource
		else {
			string imageSize = arImageSize;
			
			
			if (newtype.ToLower ().Equals ("zip")) {
				newtype = "unity3d";
				
				
				type = "unity3d";
				
				imageSize = "androidv" + selfServerUnityVersion;
				
				if (md5str.Substring(md5str.Length -4).ToLower().Equals(".zip")) {
					
					resourcePath = MyISARUnity.ResourcesSaveFolderPath (type) + "/" + md5Parts [0]+"-"+imageSize+"."+newtype;
					
				} else {
					
					resourcePath = MyISARUnity.ResourcesSaveFolderPath (type) + "/" + md5 +"-"+imageSize+"."+newtype;
				}
				
			}
			else if ((newtype.ToLower ().Equals ("png") ||
			          newtype.ToLower ().Equals ("jpg") ||
			          newtype.ToLower ().Equals ("jpeg") ) &&
			         (!UnityToPlatform.U2PISARIsOfflineRecognitionType() ||
			          MyISARUnity.themeARModelFrom != ThemeARModel.AR_MODE_FROM_SEARCH) ) {
				
				
				resourcePath = MyISARUnity.ResourcesSaveFolderPath (type) + "/" + md5Parts [0]+"-"+imageSize+"."+newtype;
				
			} else {
				
				resourcePath = MyISARUnity.ResourcesSaveFolderPath (type) + "/" + md5Parts [0]+"."+newtype;
				
			}
		}
		return resourcePath;
	}
	
	
	
	/// <summary>
	/// The cached copy lives at Resources/&lt;MD5 of the URL&gt;, plus '.type' when type is given.
	/// The plain path is returned when that file exists, else the URL unchanged.
	/// </summary>
	public static string ResourceURLLocalOrRemote(string resourceURL , string type)
	{
		string localPath;
		
		// add for unity resource
		if(type == null)
		{
			localPath = MyISARUnity.ResourcesFilePath(type) + "/" + Md5Sum(resourceURL);
		}
		else
		{
			localPath = MyISARUnity.ResourcesFilePath(type) + "/" + Md5Sum(resourceURL)+"."+type;
		}
		
		if (!File.Exists(localPath)) {
			localPath = resourceURL;
		}
		
		return localPath;
	}
	
	public static string ResourceURLLocalOrRemoteUnity(string resourceURL)
	{
		string type = ISARGetpathExtension (resourceURL);
		
		return ResourceURLLocalOrRemoteUnity (resourceURL, type);
	}
	public static string ResourceURLLocalOrRemoteUnity(string resourceURL , string type)
	{

		string localPath;
		
		// add for unity resource
		if(type == null)
		{
			localPath = MyISARUnity.ResourcesFilePath()+ "/" + Md5Sum(resourceURL);
		}
		else
		{
			localPath = MyISARUnity.ResourcesFilePath()+ "/" + Md5Sum(resourceURL)+"."+type;
		}
		
		if (File.Exists(localPath)) {
			localPath = "file://"+localPath;
		} else {
			localPath = resourceURL;
		}
		
		return localPath;
	}

	/// <summary>
	/// Cache lookup keyed only by the URL hash with no extension: returns the local path if that
	/// file exists, else the URL.
	/// </summary>
	public static string ResourceURLLocalOrRemoteNoPathExtension (string resourceURL) {
		string localPath = MyISARUnity.ResourcesFilePath() + "/" + Md5Sum(resourceURL);
		
		if (!File.Exists(localPath)) {
			localPath = resourceURL;
		}

		return localPath;
	}

	public static string ResourceLocalPathWithURL(string resourceURL)
	{
		string type = ISARGetpathExtension (resourceURL);
		
		return ResourceLocalPathWithURL (resourceURL, type);
	}
	
	/// <summary>
	/// Returns where the URL's cached copy lives without checking that it exists.
	/// </summary>
	public static string ResourceLocalPathWithURL(string resourceURL , string type)
	{
		string localPath;
		
		// add for unity resource
		if(type == null)
		{
			localPath = MyISARUnity.ResourcesFilePath(type) + "/" + Md5Sum(resourceURL);
		}
		else
		{
			localPath = MyISARUnity.ResourcesFilePath(type) + "/" + Md5Sum(resourceURL)+"."+type;
		}
		
		
		return localPath;
	}


	public static string ResourceLocalPathWithURLUnity(string resourceURL)
	{
		string type = ISARGetpathExtension (resourceURL);
		
		return ResourceLocalPathWithURLUnity (resourceURL, type);
	}
	
	public static string ResourceLocalPathWithURLUnity(string resourceURL , string type)
	{
		string localPath;
		
		// add for unity resource
		if(type == null)
		{
			localPath = "file://"+MyISARUnity.ResourcesFilePath()+ "/" + Md5Sum(resourceURL);
		}
		else
		{
			localPath = "file://"+MyISARUnity.ResourcesFilePath()+ "/" + Md5Sum(resourceURL)+"."+type;
		}
		
		return localPath;
	}

	public static string ResourceLocalPathWithURLNoPathExtension(string resourceURL)
	{
		string localPath = MyISARUnity.ResourcesFilePath() + "/" + Md5Sum(resourceURL);
		
		return localPath;
	}

	
	/// <summary>
	/// Finds the scheme anywhere in the string, not only at the start; a null URL throws.
	/// </summary>
	public static bool URLIsRemote(string resourceURL)
	{
		if (resourceURL.Contains ("http://") ||
		    resourceURL.Contains ("https://")) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Reads only the first line of Information/&lt;targetName&gt;.txt, so multi-line JSON comes
	/// back cut to its first line. Returns null when the file is missing or reading fails.
	/// </summary>
	public static string ReadAnimationInformationFromCache()
	{
		string jsonString = null;
		
		string primaryTargetName = MyISARUnity.targetName;
		
		string path = MyISARUnity.AnimationInformationFilePath () + "/" + primaryTargetName + ".txt";
		
		if (File.Exists(path))
		{
			StreamReader sr = null;
			try {
				sr = new StreamReader(path);
				
				jsonString = sr.ReadLine();
				
			} catch (Exception) {
				
			}  finally {
				if (sr != null)
					sr.Close();
			}
			
		}
		
		return jsonString;
	}
	
	/// <summary>
	/// Overwrites Information/&lt;targetName&gt;.txt with the JSON plus a newline. Write errors are
	/// swallowed, but a failure to open the file in the StreamWriter constructor reaches the
	/// caller.
	/// </summary>
	public static void WriteAnimationInformationToCache(string jsonString)
	{
		string primaryTargetName = MyISARUnity.targetName;
		
		StreamWriter sw = new StreamWriter (MyISARUnity.AnimationInformationFilePath () + "/" + primaryTargetName + ".txt");
		try {
			sw.WriteLine(jsonString);
		} catch (Exception) {
			
		} finally {
			sw.Flush();
			sw.Close();
		}
		
	}

	/// <summary>
	/// Uses the two-argument overload with isCDN set to true.
	/// </summary>
	public static string GetResourceURLWithMD5(string md5)
	{
		return GetResourceURLWithMD5 (md5, true);
	}

	/// <summary>
	/// Maps an MD5-style name to a remote URL using the same '_' or '.' split as
	/// ResourcePathWithMD5. The name must have a type part, or md5Parts[1] throws
	/// IndexOutOfRangeException.
	/// </summary>
	public static string GetResourceURLWithMD5(string md5 , bool isCDN)
	{
		string [] md5Parts = new string[]{string.Empty};

		string md5str = md5;

		if (md5str.Substring(md5str.Length - 3).ToLower().Equals("zip") && 
		    !md5str.Substring(md5str.Length - 4).ToLower().Equals(".zip")) {
			
			md5Parts = md5.Split ('_');
			
		} else {
			
			md5Parts = md5.Split ('.');
		}
		
		string type = md5Parts [1];
		
		string resourceURL = string.Empty;
		
		// Images fetched online or from other sources use the image templates. 'abc.png' with
		// arImageSize '240' fills cdn_pic with abc, 240 and png, while arImageSize '0' uses
		// cdn_pic_full with no size. Offline images use cdn_resource.
		if ( type.ToLower().Equals("png") ||
		    type.ToLower().Equals("jpg") ||
		    type.ToLower().Equals("jpeg")  ) {
			if(!UnityToPlatform.U2PISARIsOfflineRecognitionType() ||
			   MyISARUnity.themeARModelFrom == ThemeARModel.AR_MODE_FROM_OTHER)
			{
				if ( arImageSize.ToLower().Equals("0") ) {
					resourceURL = cdn_pic_full.Replace ("MD5", md5Parts [0]);
				} else {
					resourceURL = cdn_pic.Replace ("MD5", md5Parts [0]);
					resourceURL = resourceURL.Replace ("SIZE", arImageSize);
				}
				resourceURL = resourceURL.Replace ("FORMAT", type);
				
			}else
			{
				resourceURL = cdn_resource;
				
				if (type.ToLower().Equals("zip")) {
					type = "unity3d";
					
					if(md5str.Substring(md5str.Length - 4).ToLower().Equals(".zip"))
					{
						md5Parts[0] = md5Parts[0] + "-androidv"+selfServerUnityVersion;
					}else {
						
						md5Parts[0] = md5 + "-androidv"+selfServerUnityVersion;
					}
				}
				
				resourceURL = resourceURL.Replace ("MD5", md5Parts [0]);
				resourceURL = resourceURL.Replace ("FORMAT", type);
			}
			
		}else
		{
			// Other types use cdn_resource. Zip names become unity3d bundles with the same
			// '-androidv' suffix as the local path, so 'abc.zip' maps to abc-androidv5.unity3d on
			// both sides.
			resourceURL = cdn_resource;
		
			if (type.ToLower().Equals("zip")) {
				type = "unity3d";
				
				if(md5str.Substring(md5str.Length - 4).ToLower().Equals(".zip"))
				{
					md5Parts[0] = md5Parts[0] + "-androidv"+selfServerUnityVersion;
				}else {
					
					md5Parts[0] = md5 + "-androidv"+selfServerUnityVersion;
				}
			}
			
			resourceURL = resourceURL.Replace ("MD5", md5Parts [0]);
			resourceURL = resourceURL.Replace ("FORMAT", type);
		}
		
		return resourceURL;
	}
	
	/// <summary>
	/// Null or empty keeps the current size; '0' makes image URLs use the full-size template.
	/// </summary>
	public static void ResolvingThemeARImageSize(string imageSize)
	{
		if (!string.IsNullOrEmpty (imageSize)) {
			MyISARUnity.arImageSize = imageSize;
		}
		
	}
	
	/// <summary>
	/// Hashes the string's Encoding.Default bytes with MD5 and writes each byte as two lowercase
	/// hex digits. The 32-character result names the URL-keyed cache files.
	/// </summary>
	private static string Md5Sum(string input)
	{
		MD5 md5 = new MD5CryptoServiceProvider();
		
		byte[] data = Encoding.Default.GetBytes(input);
		byte[] result = md5.ComputeHash(data);
		md5.Clear();
		
		string md5Str=string.Empty;
		for (int i = 0; i < result.Length; i++) {
			md5Str+=result[i].ToString("x").PadLeft(2,'0');
		}
		
		return md5Str;
	}
	
	public static String ISARGetpathExtension(String path)
	{
		string[] splitPath = path.Split( '.');
		
		if (splitPath.Length > 0) {
			
			String pathExtension = splitPath[splitPath.Length - 1];
			
			//if contains "format/png". return png 
			if(pathExtension.Contains("format/png"))
			{
				return "png";
			}
			// If contains "?", return the data prior to the question mark. e.g. png?key=&sign= 
			else if(pathExtension.Contains("?"))
			{
				
				
				string[] splitExtension = pathExtension.Split( '?');
				if(splitExtension.Length > 0)
				{
					String rangeExtension = splitExtension[0];
					if( rangeExtension.Length > 5 || rangeExtension.Contains("/") ||rangeExtension.Contains("&") )
					{
						
						return null;
					}else
					{
						return rangeExtension;
					}
				}
				
			}
			return pathExtension.Contains("/") ? null : pathExtension;
			
			
		} else {
			
			return null;
		}
		
	}
	
	/// <summary>
	/// Encodes the texture to PNG bytes and hands them to WriteDataToFile, so write failures stay
	/// silent.
	/// </summary>
	public static void WriteTextureToFile(Texture2D texture , string path)
	{
		UtilDebug.Log("WriteTextureToFile:: texture path "+path);
		
		byte[] data = texture.EncodeToPNG();
		
		WriteDataToFile (path, data);
		data = null;
	}

	/// <summary>
	/// Null data is ignored and any IO exception is swallowed, so callers get no sign that the
	/// write failed.
	/// </summary>
	public static void WriteDataToFile(string path , byte[] data)
	{
		if (data == null) {
			return;
		}
		try
		{
			File.WriteAllBytes(path, data);
		}
		catch(Exception)
		{
		}
		
	}

	public static void AddJavaObjectToList(Dictionary<string,AndroidJavaObject> dic)
	{
		javaObjectList.Add (dic);
	}
	
	/// <summary>
	/// Scans the dictionaries in order and returns the object under urlKey in the first one that
	/// holds it, or null when none does.
	/// </summary>
	public static AndroidJavaObject GetObjectWithURL(string urlKey)
	{
		if (javaObjectList != null && javaObjectList.Count > 0) {
			for(int i =0 ; i < javaObjectList.Count ; i ++)
			{
				Dictionary<string,AndroidJavaObject> dic = javaObjectList[i];
				if(dic != null)
				{
					List<string> keyList = new List<string>(dic.Keys);
					for(int j = 0; j < keyList.Count ; j ++)
					{
						string key = keyList[j];
						if (key.Equals(urlKey))
						{
							return dic[urlKey];
						}
						
					}
				}
				
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Clears and removes the first dictionary holding urlKey, dropping its other keys too, and
	/// does not call DeinitMusic. Returning right after Remove keeps the loop off shifted indices.
	/// </summary>
	public static void RemoveObjectWithURL(string urlKey)
	{
		if (javaObjectList != null && javaObjectList.Count > 0) {
			for(int i =0 ; i < javaObjectList.Count ; i ++)
			{
				Dictionary<string,AndroidJavaObject> dic = javaObjectList[i];
				if(dic != null)
				{
					List<string> keyList = new List<string>(dic.Keys);
					for(int j = 0; j < keyList.Count ; j ++)
					{
						string key = keyList[j];
						if (key.Equals(urlKey))
						{
							
							dic.Clear();
							javaObjectList.Remove(dic);
							return;
						}
						
					}
				}
				
			}
		}
	}
	
	/// <summary>
	/// Calls the Java method DeinitMusic on every non-null object in every dictionary, then empties
	/// the list.
	/// </summary>
	public static void RemoveAllJavaObject()
	{
		if (javaObjectList != null && javaObjectList.Count > 0) {
			for(int i =0 ; i < javaObjectList.Count ; i ++)
			{
				Dictionary<string,AndroidJavaObject> dic = javaObjectList[i];
				if(dic != null)
				{
					List<string> keyList = new List<string>(dic.Keys);
					for(int j = 0; j < keyList.Count ; j ++)
					{
						string key = keyList[j];
						
						AndroidJavaObject dic_object = dic[key];
						if ( dic_object != null ) {
							dic_object.Call("DeinitMusic");
						}
						
					}
				}
				
			}
			
			javaObjectList.Clear();
		}
	}
}
