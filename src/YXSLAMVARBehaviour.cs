/*
 * Drives the AR camera from markerless tracking: a tap on the hit plane re-centres the scene and
 * starts native tracking, and each late update copies the native pose onto this object while image
 * tracking is absent. In SLAM mode, image tracking is overridden every frame. In FIX mode, the
 * markerless pose is used only after image tracking has been lost for longer than the delay.
 */
using UnityEngine;

public class YXSLAMVARBehaviour : MonoBehaviour 
{
    private float beginCheckSLAMWithFixMode = 0.0f;
    /// <summary>
    /// Seconds that image tracking must stay lost in FIX mode before markerless tracking takes
    /// over; beginCheckSLAMWithFixMode holds the last time it was tracking.
    /// </summary>
    private float delayCheckSLAMWithFixMode = 1.0f;
	

    int frameIndex=0;
    
    Vector3 oldPosition = Vector3.zero;
    GameObject goSLAMCheckHitPlane;
    // Use this for initialization
    void Start () 
    {
		beginCheckSLAMWithFixMode = Time.time;
		// The tap raycast only hits layer slamhit, so when no tagged plane exists one is created
		// from the resources prefab at y = -1.
		goSLAMCheckHitPlane = GameObject.FindWithTag ("SLAMCheckHitPlane");
		if (goSLAMCheckHitPlane == null) {
			goSLAMCheckHitPlane = Instantiate (Resources.Load ("Prefad/SLAMCheckHitPlane")) as GameObject;
			goSLAMCheckHitPlane.name = "SLAMCheckHitPlane";
			goSLAMCheckHitPlane.transform.eulerAngles = new Vector3 (0, 0, 0);
			goSLAMCheckHitPlane.transform.position = new Vector3 (0, -1, 0);
		}
    }

	void OnEnable ()
	{
		MessengerTouch.AddListenerFullScreen<GameObject> ("Event_Click", OnClick);
	}
	void OnDisable ()
	{
		MessengerTouch.RemoveListenerFullScreen<GameObject> ("Event_Click", OnClick);
	}

    // Update is called once per frame
	void LateUpdate ()
	{

		if (ISARCamera.Instance.CameraIsRun ()) {
			if (MyISARUnity.trackMode == TrackMode.SLAM) {
				if (MyISARUnity.trackingStatus == TrackingStatus.TRACKING) {
					// SLAM mode forces the status to LOST each frame, so CheckSLAMTracking, which
					// skips while TRACKING, always gets to run.
					MyISARUnity.trackingStatus = TrackingStatus.LOST;
					if (ISARDerivedBehaviour.Instance != null) {
						ISARDerivedBehaviour.Instance.UpdateTrackingStatus (TrackingStatus.LOST);
					}
				}
				CheckSLAMTracking ();
			} else if (MyISARUnity.trackMode == TrackMode.FIX) {
				if (MyISARUnity.trackingStatus == TrackingStatus.TRACKING) {
					beginCheckSLAMWithFixMode = Time.time;
				} else if (Time.time - beginCheckSLAMWithFixMode > delayCheckSLAMWithFixMode) {
					CheckSLAMTracking ();
				}
			}
		}
	}

	private void OnClick (GameObject go)
	{
		if (MyISARUnity.trackMode == TrackMode.SLAM || MyISARUnity.trackMode == TrackMode.FIX) {
			if (ISARCamera.Instance.CameraIsRun ()) {
				if (ISARThemeDerivedManager.Instance != null && ISARThemeDerivedManager.Instance.gameObject != null) {
					if (MyISARUnity.trackingStatus != TrackingStatus.TRACKING) {
						UtilDebug.Log ("StartPointSlam Input.GetTouch (0).position : "
						+ Input.GetTouch (0).position);

						Ray ray = Camera.main.ScreenPointToRay (Input.GetTouch (0).position);
						RaycastHit hit;
						// A tap only starts tracking while not already tracking and when the ray
						// hits the slamhit layer.
						if (Physics.Raycast (ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer ("slamhit"))) {
							UtilDebug.Log ("StartPointSlam hit.point : "
							+ hit.point + " == " + ray.origin);
							ISARThemeDerivedManager.Instance.transform.position = new Vector3 (0, 0, 0);
							// After the theme root is put back at the origin, this object is
							// shifted horizontally by the negated hit x and z, keeping its height.
							this.gameObject.transform.position += new Vector3 (-hit.point.x, 0, -hit.point.z);
							YXSLAMVARManager.StartAR (Input.GetTouch (0).position);
						}
					}
				}
			}
		}
	}

	/**
	 * 检查SLAM是否跟踪
	 */
    void CheckSLAMTracking()
	{
		if (ISARCamera.Instance.CameraIsRun ()) {
			if (ISARThemeDerivedManager.Instance != null && ISARThemeDerivedManager.Instance.gameObject != null) {
				if (MyISARUnity.trackingStatus != TrackingStatus.TRACKING) {
					if (YXSLAMVARManager.mIsTracking) {
						if (YXSLAMVARManager.TrackingAR () >= 0) {
							// The current rotation is sent as the gyro attitude before the new
							// pose is read.
							YXSLAMVARPlatformFunManager.U2ARSetIASRGyroAttitude (this.transform.rotation);
							PoseData poseData = YXSLAMVARManager.UpdateCameraPoseSLAM ();
							this.transform.rotation = new Quaternion (poseData.orientation [0], poseData.orientation [1], poseData.orientation [2], poseData.orientation [3]);
							// Native axes are remapped: position (1, 2, 3) becomes (3, 1, -2),
							// then is rotated by the new orientation.
							this.transform.position = this.transform.rotation 
							* new Vector3 (poseData.position [2], poseData.position [0], -poseData.position [1]);
						}
					}
				}
			}
		}
    }
}
