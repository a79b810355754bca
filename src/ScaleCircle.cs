/*
 * Pulses the object's X and Z scale between its starting size and about 1.1 times it, in 0.02
 * steps every 0.04 s (about 0.4 s each way), leaving Y unchanged.
 */
using UnityEngine;

public class ScaleCircle : MonoBehaviour {

	private float curScale = 1f;
	private bool scaleDir;
	private Vector3 baseScale;


	// Use this for initialization
	void Start () {
		baseScale = this.transform.localScale;
		InvokeRepeating ("scaleUpdateHandler", 0, 0.04f);
	}
	
	void scaleUpdateHandler(){
		if (!scaleDir) {
			curScale += 0.02f;
			if (curScale >= 1.1f) {
				scaleDir = true;
			}
		} else {
			curScale -= 0.02f;
			if (curScale <= 1f) {
				scaleDir = false;
			}
		}

		this.gameObject.transform.localScale = new Vector3 (curScale * baseScale.x, baseScale.y, curScale * baseScale.z);
	}

	void OnDestroy(){
		CancelInvoke ("scaleUpdateHandler");
	}
}
