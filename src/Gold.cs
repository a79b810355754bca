/*
 * Holds the motion and value of one spawned item: MainController sets moveDir, moveSpeed, type and
 * money, and moves the item itself using moveDir and moveSpeed. Each time the item is enabled,
 * including when it is reused from the pool, it gets a new random orientation, spin rates and
 * scale, and a coroutine keeps it spinning. Update speeds it up while it moves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Gold : MonoBehaviour {
	[HideInInspector]
	public Vector3 moveDir;
	[HideInInspector]
	public float moveSpeed = 0f;
	 
	private Vector3 vecDir = Vector3.zero;
	[HideInInspector]
	public int type;


	private Vector3 rotation;
	private float rotationSpeedX;
	private float rotationSpeedY;
	private float rotationSpeedZ;
	private float angleVal = 360 * 2;
	[HideInInspector]
	public float money = 0f;
	private float time = 0f;
	private float addSpeed = 8f;

	private bool isRotation;

	// Use this for initialization
	void Start () {
		Material[] materials = this.gameObject.GetComponent<MeshRenderer>().materials;
		for (int i = 0; i < materials.Length; i++) {
			materials [i].shader = Shader.Find (materials [i].shader.name);
		}
	}
	
	private void OnEnable(){
		// Random.Range over ints excludes the upper bound, so this picks 1, 2 or 3, one axis each.
		int rand = Random.Range (1, 4);
		if (rand == 1) {
			vecDir = Vector3.up;
		} else if (rand == 2) {
			vecDir = Vector3.left;
		} else if (rand == 3) {
			vecDir = Vector3.forward;
		}

		this.transform.Rotate (vecDir * Random.Range (1, 360), Space.World);
		rotation = this.transform.eulerAngles;
		rotationSpeedX = Random.Range (2.5f, 5f);
		rotationSpeedY = Random.Range (2.5f, 5f);
		rotationSpeedZ = Random.Range (2.5f, 5f);

		this.gameObject.transform.localScale = new Vector3 (10, 10, 10);

		// A draw of 1 to 4 gives false only for 1, so about one item in four is marked with
		// isRotation false.
		isRotation = Random.Range (1, 5) < 2 ? false : true;
		this.addSpeed = 8f;
		time = 0f;
		if (!isRotation) {
			angleVal *= -1;
		}
		// Unity stops coroutines when the object is deactivated, so each activation runs one spin
		// loop.
		StartCoroutine (updateRotation());
	}

	// Update is called once per frame
	void Update () {
		time += Time.deltaTime;
		// Every half second of movement the speed grows by addSpeed, which then doubles: +8, +16,
		// +32 and so on, reset to 8 on each enable.
		if(time >= 0.5f && moveSpeed > 0){
			time = 0f;
			moveSpeed += addSpeed;
			addSpeed *= 2;
		}
	}

	/// <summary>
	/// Spins on its own 0.02 s timer, lowering each Euler angle by that axis's speed in degrees.
	/// </summary>
	IEnumerator updateRotation(){
		while(true){
			rotation.x -= rotationSpeedX;
			rotation.y -= rotationSpeedY;
			rotation.z -= rotationSpeedZ;
			this.transform.eulerAngles = rotation;
			yield return new WaitForSeconds (0.02f);
		}
	}
}
