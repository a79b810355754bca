using System.IO;
using System.Linq;
using Xunit;

// The app's camera, search, capture and settings messages to "ISARCamera". The theme of
// tests/data/camera: page p1 holds one image (w1), its theme image t.png is also listed in
// page.bundle (taken when the app asks for asset bundles); w2's resource name has no extension, w3
// has no appear animations; page p2 is empty.
public class CameraTests
{
	static readonly string Dir = Session.TestData("camera");

	static Session Camera()
	{
		var s = new Session();
		s.Send("ISARCamera", "ARRequestAndInitCamera");
		s.Wait(1f);
		return s;
	}

	// The camera, then the settings (message, argument pairs), then the theme started from a
	// search ("from" as the app sends it) and its data, resources from the test folder.
	static Session Theme(string from, params string[] settings)
	{
		return ThemeOf(File.ReadAllText(Path.Combine(Dir, "theme.json")), from, settings);
	}

	// The same with the given theme data (DIR stands for the test folder).
	static Session ThemeOf(string theme, string from, params string[] settings)
	{
		var s = Camera();
		s.Send("ISARCamera", "SetThemeResourceFolder", Dir);
		for (int i = 0; i < settings.Length; i += 2) s.Send("ISARCamera", settings[i], settings[i + 1]);
		s.Send("ISARCamera", "StartThemeFromSearch", "320&213&demo&" + from);
		s.Wait(0.5f);
		s.Send("ARTheme(Clone)", "LoadThemeData", theme.Replace("DIR", Dir));
		s.Wait(1f);
		return s;
	}

	static dynamic Texture(Session s, dynamic go) { return s.Component(go, "UnityEngine.Renderer").material.mainTexture; }

	[Fact]
	public void CameraMessagesReachTheDeviceAndAnswerTheApp()
	{
		var s = Camera();
		s.Send("ISARCamera", "SwitchCamera");
		s.Wait(0.5f);
		s.Send("ISARCamera", "SwitchCamera");
		s.Wait(0.5f);
		// closed, then opened the other way (front 2, back 1)
		string[] switching = new[] { 2, 1 }.SelectMany(d => new[] { "StopAR()", "ARCameraStop()", "ARCameraDeinitCamera()",
			"ARCameraInitCamera(" + d + ")", "ARCameraStart()", "ISARCameraIsChanged()" }).ToArray();
		Assert.Equal(switching, s.Calls.Where(c => switching.Contains(c)).Skip(2));

		int from = s.Calls.Count;
		foreach (string m in new[] { "OpenFlashTorch", "CloseFlashTorch", "SetCameraFocusMode", "StopCamera", "StartCamera", "StartAR", "StopAR", "ArCameraFocusState" })
			s.Send("ISARCamera", m);
		s.Send("ISARCamera", "LoadTemplate", Path.Combine(Dir, "page.bundle"));
		s.Send("ISARCamera", "SetISARCameraQuality", "1");
		s.Send("ISARCamera", "SetISARThemeStatus", "4");
		Assert.Equal(new[] { "ARCameraSetFlashTorchMode(1)", "ARCameraSetFlashTorchMode(0)", "ARCameraSetFocusMode(2)", "ARCameraStop()",
			"ARCameraStart()", "StartAR()", "StopAR()", "ISARCameraCanOpen(true)", "ISARLoadTempLate(" + Path.Combine(Dir, "page.bundle") + ")",
			"IARPoiu7283hd39442hdh()", "ISARThemeStatus(4)" }, s.Calls.Skip(from).Where(c => c != "ISARIsRun()"));
		Assert.Equal("STATUS_WAITTING_INFOMATION", s.Static("MyISARUnity", "arStatus").ToString());

		// the display resolution drops to 640 wide, keeping the aspect (an even height)
		s.Send("ISARCamera", "ResetScreenSize");
		Assert.Equal(640, (int)s.Static("UnityEngine.Screen", "width"));
		Assert.Equal(1138, (int)s.Static("UnityEngine.Screen", "height"));

		s.Send("ISARCamera", "PlayRecognitionSuccessSoundEffect");
		dynamic audio = s.Component(s.Find("ISARCamera"), "UnityEngine.AudioSource");
		Assert.Equal("RecognitionSuccessSound", (string)audio.clip.name);
		Assert.True((bool)audio.isPlaying);

		s.Send("ISARCamera", "SetCameraRotate", "10,20,30");
		Assert.Equal("(10.0, 20.0, 30.0)", s.Static("MyISARUnity", "themeRotate").ToString());
		// a non-AR theme started while searching: the camera turns round its centre by that rotation
		s.Send("ISARCamera", "StartSearch");
		s.Send("ISARCamera", "SetCameraRotate", "0,45,0");
		s.Send("ISARCamera", "StartThemeFromOther", "280&190&poster7");
		Assert.Equal("(90.0, 45.0, 0.0)", s.Find("ISARCamera").transform.eulerAngles.ToString());
		Assert.Empty(s.Errors);
	}

	// The app calls since `from`, without those made every frame.
	static string[] Since(Session s, int from)
	{
		return s.Calls.Skip(from).Where(c => c != "ISARIsRun()" && !c.StartsWith("getPose") && !c.StartsWith("ISARScreenWH")).ToArray();
	}

	[Fact]
	public void SearchShowsTheScanAndInTheCacheModeRunsTheTrackerOnTheLoadedTemplatesForASecond()
	{
		var s = Camera();
		string file = Path.Combine(Dir, "page.bundle"), load = "ISARLoadTempLate(" + file + ")";
		dynamic scan = s.Component(s.Find("Sphere"), "ISARCameraEffectBehaviour");
		s.Send("ISARCamera", "LoadTemplate", file);
		// mode, what StartSearch asks of the device, what a second later asks
		foreach (var m in new[] { new[] { "1", "StartAR()", "StopAR()" }, new[] { "1", "StartAR() " + load, "StopAR()" },
			new[] { "0", "", "" }, new[] { "2", "", "" }, new[] { "3", "StopAR()", "" }, new[] { "1", "StartAR()", "StopAR()" } })
		{
			s.Send("ISARCamera", "SetPlayMode", m[0]);
			int from = s.Calls.Count;
			s.Send("ISARCamera", "StartSearch");
			Assert.Equal("STATUS_SEARCH", s.Static("MyISARUnity", "arStatus").ToString());
			Assert.True((bool)scan.scanEnabled);
			Assert.Equal(m[1], string.Join(" ", Since(s, from)));
			from = s.Calls.Count;
			s.Wait(1.1f);
			Assert.Equal(m[2], string.Join(" ", Since(s, from)));
			from = s.Calls.Count;
			s.Send("ISARCamera", "StopSearch");
			Assert.Equal(new[] { "StopAR()" }, Since(s, from));
		}
		// StopSearch cancels the one-second check: the next search keeps its full second
		s.Send("ISARCamera", "StartSearch");
		s.Wait(0.6f);
		s.Send("ISARCamera", "StopSearch");
		s.Send("ISARCamera", "StartSearch");
		int next = s.Calls.Count;
		s.Wait(0.6f);
		Assert.Empty(Since(s, next));
		s.Wait(0.5f);
		Assert.Equal(new[] { "StopAR()" }, Since(s, next));
		s.Send("ISARCamera", "StartThemeFromSearch", "320&213&demo&0");
		Assert.False((bool)scan.scanEnabled);
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void ScreenCaptureWritesHalfTheScreenAsAJpegUnderTheSaveDataPath()
	{
		var s = Camera();
		foreach (string folder in new[] { s.DataPath, Path.Combine(s.DataPath, "saved") })
		{
			Directory.CreateDirectory(folder);
			if (folder != s.DataPath) s.Send("ISARCamera", "SetSaveDataPath", folder);
			int from = s.Calls.Count;
			s.Send("ISARCamera", "MakeScreenCapture");
			s.Wait(0.2f);
			string path = folder + "/capture.jpg";
			Assert.Equal(new[] { "ISARCaptureScreenCompletion(" + path + ")" }, Since(s, from));
			var image = StbImageSharp.ImageResult.FromMemory(File.ReadAllBytes(path));
			Assert.Equal(360, image.Width);
			Assert.Equal(640, image.Height);
		}
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void ThemeViewSettings()
	{
		// the theme hides while the target is lost until told not to; the asset-bundle switch
		// takes the theme image from the page's bundle (a blank 2x2 placeholder); the widget
		// image comes from the resource folder (1x1)
		var s = Theme("0", "UseAssetBundle", "true");
		dynamic theme = s.Find("ARTheme(Clone)");
		dynamic manager = s.Component(theme, "ISARThemeDerivedManager");
		Assert.Equal(-50000f, (float)theme.transform.position.y);
		s.Send("ISARCamera", "ARThemeIsSupportShowAndHideWithTrackStatusSearch", "false");
		Assert.Equal(0f, (float)theme.transform.position.y);
		Assert.Equal(2, (int)Texture(s, manager.themePlane).width);
		Assert.Equal(1, (int)Texture(s, s.Find("w1").transform.GetChild(0).gameObject).width);
		// a resource name without an extension is read from the folder under that name
		Assert.Equal(1, (int)Texture(s, s.Find("w2").transform.GetChild(0).gameObject).width);

		dynamic behaviour = s.Component(s.Find("ISARCamera"), "ISARDerivedBehaviour");
		Assert.Equal("demo", (string)behaviour.CurrentTargteName);
		s.Send("ISARCamera", "ClearARTarger");
		Assert.Equal("NotFound", (string)behaviour.CurrentTargteName);

		// tracked from far to the side, nothing of the theme is in view: the remind arrow shows
		s.Send("ISARCamera", "StartAR");
		s.Track(true);
		s.Wait(0.2f);
		Assert.Null(s.Find("directionArrowUI"));
		s.SetStatic("UnityEngine.AndroidHost", "PosePosition", new[] { 3000f, 400f, 106.5f });
		s.Wait(0.2f);
		Assert.NotNull(s.Find("directionArrowUI"));
		// the theme behind the camera and to its right: the arrow stands at the right edge
		s.SetStatic("UnityEngine.AndroidHost", "PoseOrientation", new[] { -0.70710677f, 0f, 0f, 0.70710677f });
		s.SetStatic("UnityEngine.AndroidHost", "PosePosition", new[] { 60f, 400f, 106.5f });
		s.Wait(0.2f);
		Assert.Equal(296f, (float)s.Find("arrowImg").transform.localPosition.x, 1);
		s.Send("ISARCamera", "ARThemeIsSupportRemindArrowOutside", "false");
		s.Wait(0.1f);
		Assert.Null(s.Find("directionArrowUI"));
		Assert.Empty(s.Errors);

		// without the theme image, and without asking for bundles: the image comes from the folder
		s = Theme("0", "SetThemeImageHidden", "1");
		Assert.Null(Texture(s, s.Component(s.Find("ARTheme(Clone)"), "ISARThemeDerivedManager").themePlane));
		Assert.Equal(1, (int)Texture(s, s.Find("w1").transform.GetChild(0).gameObject).width);
		Assert.Empty(s.Errors);

		// a page bundle that can't be had: the page loads its widgets from the folder all the same
		s = ThemeOf(File.ReadAllText(Path.Combine(Dir, "theme.json")).Replace("DIR/page.bundle", "DIR/none.bundle"), "0", "UseAssetBundle", "true");
		Assert.Equal(1, (int)Texture(s, s.Find("w1").transform.GetChild(0).gameObject).width);
		Assert.Contains("ISARThemeStatus(6)", s.Calls);
	}

	[Fact]
	public void TouchGyroAndPagingSettings()
	{
		// with finger control type 1 a long press and a sideways drag turn the theme, not move it
		var s = Theme("0", "ARThemeFingerControlType", "1", "ARThemeIsSupportShowAndHideWithTrackStatusSearch", "false");
		dynamic theme = s.Find("ARTheme(Clone)").transform;
		s.Touch("began", 360, 640);
		s.Wait(1f);
		s.Touch("moved", 400, 640);
		s.Touch("moved", 500, 640);
		s.Touch("ended", 500, 640);
		Assert.Equal(0f, (float)theme.position.x);
		Assert.InRange((float)theme.eulerAngles.y, 30f, 330f);

		// a swipe turns the page unless paging is off
		dynamic manager = s.Component(s.Find("ARTheme(Clone)"), "ISARThemeDerivedManager");
		s.Send("ISARCamera", "SetIsSupportPaging", "false");
		s.Swipe(300f);
		Assert.Equal(0, (int)manager.currentPage);
		s.Send("ISARCamera", "SetIsSupportPaging", "true");
		s.Swipe(300f);
		Assert.Equal(1, (int)manager.currentPage);
		Assert.Empty(s.Errors);

		// free mode: a theme from elsewhere, seen in AR without the target, follows the gyro
		s = Camera();
		s.Send("ISARCamera", "ARThemeIsSupportFreeMode", "true");
		s.Send("ISARCamera", "StartThemeFromSearch", "320&213&demo&2");
		s.Wait(0.5f);
		dynamic camera = s.Find("ISARCamera").transform;
		dynamic gyro = s.Static("UnityEngine.Input", "gyro");
		Assert.Equal("(90.0, 0.0, 0.0)", camera.eulerAngles.ToString());
		gyro.attitude = System.Activator.CreateInstance(gyro.attitude.GetType(), 0f, 0.38268343f, 0f, 0.92387953f);
		s.Frame();
		string turned = camera.eulerAngles.ToString();
		Assert.NotEqual("(90.0, 0.0, 0.0)", turned);
		s.Send("ISARCamera", "ARThemeIsSupportFreeMode", "false");
		gyro.attitude = System.Activator.CreateInstance(gyro.attitude.GetType(), 0f, 0f, 0f, 1f);
		s.Frame();
		Assert.Equal(turned, camera.eulerAngles.ToString());
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void LoadingAnimationSettings()
	{
		// the end stage of the loading effect stays when its clearing is cancelled, until the
		// loading animation is turned off
		var s = Theme("0");
		Assert.NotNull(s.Find("LoadEffectEnd(Clone)"));
		s.Send("ISARCamera", "ClearLastFunction_ClearEffect");
		s.Wait(3f);
		Assert.NotNull(s.Find("LoadEffectEnd(Clone)"));
		s.Send("ISARCamera", "ARThemeIsSupportLoadingAnim", "false");
		s.Frame();
		Assert.Null(s.Find("LoadEffect(Clone)"));
		Assert.Empty(s.Errors);

		s = Theme("0", "ARThemeIsSupportLoadingAnim", "false");
		Assert.Null(s.Find("LoadEffect(Clone)"));
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void BlurAndNegativeEffectsGoOnAndOff()
	{
		var s = Camera();
		dynamic camera = s.Find("ISARCamera");
		s.Send("ISARCamera", "SetBlurScriptEnable", "true");
		s.Send("ISARCamera", "SetFuPianScriptEnable", "true");
		s.Frame();
		Assert.NotNull(s.Component(camera, "Blur"));
		Assert.True((bool)s.Component(camera, "FuPianBehaviour").enabled);
		s.Send("ISARCamera", "SetBlurScriptEnable", "false");
		s.Send("ISARCamera", "SetFuPianScriptEnable", "false");
		s.Frame();
		Assert.Null(s.Component(camera, "Blur"));
		Assert.Null(s.Component(camera, "FuPianBehaviour"));

		// the camera image with the negative effect: its texture goes over to the effect material and back
		dynamic renderer = s.Component(s.Find("CameraBackground"), "UnityEngine.Renderer");
		dynamic texture = s.Load("RedPacketImage");
		renderer.material.mainTexture = texture;
		s.Send("CameraBackground", "SetFuPianEffectEnable", "true");
		Assert.Equal("Custom/FuPian", (string)renderer.material.shader.name);
		Assert.Same(texture, renderer.material.mainTexture);
		s.Send("CameraBackground", "SetFuPianEffectEnable", "false");
		Assert.Equal("VideoMaterial", (string)renderer.material.shader.name);
		Assert.Same(texture, renderer.material.mainTexture);
		Assert.Empty(s.Errors);
	}
}
