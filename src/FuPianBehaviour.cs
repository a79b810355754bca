/*
 * Runs each frame the camera renders through a material built from the Custom/FuPian shader. Start
 * turns the component off when image effects or the shader are unavailable, and Unity then stops
 * calling OnRenderImage.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class FuPianBehaviour : MonoBehaviour {
	
	public Shader curShader;
	
	 
    private Material curMaterial;

    /// <summary>
    /// Creates the material on first access and reuses it afterwards. HideAndDontSave keeps it
    /// hidden and unsaved.
    /// </summary>
    public Material material {
       get {
           if(curMaterial == null)
          {
          curMaterial = new Material(curShader);
           
          curMaterial.hideFlags = HideFlags.HideAndDontSave;
         }
        
          return curMaterial;
       }
     }
	
	// Use this for initialization
	void Start () {
	
	if (!SystemInfo.supportsImageEffects)
		{
			enabled = false;
			return;
		}
	
		// A shader assigned in the Inspector is used before any lookup by name.
		if (!curShader)
		{
			curShader = Shader.Find("Custom/FuPian");
		}
		
		if (!curShader)
		{
			Debug.Log("aterial.shader.isSupported");
			enabled = false;
			return;
		}
		
		if (!material.shader.isSupported)
		{
			
			Debug.Log("aterial.shader.isSupported 1");
			enabled = false;
			return;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		// Without a shader, the frame is copied unchanged so the camera still shows an image.
		if(curShader != null)
		{
			Debug.Log("ssssssssssss");
			 Graphics.Blit (source, destination, material);
		}
		else
		{
		Debug.Log("ddddddddddd");
		Graphics.Blit (source, destination);
		}
	}

	void OnDisable ()
	{
		if (curMaterial)
		{
			DestroyImmediate (curMaterial);
		}
	}
}
