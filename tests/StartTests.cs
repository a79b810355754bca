/*
 * Checks how the program and its themes start, driving a fresh Session through messages to
 * "ISARCamera" and reading the app calls, scene objects and static fields. StartTests covers the
 * start-up reports, opening the camera with its projection, and the loading animation's two
 * stages. ThemeStartTests covers each theme start message, replacing a running theme, the data
 * start message, tracking, hiding and destroying, building on ThemeTests.StartDemoTheme for the
 * tracked theme.
 */
using System.Linq;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartUpReportsCameraStatusThenScreenSizeAndOpensTheCameraOnRequest()
	{
		var s = new Session();
		s.Frame();
		Assert.Contains("ISARThemeStatus(1)", s.Calls);
		// The screen size comes only after the first frame, within the next second; 720x1280 is
		// the screen the session reports.
		Assert.DoesNotContain(s.Calls, c => c.StartsWith("ISARScreenWH"));
		s.Wait(1f);
		Assert.Contains("ISARScreenWH(720, 1280)", s.Calls);

		s.Send("ISARCamera", "ARRequestAndInitCamera");
		s.Wait(0.5f);
		Assert.Contains("ARCameraInitCamera(1)", s.Calls);
		Assert.Contains("ARCameraStart()", s.Calls);
		Assert.Contains(s.Calls, c => c.StartsWith("GetProjectionMatrixForAndroid("));
		dynamic camera = s.Component(s.Find("ISARCamera"), "UnityEngine.Camera");
		// the device matrix (60° view, 720x1280), widened by the 640x480 camera image: 960 / 720
		Assert.Equal(1.732f / (720f / 1280f) * (960f / 720f), (float)camera.projectionMatrix.m00, 2);
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void LoadingAnimationGrowsThroughItsTweenThenRunsItsFrames()
	{
		var s = new Session();
		// The animation runs on a new object with a MeshRenderer; after half a second its scale
		// lies strictly between start and end, with runAnimation still false.
		dynamic go = s.New("Loading", "UnityEngine.MeshRenderer", "LoadingAnimation");
		dynamic loading = s.Component(go, "LoadingAnimation");
		s.Frame();
		s.Wait(0.5f);
		float half = go.transform.localScale.x;
		Assert.InRange(half, 0.05f, 0.79f);
		Assert.False((bool)loading.runAnimation);
		s.Wait(0.6f);
		// About 1.1 s in, the tween has ended at 0.8 and the frame stage has begun.
		Assert.Equal(0.8f, (float)go.transform.localScale.x, 3);
		Assert.True((bool)loading.runAnimation);
	}
}

public class ThemeStartTests
{
	/// <summary>
	/// A second of frames after the camera request and after the start message, the same pacing as
	/// the other test files.
	/// </summary>
	static Session Started(string message, string argument)
	{
		var s = new Session();
		s.Send("ISARCamera", "ARRequestAndInitCamera");
		s.Wait(1f);
		s.Send("ISARCamera", message, argument);
		s.Wait(1f);
		return s;
	}

	[Theory]
	[InlineData("StartThemeFromSearch", "320&213&demo&1", true)]
	[InlineData("StartThemeFromOther", "320&213&demo", true)]
	[InlineData("StartThemeFromCache", "320&213&demo", true)]
	[InlineData("InitARTheme", "demo", false)]
	public void EachStartMakesTheThemeAndWaitsForItsData(string message, string argument, bool loadingEffect)
	{
		// Every start reports status 3 and then 4; only InitARTheme, which takes just the theme
		// name, shows no loading effect.
		var s = Started(message, argument);
		int init = s.Calls.IndexOf("ISARThemeStatus(3)");
		Assert.True(init >= 0);
		Assert.True(s.Calls.IndexOf("ISARThemeStatus(4)") > init);
		Assert.True(s.Alive(s.Find("ARTheme(Clone)")));
		Assert.Equal(loadingEffect, s.Alive(s.Find("LoadEffect(Clone)")));
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void ACacheStartOverARunningThemeReplacesIt()
	{
		var s = Started("StartThemeFromOther", "280&190&poster7");
		int before = s.Calls.Count;
		s.Send("ISARCamera", "StartThemeFromCache", "200&100&nova");
		s.Wait(1.5f);
		// The running theme reports 0 before the new one's 3 and 4, so the old theme is removed
		// first.
		Assert.Equal(new[] { "ISARThemeStatus(0)", "ISARThemeStatus(3)", "ISARThemeStatus(4)" },
			s.Calls.Skip(before).Where(c => c.StartsWith("ISARThemeStatus")));
		Assert.True(s.Alive(s.Find("ARTheme(Clone)")));
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void InitISARDataSetsScreenScaleAndAndroidVersion()
	{
		var s = new Session();
		// The "&"-joined pair fills screenScale (2) and androidSystemVersion (28).
		s.Send("ISARCamera", "InitISARData", "2&28");
		Assert.Equal(2, (int)s.Static("MyISARUnity", "screenScale"));
		Assert.Equal(28, (int)s.Static("MyISARUnity", "androidSystemVersion"));
	}

	[Fact]
	public void TrackingShowsTheThemeAndPlaysItsPlayersAndLosingItHidesAndPausesThemEveryTime()
	{
		// "&0": from a search, in AR mode (the theme follows the target); "&1" is the non-AR demo
		var s = ThemeTests.StartDemoTheme("0");
		// Three seconds without tracking: the theme stays out of view.
		s.Wait(3f);
		dynamic theme = s.Find("ARTheme(Clone)").transform;
		// a lost theme is moved far out of view (ThemeShowAndHide), a tracked one stands at the target
		Assert.True(System.Math.Abs((float)theme.localPosition.y) > 10000f);
		s.Send("ISARCamera", "StartAR");
		// Three found-and-lost cycles show that each one shows, plays, hides and pauses again.
		for (int cycle = 0; cycle < 3; cycle++)
		{
			int from = s.Calls.Count;
			s.Track(true);
			s.Wait(0.5f);
			Assert.Equal("ISARARStatus(1)", s.Calls.FindLast(c => c.StartsWith("ISARARStatus")));
			Assert.Equal(0f, (float)theme.localPosition.y, 1);
			Assert.Equal(-4f, (float)s.Find("p1-music").transform.GetChild(0).localScale.z, 3); // appeared
			Assert.Contains("PlayMusic()", s.Calls.Skip(from));
			Assert.Contains("PlayVideo(false, 0)", s.Calls.Skip(from));
			from = s.Calls.Count;
			s.Track(false);
			s.Wait(0.5f);
			Assert.Equal("ISARARStatus(0)", s.Calls.FindLast(c => c.StartsWith("ISARARStatus")));
			Assert.True(System.Math.Abs((float)theme.localPosition.y) > 10000f);
			Assert.Contains("PauseMusic()", s.Calls.Skip(from));
			Assert.Contains("PauseVideo()", s.Calls.Skip(from));
		}
	}

	[Fact]
	public void ThemeHiddenAndSetThemeHiddenSwitchTheThemeOff()
	{
		var s = Started("StartThemeFromSearch", "320&213&demo&1");
		dynamic theme = s.Find("ARTheme(Clone)");
		// Both messages switch the theme object itself on and off.
		s.Send("ISARCamera", "ThemeHidden", "true");
		Assert.False((bool)theme.activeSelf);
		s.Send("ISARCamera", "ThemeHidden", "false");
		Assert.True((bool)theme.activeSelf);
		s.Send("ISARCamera", "SetThemeHidden", "true");
		Assert.False((bool)theme.activeSelf);
		s.Send("ISARCamera", "SetThemeHidden", "false");
		Assert.True((bool)theme.activeSelf);
	}

	[Fact]
	public void DestroyRemovesTheThemeKeepsTheSceneAndReportsLater()
	{
		var s = Started("StartThemeFromSearch", "320&213&demo&1");
		s.Send("ISARCamera", "DestroyARTheme", "1");
		// One frame removes the theme and reports status 0, but the destroy is confirmed only
		// after some 0.6 s, once.
		s.Frame();
		Assert.False(s.Alive(s.Find("ARTheme(Clone)")));
		Assert.Equal("ISARThemeStatus(0)", s.Calls.FindLast(c => c.StartsWith("ISARThemeStatus")));
		Assert.DoesNotContain("ISARDestroyThemeOk(1)", s.Calls);
		s.Wait(0.6f);
		Assert.Equal(1, s.Count("ISARDestroyThemeOk(1)"));
		foreach (string kept in new[] { "ISARCamera", "ISARCamera/CameraBackground", "EventSystem" })
			Assert.True(s.Alive(s.Find(kept)), kept);

		s.Send("ISARCamera", "DestroyARTheme", "1");
		// With no theme left, a second destroy is confirmed at once, with no frame stepped.
		Assert.Equal(2, s.Count("ISARDestroyThemeOk(1)"));
	}
}
