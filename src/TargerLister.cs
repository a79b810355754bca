/*
 * Each frame, polls Vuforia's active trackables and turns changes into app events. The first
 * sighting hides the theme image and clears FreeMode. A new target name stores a tenth of its size
 * in MyISARUnity.arThemeSize and reports the target to the platform. When every target vanishes,
 * the theme reappears and, in AR_ISARTHEME mode, QCARBehaviour repositions the camera from that
 * stored size.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vuforia;

public class TargerLister : MonoBehaviour {
	
	/// <summary>
	/// This is 1 while a trackable was seen on the previous frame and 0 otherwise, so the appear
	/// and lost steps run once per transition, not every frame.
	/// </summary>
	public int trackerNum = 0;
	private string currentTargteName = "NotFound";
	// Use this for initialization
	void Start () {
	}

	/// <summary>
	/// Resetting to the sentinel makes the next frame report a target again, even if it is the same
	/// one.
	/// </summary>
	public void ClearTargerName() {
		currentTargteName = "NotFound";
	}

	public void SetTargetName(string name) {
		currentTargteName = name;
	}

	// Update is called once per frame
	void Update () {
		StateManager sm = TrackerManager.Instance.GetStateManager ();
		IEnumerable<TrackableBehaviour> tbs = sm.GetActiveTrackableBehaviours ();
		foreach (TrackableBehaviour tb in tbs) 
		{
			string name = tb.Trackable.Name;
			if (name != null) 
			{
				if (trackerNum != 1) {
					trackerNum = 1;
					ThemeImageAppear (false);
					MyISARBehaviour isarb = (MyISARBehaviour) GameObject.FindObjectOfType (typeof (MyISARBehaviour));
					if (isarb) {
						isarb.FreeMode = false;
					}
				} 

				if (name != currentTargteName) 
				{
					ImageTarget it = tb.Trackable as ImageTarget;
					Vector2 size = it.GetSize ();
					// The tracked size is divided by 10, so a 200 x 100 target gives an
					// arThemeSize of (20, 10).
					MyISARUnity.arThemeSize = new Vector2 (size.x /10 , size.y / 10);
					Debug.Log ("Active image target:" + name + "   size :" + size.x + "," + size.y);
					currentTargteName = name;
					UnityToPlatform.U2PIASRImageTargetChanged (currentTargteName, size.x, size.y);

					if (MyISARUnity.arplayMode == ARPlayModel.DEPEND_ON_MODE) {
						UnityToPlatform.U2PIASRThemeStatus (ARThemeStatus.STATUS_WAITTING_INFOMATION);
						MyISARBehaviour isarb = (MyISARBehaviour) GameObject.FindObjectOfType (typeof (MyISARBehaviour));
						if (isarb) {
							isarb.LoadLoadingAnimationObject ();
						}
					}
				}
			} 
			else 
			{
				Debug.Log("test get track name failed");
			}
			// Returning inside the loop means only the first active trackable is handled, and the
			// lost branch below runs only when none are active.
			return ;
		}

		if (trackerNum != 0) {
			Debug.Log("tracker lost*****************************8");
			trackerNum =0;
			ThemeImageAppear(true);
			MyISARBehaviour isarb = (MyISARBehaviour) GameObject.FindObjectOfType (typeof(MyISARBehaviour));
			if (isarb && MyISARUnity.themeMode == ARThemeMode.AR_ISARTHEME) 
			{
				QCARBehaviour qcarb = (QCARBehaviour) GameObject.FindObjectOfType (typeof(QCARBehaviour));
				if(qcarb)
					qcarb.UpdateCameraPosition();
			}
		}
	}

	IEnumerator TestUnAR()
	{
		yield return new WaitForSeconds (8.0f);
		QCARBehaviour qcarb = (QCARBehaviour) GameObject.FindObjectOfType (typeof(QCARBehaviour));
		if(qcarb)
			qcarb.StopAR();
	}

	void ThemeImageAppear(bool appear)
	{
		ISARThemeManager idwa = (ISARThemeManager) GameObject.FindObjectOfType (typeof(ISARThemeManager));
		if (idwa) {
			idwa.SetThemeAppear(appear);
		}
	}
}
