using System.IO;
using System.Linq;
using Xunit;

public class TouchTests
{
	static readonly string Dir = Session.TestData("touch");

	// The touch theme from local files, then the target seen (the theme stands on it, in view).
	static Session Open(params string[] switches)
	{
		var s = new Session();
		s.Send("ISARCamera", "ARRequestAndInitCamera");
		s.Wait(1f);
		s.Send("ISARCamera", "SetResourcesServerURL", string.Join("[&]", Enumerable.Repeat("file://" + Dir + "/MD5.FORMAT", 4)));
		foreach (string name in switches) s.Send("ISARCamera", name, "false");
		s.Send("ISARCamera", "StartThemeFromSearch", "320&213&demo&0");
		s.Wait(1f);
		s.Send("ARTheme(Clone)", "LoadThemeData", File.ReadAllText(Path.Combine(Dir, "theme.json")));
		s.Wait(2f);
		s.Send("ISARCamera", "StartAR");
		s.Track(true);
		s.Wait(0.5f);
		return s;
	}

	// Where a widget's media object (the first child of the widget named by its id) is on screen.
	static float[] At(Session s, string widget)
	{
		dynamic camera = s.Component(s.Find("ISARCamera"), "UnityEngine.Camera");
		dynamic p = camera.WorldToScreenPoint(s.Find(widget).transform.GetChild(0).position);
		return new float[] { (float)p.x, (float)p.y };
	}

	// The app calls since `from`, without those made every frame.
	static string[] Since(Session s, int from)
	{
		return s.Calls.Skip(from).Where(c => !c.StartsWith("getPose") && c != "ISARIsRun()" && c != "UpdateMyVideoData()").ToArray();
	}

	static string[] Tap(Session s, string widget, float wait = 1f)
	{
		int from = s.Calls.Count;
		float[] p = At(s, widget);
		s.Tap(p[0], p[1]);
		s.Wait(wait);
		return Since(s, from);
	}

	[Fact]
	public void TapsRunTheWidgetActions()
	{
		var s = Open();
		Assert.Equal(new[] { "ISARTouchAction({\"type\":1,\"url\":\"https://example.org/shop\"})" }, Tap(s, "link"));
		Assert.Equal(new[] { "GetCurrentPlayPosition()", "PlayVideo(false, 0)" }, Tap(s, "video"));
		// the system pauses and resumes: a playing video plays on, one the user paused stays paused
		int from = s.Calls.Count;
		s.Pause(true);
		s.Pause(false);
		s.Wait(0.5f);
		Assert.Contains(Since(s, from), c => c.StartsWith("PlayVideo(false"));
		Assert.Equal(new[] { "PauseVideo()" }, Tap(s, "video"));
		from = s.Calls.Count;
		s.Pause(true);
		s.Pause(false);
		s.Wait(0.5f);
		Assert.DoesNotContain(Since(s, from), c => c.StartsWith("PlayVideo"));
		// a double tap (the second within 0.3 s) plays the video full screen, the single tap never runs
		from = s.Calls.Count;
		float[] video = At(s, "video");
		s.Tap(video[0], video[1]);
		s.Tap(video[0], video[1]);
		s.Wait(1f);
		Assert.Equal(new[] { "ISARIsVideoAllowFullScreen()", "GetCurrentPlayPosition()", "PlayVideo(true, 0)" }, Since(s, from));
		Assert.Equal(new[] { "PlayMusic()" }, Tap(s, "music"));
		Assert.Equal(new[] { "PauseMusic()" }, Tap(s, "music"));
		// the trigger makes the widget that waits for it appear, and that one can be tapped then
		Assert.Null(s.Find("shown"));
		Assert.Empty(Tap(s, "trigger"));
		Assert.Equal(new[] { "ISARTouchAction({\"type\":1,\"url\":\"https://example.org/more\"})" }, Tap(s, "shown"));
		// empty space
		from = s.Calls.Count;
		s.Tap(600, 1150);
		s.Wait(1f);
		Assert.Empty(Since(s, from));
		Assert.Contains("ISARThemeUpdatePageTo(1)", Tap(s, "jump", 2f));
		Assert.True(s.Alive(s.Find("back")));
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void ALongPressOnTheModelLetsOneFingerDragItAndTwoPinchAndTurnIt()
	{
		var s = Open();
		dynamic model = s.Find("model").transform.GetChild(0);
		float[] p = At(s, "model");
		float x = p[0], y = p[1];
		s.Touch("began", x, y);
		s.Touch("moved", x + 60, y);
		Assert.Equal(0f, (float)model.localPosition.x);
		s.Touch("ended", x + 60, y);

		s.Touch("began", x, y);
		s.Wait(1f);
		Assert.Equal(1, s.Count("ISARVibrationHandler()"));
		s.Touch("moved", x + 40, y);
		s.Touch("moved", x + 100, y);
		Assert.True((float)model.position.x > 10f);
		// a second finger: apart is a pinch, both the same way is a turn
		s.Touch("began", x + 100, y - 100, 1);
		s.Touch("moved", x + 100, y - 300, 1);
		Assert.True((float)model.localScale.x > 1.5f);
		s.Touch("moved", x + 200, y, 0);
		s.Touch("moved", x + 200, y - 300, 1);
		Assert.True((float)model.eulerAngles.y > 30f);
		s.Touch("ended", x + 200, y - 300, 1);
		s.Touch("ended", x + 200, y, 0);
		Assert.Equal(1, s.Count("ISARVibrationHandler()"));
		Assert.Empty(s.Errors);
	}

	[Theory]
	[InlineData("ARThemeIsSupportMove")]
	[InlineData("ARThemeIsSupportScale")]
	[InlineData("ARThemeIsSupportRotate")]
	public void WithoutTheLongPressEachSwitchStopsItsOwnGesture(string off)
	{
		var s = Open("ARThemeIsNeedLongClickToControl", off);
		dynamic model = s.Find("model").transform.GetChild(0);
		// each gesture starts on the model and ends with the fingers lifted
		float before = model.position.x;
		float[] p = At(s, "model");
		s.Touch("began", p[0], p[1]);
		s.Touch("moved", p[0] + 40, p[1]);
		s.Touch("moved", p[0] + 100, p[1]);
		s.Touch("ended", p[0] + 100, p[1]);
		Assert.Equal(off != "ARThemeIsSupportMove", (float)model.position.x - before > 10f);
		before = model.localScale.x;
		p = At(s, "model");
		s.Touch("began", p[0], p[1]);
		s.Touch("began", p[0], p[1] - 100, 1);
		s.Touch("moved", p[0], p[1] - 300, 1);
		s.Touch("ended", p[0], p[1] - 300, 1);
		s.Touch("ended", p[0], p[1]);
		Assert.Equal(off != "ARThemeIsSupportScale", (float)model.localScale.x / before > 1.5f);
		before = model.eulerAngles.y;
		p = At(s, "model");
		s.Touch("began", p[0], p[1]);
		s.Touch("began", p[0], p[1] - 100, 1);
		s.Touch("moved", p[0] + 100, p[1], 0);
		s.Touch("moved", p[0] + 100, p[1] - 100, 1);
		s.Touch("ended", p[0] + 100, p[1] - 100, 1);
		s.Touch("ended", p[0] + 100, p[1]);
		Assert.Equal(off != "ARThemeIsSupportRotate", (float)model.eulerAngles.y - before > 30f);
		Assert.Equal(0, s.Count("ISARVibrationHandler()"));
	}

	[Fact]
	public void WithTheTargetLostAFullScreenDragMovesTheThemeAndResetPutsItBack()
	{
		// the theme stays in view when the target is lost
		var s = Open("ARThemeIsSupportShowAndHideWithTrackStatusSearch");
		dynamic camera = s.Component(s.Find("ISARCamera"), "UnityEngine.Camera");
		dynamic theme = s.Find("ARTheme(Clone)").transform;
		s.Track(false);
		s.Wait(0.5f);
		Assert.Equal(360f, (float)camera.WorldToScreenPoint(theme.position).x, 1);
		s.Touch("began", 100, 200);
		s.Wait(1f);
		Assert.Equal(1, s.Count("ISARVibrationHandler()"));
		s.Touch("moved", 150, 200);
		s.Touch("moved", 250, 300);
		s.Touch("ended", 250, 300);
		dynamic moved = camera.WorldToScreenPoint(theme.position);
		Assert.Equal(460f, (float)moved.x, 0);
		Assert.Equal(740f, (float)moved.y, 0);
		s.Send("ISARCamera", "ResetARThemePosition");
		s.Wait(1f);
		dynamic back = camera.WorldToScreenPoint(theme.position);
		Assert.Equal(360f, (float)back.x, 1);
		Assert.Equal(640f, (float)back.y, 1);
		Assert.Empty(s.Errors);
	}
}
