/*
 * Drives the red-packet theme through the app's messages and checks the calls the game reports
 * back. Each test opens a fresh Session with a start message and the theme text (as given or with
 * a setting replaced), then sends LoadGame with a bundle file and steps frames. Widget is cut from
 * the theme text so that the authorization request can be matched exactly. Amounts reads the game
 * controller's private per-packet amounts through reflection.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

public class RedPacketTests
{
	static readonly string Dir = Session.TestData("redpacket");
	/// <summary>
	/// Read once for all tests and trimmed; Widget below runs from the first widget object up to
	/// the last "]}]}", so it holds the whole widget only while the page has one widget and the
	/// text ends with that sequence.
	/// </summary>
	static readonly string Theme = File.ReadAllText(Path.Combine(Dir, "theme.json")).Trim();
	// the red-packet widget, as the theme holds it (the page's only widget)
	static readonly string Widget = Theme.Substring(Theme.IndexOf("{\"widget_id\""), Theme.LastIndexOf("]}]}") - Theme.IndexOf("{\"widget_id\""));

	/// <summary>
	/// A second of frames after the camera request and after the start lets the theme object exist
	/// before LoadThemeData is sent to it. No resource URL is set here.
	/// </summary>
	static Session Open(string start, string info, string theme)
	{
		var s = new Session();
		s.Send("ISARCamera", "ARRequestAndInitCamera");
		s.Wait(1f);
		s.Send("ISARCamera", start, info);
		s.Wait(1f);
		s.Send("ARTheme(Clone)", "LoadThemeData", theme);
		s.Wait(1f);
		return s;
	}

	static float[] Amounts(dynamic main)
	{
		// The field is read, not copied: the array returned is the controller's own.
		return (float[])((object)main).GetType().GetField("moneyGold", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
	}

	/// <summary>
	/// A prefix match, so "ISARRedPacketStarted" also counts calls with arguments; the tests add
	/// "()" where only the bare call may count.
	/// </summary>
	int Count(Session s, string prefix) { return s.Calls.Count(c => c.StartsWith(prefix)); }

	[Fact]
	public void AGameRunsFromLoadGameToItsEndAndAPacketFlyingThroughTheCircleIsCaught()
	{
		var s = Open("StartThemeFromSearch", "320&213&demo&0", Theme);
		Assert.Contains("ISARRedPacketAuthorizationRequest(" + Widget + ")", s.Calls);

		s.Send("RedPacketWidget(Clone)", "LoadGame", "file://" + Path.Combine(Dir, "game.bundle"));
		// The game starts between 2.5 s and 3.5 s after LoadGame, and exactly once.
		s.Wait(2.5f);
		Assert.Equal(0, Count(s, "ISARRedPacketStarted"));
		s.Wait(1f);
		Assert.Equal(1, Count(s, "ISARRedPacketStarted()"));
		dynamic main = s.Component(s.Find("GoldGamePrefad(Clone)"), "MainController");
		float[] amounts = Amounts(main);
		Assert.Equal(10, amounts.Length);
		// With the theme as given (hb_cash_type 1), the ten amounts differ but add up to 10.
		Assert.Equal(10f, amounts.Sum(), 3);

		// the player moves the phone so that the circle, 52 units before the camera, lies on the
		// path of a red packet that has just been thrown
		dynamic packet = null;
		// Up to 12 s of frames at 30 a second; a match is any active child whose Gold has type 1
		// and lies below y 60, and the last such child in a frame wins.
		for (int i = 0; i < 12 * 30 && packet == null; i++)
		{
			s.Frame();
			foreach (dynamic child in main.transform)
			{
				dynamic gold = s.Component(child.gameObject, "Gold");
				if (gold != null && gold.type == 1 && child.gameObject.activeSelf && child.position.y < 60f) packet = gold;
			}
		}
		Assert.NotNull(packet);
		dynamic camera = s.Find("ISARCamera").transform;
		// The point 52 units before the camera becomes the packet's position plus 100 units along
		// its moveDir, so the packet flies into the circle.
		camera.position = packet.transform.position + packet.moveDir * 100f - camera.forward * 52f;
		float amount = packet.money;
		for (int i = 0; i < 30 && s.Alive(packet); i++) s.Frame();
		// Invariant culture keeps "." as the decimal point, as in
		// "ISARRedPacketCatchedSomething(1, 1.5)"; the status call must follow it directly.
		string caught = "ISARRedPacketCatchedSomething(1, " + amount.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")";
		Assert.Contains(caught, s.Calls);
		Assert.Equal("ISARRedPacketCatchStatus(1)", s.Calls[s.Calls.IndexOf(caught) + 1]);
		Assert.Contains(amount, amounts);

		// paused by the app and by the system: the time stands still, the caught packet stays gone
		int updates = Count(s, "ISARRedPacketTimeUpdate");
		s.Send("RedPacketWidget(Clone)", "PauseRedPacket", "true");
		s.Wait(2f);
		// the system's pause and resume keep the app's pause
		s.Pause(true);
		s.Pause(false);
		s.Wait(1.1f);
		// No time update for more than three seconds, across a system pause and resume.
		Assert.Equal(updates, Count(s, "ISARRedPacketTimeUpdate"));
		s.Send("RedPacketWidget(Clone)", "PauseRedPacket", "false");
		s.Wait(1.1f);
		Assert.True(Count(s, "ISARRedPacketTimeUpdate") > updates);
		Assert.False(s.Alive(packet) && (bool)packet.gameObject.activeSelf);
		s.Pause(true);
		updates = Count(s, "ISARRedPacketTimeUpdate");
		s.Wait(2f);
		Assert.Equal(updates, Count(s, "ISARRedPacketTimeUpdate"));
		s.Pause(false);

		for (int i = 0; i < 20 * 30 && Count(s, "ISARRedPacketEnded") == 0; i++) s.Frame();
		// Each second from 1 to 15 is reported once and in order, so the pauses neither skipped
		// nor repeated one.
		Assert.Equal(Enumerable.Range(1, 15).Select(n => "ISARRedPacketTimeUpdate(" + n + ")"),
			s.Calls.Where(c => c.StartsWith("ISARRedPacketTimeUpdate")));
		Assert.Equal(new[] { "ISARRedPacketLastThreeTimes(2)", "ISARRedPacketLastThreeTimes(1)", "ISARRedPacketLastThreeTimes(0)" },
			s.Calls.Where(c => c.StartsWith("ISARRedPacketLastThreeTimes")));
		Assert.Equal("ISARRedPacketEnded()", s.Calls.Last(c => c.StartsWith("ISARRedPacket")));
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void DestroyingTheThemeDuringAGameEndsTheGameAndRemovesItsObjects()
	{
		// the circle pointed as the README says: the tracker runs and sees the target
		var s = Open("StartThemeFromSearch", "320&213&demo&0", Theme);
		// Started in AR mode with the target in view, so the game runs under tracking.
		s.Send("ISARCamera", "StartAR");
		s.Track(true);
		s.Send("RedPacketWidget(Clone)", "LoadGame", "file://" + Path.Combine(Dir, "game.bundle"));
		s.Wait(4f);
		Assert.Equal(1, Count(s, "ISARRedPacketStarted()"));
		// Kept before the destroy, so they can be checked once they are gone.
		dynamic[] game = { s.Find("GoldGamePrefad(Clone)"), s.Find("CirclePrefad(Clone)"), s.Find("zhezhaoObj(Clone)") };
		s.Send("ISARCamera", "DestroyARTheme", "1");
		s.Wait(1f);
		// Counted a second after the destroy; the two seconds after must add no red-packet call.
		int calls = Count(s, "ISARRedPacket");
		s.Wait(2f);
		Assert.Equal(calls, Count(s, "ISARRedPacket"));
		foreach (dynamic go in game) Assert.False(s.Alive(go));
		Assert.Equal(1, s.Count("ISARDestroyThemeOk(1)"));
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void OutsideARTheGameIsOnlyAskedForAndCashTypeZeroSplitsTheCashEvenly()
	{
		// "StartThemeFromOther" carries no mode; the only red-packet call in two seconds is the
		// authorization request.
		var s = Open("StartThemeFromOther", "320&213&demo", Theme);
		s.Wait(2f);
		Assert.Equal(new[] { "ISARRedPacketAuthorizationRequest(" + Widget + ")" }, s.Calls.Where(c => c.StartsWith("ISARRedPacket")));

		s = Open("StartThemeFromSearch", "320&213&demo&0", Theme.Replace("\"hb_cash_type\":1", "\"hb_cash_type\":0"));
		s.Send("RedPacketWidget(Clone)", "LoadGame", "file://" + Path.Combine(Dir, "game.bundle"));
		s.Frame();
		float[] amounts = Amounts(s.Component(s.Find("GoldGamePrefad(Clone)"), "MainController"));
		// Cash type 0: 10 over 10 packets gives 1 each.
		Assert.Equal(Enumerable.Repeat(1f, 10), amounts);

		// a cash that three packets can't split evenly: the last one takes the rest
		s = Open("StartThemeFromSearch", "320&213&demo&0", Theme.Replace("\"hb_cash_type\":1", "\"hb_cash_type\":0").Replace("\"hb_count_once_game\":10", "\"hb_count_once_game\":3"));
		s.Send("RedPacketWidget(Clone)", "LoadGame", "file://" + Path.Combine(Dir, "game.bundle"));
		s.Frame();
		amounts = Amounts(s.Component(s.Find("GoldGamePrefad(Clone)"), "MainController"));
		// 10 over 3 packets: 3.33 and 3.33, then the last takes the rest, 3.34, so the sum stays
		// 10 to three places.
		Assert.Equal(new[] { 3.33f, 3.33f }, amounts.Take(2));
		Assert.Equal(10f, amounts.Sum(), 3);
	}

	[Fact]
	public void AGameOfTwoPacketsFromABundleWithoutTheMaskLoadedTwiceRunsOnceToItsEnd()
	{
		var s = Open("StartThemeFromSearch", "320&213&demo&0", Theme.Replace("\"hb_count_once_game\":10", "\"hb_count_once_game\":2"));
		string bundle = "file://" + Path.Combine(Dir, "nomask.bundle");
		s.Send("RedPacketWidget(Clone)", "LoadGame", bundle);
		s.Wait(1f);
		dynamic first = s.Find("GoldGamePrefad(Clone)");
		// loaded again while the first game counts down: that game makes way for the new one
		s.Send("RedPacketWidget(Clone)", "LoadGame", bundle);
		// One frame after the second LoadGame the first game's controller object is already gone.
		s.Frame();
		Assert.False(s.Alive(first));
		for (int i = 0; i < 20 * 30 && Count(s, "ISARRedPacketEnded") == 0; i++) s.Frame();
		Assert.Equal(1, Count(s, "ISARRedPacketStarted()"));
		Assert.Equal(1, Count(s, "ISARRedPacketEnded()"));
		// The controller found now belongs to the second game, with its two packets.
		Assert.Equal(2, Amounts(s.Component(s.Find("GoldGamePrefad(Clone)"), "MainController")).Length);
		Assert.Empty(s.Errors);
	}
}
