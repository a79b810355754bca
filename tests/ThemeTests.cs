/*
 * Runs the demo theme in tests/data/theme and checks how it loads and shows. StartDemoTheme sends
 * the app's start steps, with a mode and optionally a changed theme text, and returns without
 * stepping frames after the data; ThemeStartTests also uses it in AR mode. The tests follow the
 * load progress and status order, the appear animations, the widgets, textures and media calls of
 * page 1, and how a reloaded model and an image sequence show. Media and Material reach a widget's
 * first child and that object's renderer material.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

public class ThemeTests
{
	/// <summary>
	/// Ends with "/", so file names are joined straight on, as in Folder + "song.mp3".
	/// </summary>
	internal static readonly string Folder = "file://" + Session.TestData("theme") + "/";

	// The app's steps for the demo theme (tests/data/theme): camera, save folder, file:// resource
	// templates, the search's start, the theme data. Page 1 shows some 30 frames later.
	internal static Session StartDemoTheme(string mode = "1", string theme = null)
	{
		var s = new Session();
		s.Send("ISARCamera", "ARRequestAndInitCamera");
		s.Send("ISARCamera", "SetSaveDataPath", s.DataPath);
		// Four templates joined by "[&]": the same MD5.FORMAT path three times, then the folder
		// itself.
		s.Send("ISARCamera", "SetResourcesServerURL", string.Join("[&]", Folder + "MD5.FORMAT", Folder + "MD5.FORMAT", Folder + "MD5.FORMAT", Folder));
		s.Wait(1f);
		s.Send("ISARCamera", "StartThemeFromSearch", "320&213&demo&" + mode);
		s.Wait(0.5f);
		// No wait after the data; each caller steps its own frames.
		s.Send("ARTheme(Clone)", "LoadThemeData", theme ?? File.ReadAllText(Session.TestData("theme/theme.json")));
		return s;
	}

	// The widget's media object (its child) and that object's material.
	static dynamic Media(dynamic widget) { return widget.transform.GetChild(0); }
	static dynamic Material(Session s, dynamic go) { return s.Component(go, "UnityEngine.Renderer").material; }

	[Fact]
	public void DemoThemeLoadsWithProgressAndShowsPageOneWithItsWidgetsAndAppearAnimations()
	{
		var s = StartDemoTheme();
		string percentShown = null;
		// Up to 90 frames (3 s) until page 1 shows; percentShown keeps the last text the middle
		// loading stage showed.
		for (int i = 0; i < 90 && !s.Calls.Contains("ISARShowPageView(2)"); i++)
		{
			s.Frame();
			dynamic middle = s.Find("LoadEffectMiddle(Clone)");
			if (middle != null) percentShown = s.Component(middle, "ISARPercentVal").percentText;
		}
		var calls = s.Calls;
		int info = calls.IndexOf("ISARThemeStatus(5)"), buttons = calls.FindIndex(c => c.StartsWith("ISARUIButtonsAppear("));
		int finished = calls.IndexOf("ISARThemeStatus(6)"), pageView = calls.IndexOf("ISARShowPageView(2)");
		// The required order: theme info (5), the buttons, finished (6), then the page view.
		Assert.True(info >= 0 && info < buttons && buttons < finished && finished < pageView);
		float[] progress = calls.Skip(info).Take(buttons - info).Where(c => c.StartsWith("ISARShowLoadProgress("))
			.Select(c => float.Parse(c.Substring(21).TrimEnd(')'), CultureInfo.InvariantCulture)).ToArray();
		Assert.Equal(7, progress.Length);
		Assert.Equal(progress.OrderBy(p => p), progress);
		Assert.Equal(100f, progress.Last());
		Assert.Contains("\"widget_id\":\"p1-fixed\"", calls[buttons]);
		// the loading effect showed the progress; at 100 its end stage shows
		Assert.Equal("85%", percentShown);
		Assert.NotNull(s.Find("LoadEffectEnd(Clone)"));

		// appear animations: position, scale and colour move over the frames that follow
		s.Wait(0.45f);
		// 0.45 s in, each animation sits strictly between its start and end value; three seconds
		// later each has reached its end.
		dynamic theme = s.Component(s.Find("ARTheme(Clone)"), "ISARThemeDerivedManager");
		dynamic page1 = theme.pagesArray[0].transform;
		dynamic picture = page1.Find("p1-picture"), gif = Media(page1.Find("p1-gif")), video = Media(page1.Find("p1-video")).gameObject;
		Assert.InRange((float)picture.localPosition.z, 51f, 149f);
		Assert.InRange((float)gif.localScale.z, 0.01f, 5.9f);
		Assert.InRange((float)Material(s, video).color.a, 0.01f, 0.99f);
		s.Wait(3f);
		Assert.Equal(50f, (float)picture.localPosition.z, 3);
		Assert.Equal(6f, (float)gif.localScale.z, 3);
		Assert.Equal(1f, (float)Material(s, video).color.a, 3);
		Assert.Null(s.Find("LoadEffect(Clone)"));

		Assert.Equal(2, (int)theme.pagesArray.Count);
		// Page 2's single widget is loaded while page 1 is shown.
		Assert.Equal(1, (int)s.Component(theme.pagesArray[1], "ISARPageManager").widgetsArray.Count); // loaded behind page 1
		string[] names = Enumerable.Range(0, (int)page1.childCount).Select(i => (string)page1.GetChild(i).name).ToArray();
		Assert.Equal(new[] { "p1-picture", "p1-gif", "p1-video", "p1-music", "p1-button", "p1-model" }, names); // p1-missing's file is not there
		// the theme image and the picture: the file's orange 2x2; the drawn control: the app's 100x30 PNG
		string orange = "RGBA(1.000, 0.533, 0.000, 1.000)";
		Assert.Equal(orange, Material(s, s.Find("ARTheme(Clone)/ImageWidget")).mainTexture.GetPixel(1, 1).ToString());
		Assert.Equal(orange, Material(s, Media(picture).gameObject).mainTexture.GetPixel(0, 0).ToString());
		Assert.Equal("(-8.0, 1.0, -6.0)", Media(picture).localScale.ToString()); // 80x60 of the 320x213 theme
		dynamic drawn = Material(s, Media(page1.Find("p1-button")).gameObject).mainTexture;
		Assert.Equal("100x30", drawn.width + "x" + drawn.height);
		// Media loads are reported with the folder path and file name joined.
		Assert.Contains("LoadGifDataWithPath(" + Folder + "anim.gif)", calls);
		Assert.Contains(calls, c => c.StartsWith("LoadVideo(" + Folder + "clip.mp4, 0, true"));
		Assert.Contains("MusicPlayerInit(" + Folder + "song.mp3, true)", calls);
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void AModelThemeShowsItsModelAgainWhenLoadedASecondTime()
	{
		var s = StartDemoTheme();
		s.Wait(4f);
		// The first load names the model after robot.fbx; the second, after a destroy and a new
		// start, uses robot2.unity3d.
		Assert.True(s.Alive(s.Find("p1-model/robot(Clone)")));
		s.Send("ISARCamera", "DestroyARTheme", "1");
		s.Wait(1f);
		s.Send("ISARCamera", "StartThemeFromSearch", "320&213&demo&1");
		s.Wait(0.5f);
		// this time the model is named with the bundle suffix: the bundle's second asset
		s.Send("ARTheme(Clone)", "LoadThemeData", File.ReadAllText(Session.TestData("theme/theme.json")).Replace("robot.fbx", "robot2.unity3d"));
		s.Wait(4f);
		Assert.True(s.Alive(s.Find("p1-model/robot2(Clone)")));
	}

	[Fact]
	public void AnImageSequenceShowsItsPictureOnItsPlaneMirroredAsAPictureIs()
	{
		string theme = File.ReadAllText(Session.TestData("theme/theme.json"));
		// Only p1-picture's media type changes, from 0 to 10; the rest of the theme stays the
		// same.
		var s = StartDemoTheme("1", theme.Replace("\"p1-picture\", \"media_type\": 0", "\"p1-picture\", \"media_type\": 10"));
		s.Wait(4f);
		dynamic sequence = Media(s.Find("p1-picture").transform);
		Assert.Equal("RGBA(1.000, 0.533, 0.000, 1.000)", Material(s, sequence.gameObject).mainTexture.GetPixel(0, 0).ToString());
		// The same mirrored scale as the picture: 80x60 of the 320x213 theme.
		Assert.Equal("(-8.0, 1.0, -6.0)", sequence.localScale.ToString());
	}
}
