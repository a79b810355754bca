/*
 * Tests for the weather feature. Each test starts a fresh session through Started, which sends
 * InitWeather with the bundle path and a suffix. It then sends further messages to ISARCamera and
 * checks the effect objects that are created, the colour of the camera plane, the effect's audio,
 * the calls made to the app, and teardown. Gyro sets the device attitude so the orientation
 * reports can be checked.
 */
using System;
using Xunit;

public class WeatherTests
{
	// The weather bundle (all effect names), then weather 2 (Sunny) as the app asks for it; or what
	// follows the bundle in InitWeather's argument.
	static Session Started(string then = "*2")
	{
		var s = new Session();
		s.Frame();
		// the suffix is appended straight to the path, so the default gives
		// ".../weather.bundle*2", with '*' separating the parts.
		s.Send("ISARCamera", "InitWeather", "file://" + Session.TestData("weather/weather.bundle") + then);
		s.Wait(0.2f);
		return s;
	}

	static void Gyro(Session s, float x, float y, float z, float w)
	{
		dynamic gyro = s.Static("UnityEngine.Input", "gyro");
		// the quaternion type is taken from the gyro's own assembly, so the value built is the
		// engine type that attitude accepts.
		Type quaternion = ((object)gyro).GetType().Assembly.GetType("UnityEngine.Quaternion");
		gyro.attitude = (dynamic)Activator.CreateInstance(quaternion, x, y, z, w);
		// the wait lets frames run so the new attitude is read before the next call.
		s.Wait(0.1f);
	}

	[Fact]
	public void InitWeatherLoadsTheBundleAndShowsTheAskedWeatherTurnedRound()
	{
		var s = Started();
		dynamic camera = s.Find("ISARCamera");
		Assert.NotNull(s.Component(camera, "ISARGyroController"));
		Assert.NotNull(s.Component(camera, "ISARWeatherController"));
		Assert.Equal(1, s.Count("ISARWeatherDataDownloadCompleted()"));
		dynamic sunny = s.Find("vfx_Sunny(Clone)");
		Assert.NotNull(s.Component(sunny, "SunnyEffect"));
		// the effect is turned half round about y, checked to 2 decimal places.
		Assert.Equal(180f, (float)sunny.transform.eulerAngles.y, 2);
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void SwitchWeatherReplacesTheEffectAndTintsTheCameraPlane()
	{
		var s = Started();
		dynamic plane = s.Component(s.Find("Plane"), "UnityEngine.Renderer");
		s.Send("ISARCamera", "SwitchWeather", "5");
		// destroyed objects go only at the end of a frame, so one frame runs before the old effect
		// is expected gone.
		s.Frame();
		Assert.Null(s.Find("vfx_Sunny(Clone)"));
		Assert.NotNull(s.Find("vfx_RainStorm(Clone)"));
		// weather 5 tints the plane to red 0.60 and blue 0.78, within 3 decimal places.
		Assert.Equal(0.60f, (float)plane.material.color.r, 3);
		Assert.Equal(0.78f, (float)plane.material.color.b, 3);
	}

	[Fact]
	public void HazeLiesOverTheWeatherAndBothHideAndShow()
	{
		var s = Started();
		s.Send("ISARCamera", "ShowHazeEffect", "4"); // past HazeHeavy: nothing
		s.Send("ISARCamera", "ShowHazeEffect", "2");
		dynamic haze = s.Find("vfx_HazeMedium(Clone)");
		dynamic sunny = s.Find("vfx_Sunny(Clone)");
		Assert.NotNull(haze);
		s.Send("ISARCamera", "ShowOrHideWeather", "false");
		Assert.False((bool)haze.activeSelf);
		Assert.False((bool)sunny.activeSelf);
		s.Send("ISARCamera", "ShowOrHideWeather", "true");
		Assert.True((bool)haze.activeSelf);
		Assert.True((bool)sunny.activeSelf);
		// another level replaces the haze
		s.Send("ISARCamera", "ShowHazeEffect", "3");
		s.Frame();
		Assert.False(s.Alive(s.Find("vfx_HazeMedium(Clone)")));
		Assert.NotNull(s.Find("vfx_HazeHeavy(Clone)"));
		Assert.Empty(s.Errors);
	}

	[Fact]
	public void PlayWeatherSoundPlaysThenStopsTheEffectSound()
	{
		var s = Started();
		dynamic sound = s.Component(s.Find("vfx_Sunny(Clone)"), "UnityEngine.AudioSource");
		// a second flag of false plays the current effect's sound and true stops it.
		s.Send("ISARCamera", "PlayWeatherSound", "true*false");
		Assert.True((bool)sound.isPlaying);
		s.Send("ISARCamera", "PlayWeatherSound", "true*true");
		Assert.False((bool)sound.isPlaying);
		// a weather shown while the sound is stopped plays when the sound is asked for again
		s.Send("ISARCamera", "SwitchWeather", "5");
		s.Send("ISARCamera", "PlayWeatherSound", "true*false");
		Assert.True((bool)s.Component(s.Find("vfx_RainStorm(Clone)"), "UnityEngine.AudioSource").isPlaying);
	}

	[Fact]
	public void AWeatherMissingFromTheBundleShowsNothingAndABundleLoadedWithoutOneSurvivesAPause()
	{
		// the names after weather 0 map ids to effects, so id 1 asks for vfx_Missing, which is
		// absent, and id 2 gives vfx_Sunny.
		var s = Started("*0*vfx_Overcast,vfx_Missing,vfx_Sunny");
		s.Send("ISARCamera", "SwitchWeather", "1");
		s.Send("ISARCamera", "SwitchWeather", "2");
		Assert.NotNull(s.Find("vfx_Sunny(Clone)"));
		Assert.Empty(s.Errors);

		// no weather asked for: the app goes to the background and back, then asks for one
		s = Started("*-1");
		s.Pause(true);
		s.Pause(false);
		s.Wait(0.2f);
		s.Send("ISARCamera", "SwitchWeather", "5");
		Assert.NotNull(s.Find("vfx_RainStorm(Clone)"));
	}

	[Fact]
	public void TurningFlatOrUprightAndSidewaysIsReportedOnChange()
	{
		var s = Started();                          // the gyro at rest: flat
		Gyro(s, 0.7071f, 0f, 0f, 0.7071f);          // upright, camera north
		Gyro(s, 0.683f, -0.183f, -0.183f, 0.683f);  // 30° right
		Gyro(s, 0.7071f, 0f, 0f, 0.7071f);          // back left
		Gyro(s, 0.683f, 0.183f, 0.183f, 0.683f);    // further left: same way, not told again
		// FindAll keeps call order and keeps only these two prefixes, so other app calls do not
		// affect the comparison.
		Assert.Equal(new[] { "ISARWeatherDeviceStatusUpdate(true)", "ISARWeatherDeviceStatusUpdate(false)",
			"ISARWeatherMoveUI(true)", "ISARWeatherMoveUI(false)" },
			s.Calls.FindAll(c => c.StartsWith("ISARWeatherDevice") || c.StartsWith("ISARWeatherMove")));
	}

	[Fact]
	public void DestroyWeatherRemovesBothComponentsAndTheEffectAndTint()
	{
		var s = Started();
		dynamic plane = s.Component(s.Find("Plane"), "UnityEngine.Renderer");
		// the untinted red is read before the tint and must come back exactly after
		// DestroyWeather.
		float original = plane.material.color.r;
		s.Send("ISARCamera", "SwitchWeather", "5");
		s.Send("ISARCamera", "DestroyWeather");
		// the wait lets the deferred destruction of components and effect finish.
		s.Wait(0.1f);
		dynamic camera = s.Find("ISARCamera");
		Assert.Null(s.Component(camera, "ISARGyroController"));
		Assert.Null(s.Component(camera, "ISARWeatherController"));
		Assert.Null(s.Find("vfx_RainStorm(Clone)"));
		Assert.Equal(original, (float)plane.material.color.r);
		Assert.Empty(s.Errors);
	}
}
