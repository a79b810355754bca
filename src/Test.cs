/*
 * Loads an asset bundle from StreamingAssets, instantiates every GameObject in it and reassigns
 * each renderer's shaders by name. When a shader name cannot be found in the running build, a
 * built-in shader takes its place. Start begins that load and logs whether the Diffuse and
 * Standard shaders can be found. The camera and single-asset loaders are not started from Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Test : MonoBehaviour {
    public RawImage rawImage;

    void Start () {
		StartCoroutine (InstantiateObjects22());
        Debug.Log("shader : " + (Shader.Find("Diffuse")==null) + " == " + (Shader.Find("Standard")==null));
    }

    /// <summary>
    /// If the camera is granted, streams the first device at 640x480 and 30 fps into rawImage; with
    /// no cameras, devices[0] throws.
    /// </summary>
    IEnumerator TestCamera()
    {
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
        {
            WebCamDevice[] devices = WebCamTexture.devices;
            WebCamTexture webCamTexture = new WebCamTexture(devices[0].name, 640, 480, 30);
            webCamTexture.Play();
            rawImage.texture = webCamTexture;
        }
    }

    /// <summary>
    /// Loads every GameObject asset in 1.unity3d, instantiates each one and repairs its shaders
    /// with ChangeM.
    /// </summary>
    IEnumerator InstantiateObjects22()
	{
        string uri = "file:///" + Application.streamingAssetsPath + "/1.unity3d";
        Debug.Log("uri : " + uri);
        WWW request = new WWW(uri);
		yield return request;
		if (request.error != null) {
			Debug.Log("isHttpError : " + request.error);
			yield break;
		}
		AssetBundle bundle = request.assetBundle;
		Object[] obj = bundle.LoadAllAssets(typeof(GameObject));

		GameObject[] sprite = new GameObject[obj.Length];
		Debug.Log("index : " + obj.Length);
		for (int i = 0; i < obj.Length; i++) {
			Debug.Log("index : " + i);
			sprite [i] = obj [i] as GameObject;
			GameObject go = (GameObject)GameObject.Instantiate (obj[i]);
			ChangeM(go);
		}
	}

	/// <summary>
	/// The true argument includes inactive children. Each material slot gets its shader looked up
	/// again by name, so the material uses the copy found by Shader.Find. A missing name falls back
	/// by renderer type: sprites to Sprites/Default, mesh and skinned mesh to Standard with mode 2,
	/// particles to Mobile/Particles/Additive.
	/// </summary>
	void ChangeM(GameObject go) {
		SpriteRenderer[] s = go.transform.GetComponentsInChildren<SpriteRenderer>(true);
		if (s!=null) {
			for (int i = 0; i < s.Length; i++) {
				// sharedMaterials holds materials shared by every renderer that uses them, so a
				// shader change here reaches all of those renderers.
				for (int j = 0; j < s [i].sharedMaterials.Length; j++) {
					if (s [i].sharedMaterials [j] != null && s [i].sharedMaterials [j].shader != null) {
						// Sprites also switch from Standard to Sprites/Default, even when Standard
						// is found.
						if (Shader.Find (s [i].sharedMaterials [j].shader.name) == null || s [i].sharedMaterials [j].shader.name.Equals("Standard")) {
							s [i].sharedMaterials [j].shader = Shader.Find ("Sprites/Default");
						} else {
							s [i].sharedMaterials [j].shader = Shader.Find (s [i].sharedMaterials [j].shader.name);
						}
					}
				}
			}
		}

		MeshRenderer[] m = go.transform.GetComponentsInChildren<MeshRenderer>(true);
		if (m!=null) {
			for (int i = 0; i < m.Length; i++) {
				for (int j = 0; j < m [i].sharedMaterials.Length; j++) {
					if (m [i].sharedMaterials [j] != null && m [i].sharedMaterials [j].shader != null) {
						if (Shader.Find (m [i].sharedMaterials [j].shader.name) == null) {
							m [i].sharedMaterials [j].shader = Shader.Find ("Standard");
							SetRenderingMode (m [i].sharedMaterials [j], 2);
						} else {
							m [i].sharedMaterials [j].shader = Shader.Find (m [i].sharedMaterials [j].shader.name);
						}
					}
				}
			}
		}


		SkinnedMeshRenderer[] smr = go.transform.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		if (smr!=null) {
			for (int i = 0; i < smr.Length; i++) {
				for (int j = 0; j < smr [i].sharedMaterials.Length; j++) {
					if (smr [i].sharedMaterials [j] != null && smr [i].sharedMaterials [j].shader != null) {
						if (Shader.Find (smr [i].sharedMaterials [j].shader.name) == null) {
							smr [i].sharedMaterials [j].shader = Shader.Find ("Standard");
							SetRenderingMode (smr [i].sharedMaterials [j], 2);
						} else {
							smr [i].sharedMaterials [j].shader = Shader.Find (smr [i].sharedMaterials [j].shader.name);
						}
					}
				}
			}
		}


		ParticleSystemRenderer[] psr = go.transform.GetComponentsInChildren<ParticleSystemRenderer>(true);
		if (psr!=null) {
			for (int i = 0; i < psr.Length; i++) {
				for (int j = 0; j < psr [i].sharedMaterials.Length; j++) {
					if (psr [i].sharedMaterials [j] != null && psr [i].sharedMaterials [j].shader != null) {
						if (Shader.Find (psr [i].sharedMaterials [j].shader.name) == null) {
							psr [i].sharedMaterials [j].shader = Shader.Find("Mobile/Particles/Additive");
						} else {
							psr [i].sharedMaterials [j].shader = Shader.Find (psr [i].sharedMaterials [j].shader.name);
						}
					}
				}
			}
		}
	}
	// 修改材质模式代码
	void SetRenderingMode(Material m, int modeIndex) {

	}

	/// <summary>
	/// Loads one platform bundle and instantiates its mainAsset at the origin.
	/// </summary>
	IEnumerator InstantiateObjects()
	{
        string uri = "file:///" + Application.streamingAssetsPath + "/0/Cube_ios.unity3d";
        Debug.Log("uri : " + uri);
        WWW request = new WWW(uri);
		yield return request;
		if (request.error != null) {
			Debug.Log("isHttpError : " + request.error);
			yield break;
		}
        AssetBundle bundle = request.assetBundle;
        Object objTest = bundle.mainAsset as GameObject;
        GameObject goTest = (GameObject)GameObject.Instantiate(objTest);
        goTest.transform.position = new Vector3(0, 0, 0);
    }
}
