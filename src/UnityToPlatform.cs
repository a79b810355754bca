/*
 * Bridges Unity to the Android host activity: each static method fetches the cached current
 * activity through GetJavaObject and invokes a Java method on it by name, passing primitives,
 * strings or float arrays. Most methods skip the call when no activity is available, while the
 * drawing methods call it directly and turn the returned encoded image bytes into a Texture2D
 * through textureWithPtrA. A few query methods turn the Java reply into a bool. The theme status
 * method also records the status in MyISARUnity before forwarding it.
 */
using UnityEngine;
using System;
public class UnityToPlatform{

	/// <summary>
	/// Cached current activity; stays null until GetJavaObject first finds one, and is then reused
	/// by every call.
	/// </summary>
	private static AndroidJavaObject javaObj=null;

	public static void ActiveISARWeatherDeviceStatusUpdate(bool horizontal){
		// Most bridge calls follow this pattern: fetch the activity, and skip the Java call when
		// it is null, so nothing is sent outside a running Android activity.
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("ISARWeatherDeviceStatusUpdate",horizontal);
		}
	}

	public static void  ActiveISARVideoRecordStarted () {
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("ISARVideoRecordStarted");
		}
	}
	public static void  ActiveISARVideoRecordComplete () {
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("ISARVideoRecordComplete");
		}
	}
	
	public static void  ActiveISARWeatherDataDownloadCompleted () {
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("ISARWeatherDataDownloadCompleted");
		}
	}

	public static  void ActiveISARWeatherMoveUI(bool isRightDirection) {
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call("ISARWeatherMoveUI",isRightDirection);
		}
	}


	/// <summary>
	/// Looks up UnityPlayer.currentActivity only while the cache is null, so a null result is
	/// retried on the next call and a found activity is kept from then on.
	/// </summary>
	private static AndroidJavaObject GetJavaObject(){
	   if(javaObj == null)
		{
		AndroidJavaClass acls=new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		javaObj = acls.GetStatic<AndroidJavaObject>("currentActivity");
		}
	   return javaObj;
	}
	
	
	
	//----------UnityToAndroid-------------
	
	public static void ActiveISARUIButtonsAppear(string buttonsData)
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("ISARUIButtonsAppear",buttonsData);
		}
	}
	
	//U2P:UnityToPlatForm Start
	
	
	public static void U2PISARARStatus(int status)
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("ISARARStatus",status);
		}
	}
	public static void U2PIASRThemeStatus(ARThemeStatus status)
	{		
			// Every status except STATUS_CAMERA is remembered in MyISARUnity.arStatus; all
			// statuses, camera included, are still sent to Java as their integer value.
			if(status!=ARThemeStatus.STATUS_CAMERA)
			{
				MyISARUnity.arStatus=status;
			}
			
			AndroidJavaObject ajo = GetJavaObject ();
			if (ajo != null) {
			ajo.Call ("ISARThemeStatus",(int)status);
		}
	}
	public static void U2PISARCaptureScreenCompletion(string strPath)
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("ISARCaptureScreenCompletion",strPath);
		}	
	}
	
	
	public static bool U2PCheckIsSurpportGyro()
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			// Java replies with a string; only the exact text "1" means a gyroscope is present,
			// and any other reply or a missing activity yields false.
			string hasGyroscope= ajo.Call<string> ("ISARHasGyroscope");
			if(hasGyroscope.Equals("1"))  // device has Gyroscope
			{
				return true;
			}
		}
		return false;
	}
	
	public static bool U2PCheckAndroidSystemVersionIsHigher()
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			string systemVersion=ajo.Call<string> ("ISARAndroidVersion");
			// Only the part before the first dot is parsed and compared, e.g. "10.0" gives 10 and
			// returns true, while "7.1.2" gives 7 and returns false.
			string[] versionSplits=systemVersion.Split('.');
			float main=float.Parse(versionSplits[0]);
			if(main>=8.1f)
			{
				return true;
			}
		}
		return false;
	}
	public static void U2PIASRImageTargetChanged(string name,float width,float height)
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			// Width and height reach Java as floats, so fractional sizes are kept.
			ajo.Call ("ISARImageTargetChanged",name,width,height);
		}
	}
	
	public static void  ISARPlaySoundEffect(int type,string filePath)
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("PlaySoundEffect",type,filePath);
		}
	}
	
	public static void U2PISARCameraImageBuffer(string imagePath,int bufferWidth,int bufferHeight){
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("ISARCameraImageBuffer",imagePath,bufferWidth,bufferHeight);
		}
	}
	
	public static Texture2D ActiveISARDrawCustomImage(int shape,Color color,int type,int width,int height){
		// Shape 1 always gets a height of 100, and that height is also what Java receives.
		if (shape == 1) {
			height = 100;	
		}
		int bufferLength = width*height*4;
		// Only the red, green and blue channels are passed; the color's alpha is not sent.
		byte[] bufferData = GetJavaObject().Call<byte[]> ("ISARDrawCustomImage",shape,color.r,color.g,color.b,type,width,height);
		Texture2D t2d = new Texture2D (width,height, TextureFormat.RGBA32,false);
		t2d.filterMode=  FilterMode.Bilinear;
		t2d.wrapMode= TextureWrapMode.Clamp; 
		// LoadImage decodes PNG or JPG bytes and resizes the texture to the decoded image, so
		// width and height only set the starting size.
		t2d.LoadImage(bufferData);
		t2d.Apply(); 
		return t2d;
	}
	
	
	public static Texture2D ActiveISARDrawShapeControl(int width,int height,float cornerRadius,Color color)
	{
		 // The corner radius is truncated to an int before crossing to Java, e.g. 7.9 becomes 7.
		 byte[] data= GetJavaObject().Call<byte[]> ("ISARDrawShapeControl",width,height,(int)cornerRadius,color.r,color.g,color.b);
		
		return textureWithPtrA(data,width,height,false);
	}
	
	
	public static Texture2D ActiveISARCustomControlImage(int width,int height,
		bool hasIcon,
		int type,
		string text,
		float cornerRadius,
		Color color,
		Color textColor,
		int fontSize
		)
	{
		// Colors cross to Java as three-element float arrays of red, green and blue.
		float[] colorValue = new float[]{color.r,color.g,color.b};
		float[] textColorValue = new float[]{textColor.r,textColor.g,textColor.b};
		
		// Arguments must match the Java method's parameter order and types, since Call resolves
		// the method by name and signature at run time.
		byte[] data = GetJavaObject ().Call<byte[]>("ISARCustomControlImage",width,height,hasIcon,type,text,cornerRadius,colorValue,textColorValue,fontSize);
		return textureWithPtrA(data,width,height,false);
	}
	
	public static Texture2D  ActiveISARDrawTextControl(string text,int fontSize,int width,int height,Color textColor)
	{
		
		byte[] data = GetJavaObject().Call<byte[]> ("ISARDrawTextControl",text,fontSize,width,height,textColor.r,textColor.g,textColor.b);
		
		// Only this text control asks textureWithPtrA to scale its starting size by the screen
		// scale.
		return textureWithPtrA(data,width,height,true);
	}	
	
	
	
	
	public static Texture2D ActiveISARCustomMusicImage(int width,int height,float cornerRadius,Color color)
	{
		float[] colorValue = new float[]{color.r,color.g,color.b};
		byte[] data = GetJavaObject().Call<byte[]>("ISARCustomMusicImage",width,height,cornerRadius,colorValue);
		return textureWithPtrA(data,width,height,false);
	}
	
	
	public static Texture2D ActiveISARProcessBlurImage(string filePath,int width,int height)
	{
		// The Java call runs before the size check, so a zero width or height still sends the file
		// to Java but returns null instead of a texture.
		byte[] data=GetJavaObject().Call<byte[]>("ISARProcessBlurImage",filePath,width,height);
		if(width!=0&&height!=0)
		{
			return textureWithPtrA(data,width,height,false);
		}
		return null;
	}
	
	public static void ActiveISARShowLoadProgress(float progress)
	{
		// Calls the activity without a null check, so it assumes GetJavaObject has already found
		// one.
		GetJavaObject().Call("ISARShowLoadProgress",progress);
	}
	
	/// <summary>
	/// Builds a bilinear, clamped, mipmapped texture from encoded image bytes; with scale set, the
	/// starting size is multiplied by MyISARUnity.screenScale, e.g. 100 x 40 at scale 2 starts as
	/// 200 x 80, though LoadImage then resizes it to the decoded image.
	/// </summary>
	public static Texture2D textureWithPtrA(byte[] ptrData,int width,int height,bool scale)
	{
		Texture2D t2d = new Texture2D (scale ? width*MyISARUnity.screenScale : width,scale? height*MyISARUnity.screenScale : height,TextureFormat.ARGB32,true);
		t2d.filterMode=  FilterMode.Bilinear;
		t2d.wrapMode= TextureWrapMode.Clamp; 
		t2d.LoadImage(ptrData);
		t2d.Apply();	
		return t2d;
	}
	
	
	public static void ActiveISARTouchAction(string actionDic)
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("ISARTouchAction",actionDic);
		}
	}
	
	public static void ActiveISARThemeUpdatePageTo(int pageIndex)
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("ISARThemeUpdatePageTo",pageIndex);
		}
	}
	
	public static void ActiveISARShowPageView(int pageCount)
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("ISARShowPageView",pageCount);
		}
	}
	
	public static void ActiveISARUnityPaused(int pause)
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("ISARUnityPaused",pause);
		}
	}
	
	
	public static void  ISARPlayFullScreenMovie(string fileName)
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("PlayFullScreenMovie",fileName);
		}
	}
	
	//--------------Video--------------
	public static void  ISARVideoRECIsAvailable()
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("DeviceNotSupportREC");
		}
	}
	
	public static void  ISARVideoRECStarted ()
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("VideoRECStarted");
		}
	}
	
	public static void  ISARVideoRECStoped ()
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("VideoRECStoped");
		}
	}

	//--------------震动-----------
	public static void ActiveISARVibrationHandler()
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("ISARVibrationHandler");
		}
	}
	
	public static void ISARdoStartARSearchHandler()
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("ISARDoStartARSearch");
		}
	}
	
	public static void ISARCameraCanOpenHandler(bool isOpen)
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("ISARCameraCanOpen",isOpen);
		}
	}
	
	
	public static Texture2D ActiveISARDrawNoWidgets(
		int width,
		int height,
		Color colorStart,
		Color  colorEnd,
		string text)
	{
		// Both gradient ends cross to Java as red, green and blue float arrays, in the order start
		// then end.
		float[] start ={colorStart.r,colorStart.g,colorStart.b};
		float[] end ={colorEnd.r,colorEnd.g,colorEnd.b};
		byte[] data = GetJavaObject().Call<byte[]>("ISARDrawNoWidgets",width,height,start,end,text);
		return textureWithPtrA(data,width,height,false);
		
	}
	
	
	//--------------watchComponent-------------------
	public static void ISARGetWatchComponentDataHandler()
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("ISARGetWatchComponentData");
		}
	}
	//点击战表控件
	public static void ISARClickWatchComponentHandler()
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("ISARClickWatchComponent");
		}
	}
	//传递屏幕宽高
	public static void ISARScreenWHHandler(int w,int h)
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("ISARScreenWH",w,h);
		}
	}
	//内存释放完成
	public static void ISARDestroyThemeOkHanlder(int type)
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("ISARDestroyThemeOk",type);
		}
	}
	
	//视频是否支持全屏播放
	public static bool U2PISARIsVideoAllowFullScreen()
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if(ajo!=null)
		{
			// Java's boolean is returned as is; with no activity the answer defaults to true.
			return ajo.Call<bool>("ISARIsVideoAllowFullScreen");
		}
		return true;
	}
	
	//加载视频，加载动画 , 加载3D 模型超时
	public static void ISARLoadTimeOutHandler(int type)
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("ISARLoadTimeOut",type);
		}
	}
	//摄像机切换，主题帮助Unity重建视频
	public static void ActiveISARCameraIsChanged(){
		AndroidJavaObject ajo = GetJavaObject ();
		if (ajo != null) {
			ajo.Call ("ISARCameraIsChanged");
		}
	}
	
	//点击视频：获取视频图标
	public static Texture2D ActiveIARPoiu7283hd39442hdh()
	{
		// An empty byte array yields null; otherwise the bytes become a texture starting at 128 x
		// 64.
		byte[] data = GetJavaObject ().Call<byte[]>("IARPoiu7283hd39442hdh");
		if(data.Length>0)
		{
			return textureWithPtrA(data,128,64,false);
		}
		return null;
	}
	//是否开启离线识别
	public static bool U2PISARIsOfflineRecognitionType()
	{
		AndroidJavaObject ajo = GetJavaObject ();
		if(ajo!=null)
		{
			// With no activity this defaults to false, unlike the full-screen query above, which
			// defaults to true.
			return ajo.Call<bool>("ISARIsOfflineRecognitionType");
		}
		return false;
	
	}
}
