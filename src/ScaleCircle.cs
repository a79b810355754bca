using UnityEngine;

public class ScaleCircle : MonoBehaviour {

	private float curScale = 1f;
	private bool scaleDir;
	private Vector3 vec3;


	// Use this for initialization
	void Start () {
		vec3 = this.transform.localScale;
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

		this.gameObject.transform.localScale = new Vector3 (curScale * vec3.x, vec3.y, curScale * vec3.z);
	}

	void OnDestroy(){
		CancelInvoke ("scaleUpdateHandler");
	}
}
