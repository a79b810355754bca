using System.IO;
using System.Linq;
using Xunit;

// The two-page theme of tests/data/paging: page p1 holds an image (w1), a model (m1, from
// model.unity3d: the start's example model hsani_box), music (s1), a video (v1), an image whose
// file is missing (w9) and three fixed buttons; page p2 (one image) turns by itself after 3 s.
public class PagingTests
{
	static readonly string Dir = Session.TestData("paging");

	// The theme, started outside AR (the demo mode: no target needed), resources from folder.
	static Session Open(string folder = null, string theme = null)
	{
		var s = new Session();
		string files = "file://" + (folder ?? Dir) + "/MD5.FORMAT";
		s.Send("ISARCamera", "ARRequestAndInitCamera");
		s.Wait(1f);
		s.Send("ISARCamera", "SetResourcesServerURL", files + "[&]" + files + "[&]" + files + "[&]file://" + Dir);
		s.Send("ISARCamera", "StartThemeFromSearch", "320&213&demo&1");
		s.Wait(1f);
		s.Send("ARTheme(Clone)", "LoadThemeData", theme ?? File.ReadAllText(Path.Combine(Dir, "theme.json")));
		s.Wait(2f);
		return s;
	}

	static dynamic Theme(Session s) { return s.Component(s.Find("ARTheme(Clone)"), "ISARThemeDerivedManager"); }
	static int Count(Session s, string prefix) { return s.Calls.Count(c => c.StartsWith(prefix)); }

	[Fact]
	public void PagesTurnByMessageByThemselvesAndBySwipe()
	{
		var s = Open();
		dynamic theme = Theme(s);
		Assert.Contains("ISARShowPageView(2)", s.Calls);
		Assert.Equal(0, (int)theme.currentPage);

		s.Send("ARTheme(Clone)", "PlayPage", "0");
		s.Wait(1f);
		Assert.Equal(0, Count(s, "ISARThemeUpdatePageTo"));
		s.Send("ARTheme(Clone)", "PlayPage", "2");
		s.Wait(1f);
		Assert.Equal("ISARThemeUpdatePageTo(1)", s.Calls.Last(c => c.StartsWith("ISARThemeUpdatePageTo")));
		Assert.Equal(1, (int)theme.currentPage);
		s.Send("ARTheme(Clone)", "PlayPage", "1");
		s.Wait(1f);
		Assert.Equal("ISARThemeUpdatePageTo(0)", s.Calls.Last(c => c.StartsWith("ISARThemeUpdatePageTo")));
		Assert.Equal(0, (int)theme.currentPage);

		// p2 turns on by itself after its turning_delay (3 s), back to p1 (turning_loop)
		s.Send("ARTheme(Clone)", "JumpToPage", "{\"page_index\":\"p2\"}");
		s.Wait(1f);
		Assert.Equal(1, (int)theme.currentPage);
		s.Wait(1.5f);
		Assert.Equal(1, (int)theme.currentPage);
		s.Wait(1.5f);
		Assert.Equal(0, (int)theme.currentPage);
		int updates = Count(s, "ISARThemeUpdatePageTo(0)");
		s.Send("ARTheme(Clone)", "PlayCurrentPageAgain");
		s.Wait(1f);
		Assert.Equal(updates + 1, Count(s, "ISARThemeUpdatePageTo(0)"));
		Assert.Equal(0, (int)theme.currentPage);
		foreach (dynamic widget in s.Component(theme.pagesArray[0], "ISARPageDerivedManager").widgetsArray)
			Assert.True((bool)widget.activeSelf, (string)widget.name);

		// a swipe up over more than a fifth of the screen height turns to the next page
		s.Swipe(300f);
		Assert.Equal(1, (int)theme.currentPage);
		s.Swipe(-300f);
		Assert.Equal(0, (int)theme.currentPage);
		s.Swipe(200f);
		Assert.Equal(0, (int)theme.currentPage);
		s.Send("ARTheme(Clone)", "SetMovePageState", "false");
		s.Swipe(300f);
		Assert.Equal(0, (int)theme.currentPage);
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void TriggerActionAndATriggerButtonMoveTheirWidget()
	{
		var s = Open();
		dynamic w1 = s.Find("w1").transform;
		// a position animation's values are in theme-image units, y and z swapped
		dynamic size = s.Static("MyISARUnity", "arThemeSize");
		float unitX = 10f * (float)size.x / 100f, unitZ = 10f * (float)size.y / 100f;
		// the first widget of the page is sized from the theme image size (width 50 of 100)
		Assert.Equal(-5f * unitX, (float)s.Component(s.Find("w1"), "ISARWidgetDerivedManager").widget.widgetObject.transform.localScale.x, 3);
		s.Send("ARTheme(Clone)", "TriggerAction",
			"{\"triggers\":[{\"widget_id\":\"w1\",\"start_time\":0.0,\"duration\":0.5,\"an_types\":[{\"type\":1,\"start\":[0.0,0.0,0.0],\"end\":[10.0,0.0,0.0]}]}]}");
		s.Wait(1f);
		Assert.Equal(10f * unitX, (float)w1.localPosition.x, 3);
		Assert.Equal(0f, (float)w1.localPosition.z, 3);
		s.Send("ARTheme(Clone)", "FloatButtonsPress", "b3");
		s.Wait(1f);
		Assert.Equal(0f, (float)w1.localPosition.x, 3);
		Assert.Equal(10f * unitZ, (float)w1.localPosition.z, 3);
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void ModelActionsPlayAClipAndPutATextureOnAMaterial()
	{
		var s = Open();
		dynamic model = s.Component(s.Find("m1"), "ISARWidgetDerivedManager").widget.widgetObject;
		dynamic animation = s.Component(model, "UnityEngine.Animation");
		dynamic renderer = s.Component(model, "UnityEngine.MeshRenderer");
		s.Send("ARTheme(Clone)", "PlayModelActionWithAnimation", "{\"widget_id\":\"m1\",\"select_animation\":1}");
		Assert.Equal("ani_1", (string)animation.playing);
		s.Send("ARTheme(Clone)", "PlayModelActionWithTextureChange", "{\"widget_id\":\"m1\",\"select_material\":{\"body\":\"red\"}}");
		Assert.Equal("red", (string)renderer.materials[0].mainTexture.name);
		// the fixed buttons b2 and b1 do the same with their own clip and texture
		s.Send("ARTheme(Clone)", "FloatButtonsPress", "b2");
		Assert.Equal("ani_0", (string)animation.playing);
		s.Send("ARTheme(Clone)", "FloatButtonsPress", "b1");
		Assert.Equal("blue", (string)renderer.materials[0].mainTexture.name);
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void SoundControlPausesAndResumesTheMusicAndVideoOfThePage()
	{
		var s = Open();
		Assert.Contains("PlayMusic()", s.Calls);
		Assert.Equal(new[] { "PauseMusic()", "PauseVideo()" }, Media(s, () => s.Send("ARTheme(Clone)", "StopAllRenderSound", "true")));
		Assert.Equal(new[] { "PlayMusic()", "PlayVideo(false, 0)" }, Media(s, () => s.Send("ARTheme(Clone)", "StopAllRenderSound", "false")));
		Assert.Equal(new[] { "ISARUnityPaused(1)", "PauseMusic()", "OnPauseVideo()" }, Media(s, () => s.Pause(true)));
		Assert.Equal(new[] { "ISARUnityPaused(0)", "PlayMusic()", "PlayVideo(false, 0)" }, Media(s, () => s.Pause(false)));

		dynamic music = s.Component(s.Component(s.Find("s1"), "ISARWidgetDerivedManager").widget.widgetObject, "ISARMusicPlayer");
		s.Send("ARTheme(Clone)", "AudioPlayerDidFinish", "file://" + Dir + "/song.mp3");
		Assert.Equal("PAUSED", music.playStatus.ToString());

		// a double tap on the video while the app allows no full screen: it waits for the app
		s.SetStatic("UnityEngine.AndroidHost", "VideoFullScreen", false);
		dynamic camera = s.Component(s.Find("ISARCamera"), "UnityEngine.Camera");
		dynamic at = camera.WorldToScreenPoint(s.Find("v1").transform.position);
		Assert.Empty(Media(s, () => { s.Tap((float)at.x, (float)at.y); s.Tap((float)at.x, (float)at.y); }));
		Assert.Equal(new[] { "PlayVideo(true, 0)" }, Media(s, () => s.Send("ARTheme(Clone)", "EndRecorderAndPlayFullScreenVideo", "true")));
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void ReloadPageDataLoadsAMissingWidgetAndSetThemeAppearShowsTheThemeImage()
	{
		string folder = Path.Combine(Path.GetTempPath(), "isar-paging-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		foreach (string name in new[] { "img.png", "model.unity3d" }) File.Copy(Path.Combine(Dir, name), Path.Combine(folder, name));
		// p2 gets a second picture, w3, whose file is missing until it is reloaded there
		string theme = File.ReadAllText(Path.Combine(Dir, "theme.json"));
		int at = theme.IndexOf("{\"widget_id\":\"w2\""), end = theme.LastIndexOf("]}]}");
		var s = Open(folder, theme.Insert(end, "," + theme.Substring(at, end - at).Replace("w2", "w3").Replace("img.png", "late2.png")));
		dynamic page = s.Component(Theme(s).pagesArray[0], "ISARPageDerivedManager");
		Assert.Equal(4, (int)page.widgetsArray.Count);
		Assert.True((bool)s.Static("MyISARUnity", "downloadResourcesError"));
		File.Copy(Path.Combine(Dir, "img.png"), Path.Combine(folder, "late.png"));
		s.Send("ARTheme(Clone)", "ReloadPageData");
		s.Wait(1f);
		Assert.Equal(5, (int)page.widgetsArray.Count);
		Assert.Equal("w9", (string)s.Component(page.widgetsArray[4], "ISARWidgetDerivedManager").widget.widgetID);
		Assert.False((bool)s.Static("MyISARUnity", "downloadResourcesError"));
		s.Send("ARTheme(Clone)", "PlayCurrentPageAgain");
		s.Wait(1f);
		Assert.True(s.Alive(s.Find("w9")));

		// the same on page 2: the page stays shown, the picture shows when it plays again, paging goes on
		s.Send("ARTheme(Clone)", "PlayPage", "2");
		s.Wait(0.6f);
		Assert.Null(s.Find("w3"));
		File.Copy(Path.Combine(Dir, "img.png"), Path.Combine(folder, "late2.png"));
		s.Send("ARTheme(Clone)", "ReloadPageData");
		s.Wait(0.6f);
		Assert.True(s.Alive(s.Find("w2")));
		s.Send("ARTheme(Clone)", "PlayCurrentPageAgain");
		s.Wait(1f);
		Assert.True(s.Alive(s.Find("w3")));
		s.Send("ARTheme(Clone)", "PlayPage", "1");
		s.Wait(1f);
		Assert.Equal("ISARThemeUpdatePageTo(0)", s.Calls.Last(c => c.StartsWith("ISARThemeUpdatePageTo")));

		dynamic image = Theme(s).themePlane;
		Assert.True((bool)image.activeSelf);
		s.Send("ARTheme(Clone)", "SetThemeAppear", "false");
		Assert.False((bool)image.activeSelf);
		s.Send("ARTheme(Clone)", "SetThemeAppear", "true");
		Assert.True((bool)image.activeSelf);
		Assert.Empty(s.Errors);
	}

	// The music and video calls (and pause reports) made by an action and the second after it.
	static string[] Media(Session s, System.Action action)
	{
		int from = s.Calls.Count;
		action();
		s.Wait(1f);
		return s.Calls.Skip(from).Where(c => c.Contains("Music(") || c.Contains("Video(") || c.StartsWith("ISARUnityPaused")).ToArray();
	}
}
