using System.IO;
using Xunit;

// tests/data/watch: one page holding a picture whose action is the watch component (type 20).
public class WatchTests
{
	// a 4x2 blue PNG, as the app pushes it
	const string Image = "{\"width\":4,\"height\":2,\"icon\":\"iVBORw0KGgoAAAANSUhEUgAAAAQAAAACCAIAAADwyuo0AAAAD0lEQVR4nGNgYPiPhJA4AF+6B/lJ0O7iAAAAAElFTkSuQmCC\"}";

	[Fact]
	public void ThePagePlayingAsksForWatchDataAndPushedImagesShowInBubblesThatMoveUp()
	{
		string dir = Session.TestData("watch"), files = "file://" + dir + "/MD5.FORMAT";
		var s = new Session();
		s.Send("ISARCamera", "ARRequestAndInitCamera");
		s.Send("ISARCamera", "SetResourcesServerURL", files + "[&]" + files + "[&]" + files + "[&]file://" + dir);
		s.Wait(1f);
		s.Send("ISARCamera", "StartThemeFromSearch", "320&213&demo&1");
		s.Wait(0.5f);
		s.Send("ARTheme(Clone)", "LoadThemeData", File.ReadAllText(Path.Combine(dir, "theme.json")));
		s.Wait(2f);
		Assert.Equal(1, s.Count("ISARGetWatchComponentData()"));
		dynamic page = s.Component(s.Find("ARTheme(Clone)"), "ISARThemeDerivedManager").pagesArray[0].transform;
		Assert.Equal(4, (int)page.childCount); // the watch picture and three hidden bubbles
		dynamic first = page.GetChild(1), second = page.GetChild(2);
		Assert.False((bool)first.gameObject.activeSelf);

		s.Send("ARTheme(Clone)", "ShowWatchImage", Image);
		s.Wait(1f);
		dynamic bubble = s.Component(first.GetChild(0).gameObject, "ISARDialogPrefadComponent");
		Assert.True((bool)first.gameObject.activeSelf);
		Assert.True((bool)bubble.isInitTexture);
		Assert.Equal("RGBA(0.000, 0.000, 1.000, 1.000)", s.Component(bubble.gameObject, "UnityEngine.Renderer").material.mainTexture.GetPixel(3, 1).ToString());
		float z = first.localPosition.z;

		s.Send("ARTheme(Clone)", "ShowWatchImage", Image);
		s.Wait(1f);
		Assert.True((float)first.localPosition.z > z + 1f); // moved up by the bubbles' distance
		Assert.True((bool)second.gameObject.activeSelf);
		Assert.Equal(z, (float)second.localPosition.z, 3); // the new image where the first one stood
		Assert.Empty(s.Errors);
	}
}
