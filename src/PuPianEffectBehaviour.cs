/*
 * Switches this object's renderer between a shader-based effect material and normalMaterial,
 * carrying the current texture across.
 */
using UnityEngine;


public class PuPianEffectBehaviour : MonoBehaviour {
	/*
	 * implement with shader 
	 * refer url http://www.unity-wiki.com/wiki/GrayscaleEffect
	 */
	private Shader curShader;
	private Material curMaterial = null;
	public Material normalMaterial;
	/// <summary>
	/// Built lazily from curShader on first use and hidden from saving, so Start must already have
	/// looked up the shader.
	/// </summary>
	private Material material {
		get {
			if (curMaterial == null) {
					curMaterial = new Material (curShader);
					curMaterial.hideFlags = HideFlags.HideAndDontSave;		
			}
			
			return curMaterial;
		}
	}

	private Texture oldTexture = null;

	void Start() {
		if (!curShader) {
			curShader = Shader.Find("Custom/FuPian");
		}
		if (normalMaterial == null) {
			normalMaterial = new Material (Shader.Find ("VideoMaterial"));
		}
	}
	
	public void SetFuPianEffectEnable(string enabled) {

		// The texture is read before the swap so the same frame shows on whichever material is
		// assigned.
		oldTexture = GetComponent<Renderer>().material.mainTexture;

		// Only the exact string "true" enables the effect; any other value restores
		// normalMaterial.
		if (enabled.Equals("true")) {
			if (GetComponent<Renderer>().material != material) {
					GetComponent<Renderer>().material = material;
					GetComponent<Renderer>().material.mainTexture = oldTexture;
			}
		} else {  
			if (GetComponent<Renderer>().material != normalMaterial) {
					GetComponent<Renderer>().material = normalMaterial;
					GetComponent<Renderer>().material.mainTexture = oldTexture;
				}
		}
	}
}
