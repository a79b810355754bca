/*
 * On Awake, picks Vuforia's player for the running platform, adds the factory starter and
 * schedules a projection log. The public methods start and stop the ObjectTracker, switch the
 * torch and place the camera above the target using MyISARUnity.arThemeSize, which TargerLister
 * sets.
 */
using UnityEngine;
using System.Collections;

namespace Vuforia
{
	/// <summary>
	/// A custom handler that initializes and deinitializes AR.
	/// </summary>
    public class QCARBehaviour : QCARAbstractBehaviour
    {
		/// <summary>
		/// Unity Awake event.
		/// </summary>
        protected void Awake()
        {
            // The null player stays in place on any platform other than Android, iOS or editor
            // play mode.
            IUnityPlayer unityPlayer = new NullUnityPlayer();

            if (Application.platform == RuntimePlatform.Android)
            {
                unityPlayer = new AndroidUnityPlayer();
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                unityPlayer = new IOSUnityPlayer();
            }
            else if (QCARRuntimeUtilities.IsPlayMode())
            {
                unityPlayer = new PlayModeUnityPlayer();
            }

            SetUnityPlayerImplementation(unityPlayer);
			gameObject.AddComponent<ComponentFactoryStarterBehaviour>();
			StartCoroutine (delayOutputCameraProjection ());
        }

		IEnumerator delayOutputCameraProjection () 
		{
			// After five seconds, logs the 16 projection matrix entries and the viewport
			// rectangle.
			yield return new WaitForSeconds (5.0f);
			Matrix4x4 projection = PrimaryCamera.projectionMatrix;
			for (int i = 0; i < 16; i++)
				Debug.Log ("projection[" + i + "] =" + projection[i] + "\n");
			Debug.Log ("view port = " + GetViewportRectangle ());
		}

		public void StartAR() 
		{
			// Both StartAR and StopAR do nothing when no ObjectTracker exists.
			if (TrackerManager.Instance.GetTracker<ObjectTracker> () != null) 
			{
				TrackerManager.Instance.GetTracker<ObjectTracker>().Start();
			} 
		}

		public void StopAR() 
		{
			if (TrackerManager.Instance.GetTracker<ObjectTracker> () != null) 
			{
				TrackerManager.Instance.GetTracker<ObjectTracker>().Stop();
			} 
		}

		public void OpenFlashTorch()
		{
			CameraDevice.Instance.SetFlashTorchMode(true);
		}

		public void CloseFlashTorch() 
		{
			CameraDevice.Instance.SetFlashTorchMode(false);
		}

		public void UpdateCameraPosition() {
			Vector2 size = MyISARUnity.arThemeSize;
			// Height scales with the projection's m00 and the target width: m00 = 1.53125 and
			// size.x = 20 give 1.53125 * 20 * 5 / 0.765625 = 200.
			float positionY = PrimaryCamera.projectionMatrix.m00 * size.x * 5 / 0.765625f;
			// The move and the tilt both take 0.5 s with easeOutQuad and end facing straight down
			// (90° about X); when the rotation ends, CameraRotateOnComplete is sent to this
			// object.
			iTween.MoveTo(gameObject,iTween.Hash("position", new Vector3 (0.0f, positionY, 0.0f), 
			                                      "easeType", "easeOutQuad", "time", 0.5f));

			iTween.RotateTo(gameObject,  iTween.Hash("rotation", new Vector3 (90.0f, 0.0f, 0.0f), 
			                                          "easeType", "easeOutQuad", "time", 0.5f, 
			                                          "oncomplete", "CameraRotateOnComplete", "oncompletetarget", gameObject));
		}

		/// <summary>
		/// Applies the same placement at once, with no tween and no completion message.
		/// </summary>
		public void UpdateCameraPositionNoAniamtion() {
			Vector2 size = MyISARUnity.arThemeSize;
			float positionY = PrimaryCamera.projectionMatrix.m00 * size.x * 5 / 0.765625f;
			gameObject.transform.position = new Vector3 (0.0f, positionY, 0.0f);
			gameObject.transform.localRotation = Quaternion.Euler (new Vector3 (90.0f, 0.0f, 0.0f));	
		}
	
    }
}
