using Xunit;

public class StartTests
{
	[Fact]
	public void StartUpReportsCameraStatusThenScreenSizeAndOpensTheCameraOnRequest()
	{
		var s = new Session();
		s.Frame();
		Assert.Contains("ISARThemeStatus(1)", s.Calls);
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
		dynamic go = s.New("Loading", "UnityEngine.MeshRenderer", "LoadingAnimation");
		dynamic loading = s.Component(go, "LoadingAnimation");
		s.Frame();
		s.Wait(0.5f);
		float half = go.transform.localScale.x;
		Assert.InRange(half, 0.05f, 0.79f);
		Assert.False((bool)loading.runAnimation);
		s.Wait(0.6f);
		Assert.Equal(0.8f, (float)go.transform.localScale.x, 3);
		Assert.True((bool)loading.runAnimation);
	}
}
