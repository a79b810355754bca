/*
 * Adds or removes the Blur and FuPianBehaviour components on this GameObject, based on a string
 * flag.
 */
using UnityEngine;

public class BlurControlBehaviour : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	public void SetBlurScriptEnable(string enable)
	{
		// Only the exact lowercase string "true" enables the component. Any other value, including
		// null, removes it.
		if (enable == "true")
		{
			Object blur =  gameObject.GetComponent<Blur>();
			
			// Checking first means repeated enable calls never add a second copy.
			if (blur == null)
			{
				gameObject.AddComponent<Blur>();
			}
		}
		else
		{
			  Object blur = gameObject.GetComponent<Blur>();
		
		 		if(blur)
		 	{
				Debug.Log("get blur");			
		 		Destroy(blur);			
		 	}			
		}
		
	
	}
	
	public void SetFuPianScriptEnable(string enable)
	{
		if (enable == "true")
		{
			Object fuPian =  gameObject.GetComponent<FuPianBehaviour>();
			
			if (fuPian == null)
			{
				Debug.Log("SetFuPianScriptEnable true");
				gameObject.AddComponent<FuPianBehaviour>();
			}
		}
		else
		{
			  // Destroy takes effect at the end of the frame, so the effect still renders this
			  // frame.
			  Object fuPian = gameObject.GetComponent<FuPianBehaviour>();
		
		 		if(fuPian)
		 	{
				Debug.Log("get blur");			
		 		Destroy(fuPian);			
		 	}			
		}
	}
	// Update is called once per frame
	void Update () {
	
	}
}
