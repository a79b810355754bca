/*
 * Shows a loading indicator. iTween first scales the object with an ease-out-back over one second.
 * Its completion callback sets runAnimation, and from then on Update advances a frame timer every
 * frame. The timer swaps the material texture through numbered frames loaded from Resources,
 * playing forward and back.
 */
using UnityEngine;
using System.Collections;

public class LoadingAnimation : MonoBehaviour {
		
	public float fps =10;
	public int LoadingFramesCount;
	
	int currentIndex = 0;
	
	public string fileName = "LoadingTexture";
	public Texture frameTexture;
	
	float animationTime = 0.0f;
	
	public bool runAnimation = false;
	
	bool reverse = false;
	
	// Use this for initialization
	void Start () {
		
		Hashtable args = new Hashtable();
		args.Add("scale",new Vector3(0.8f,0.8f,0.8f));
		args.Add("time",1.0f);
		args.Add("easetype",iTween.EaseType.easeOutBack);
		// iTween invokes this method by name on the oncompletetarget object, so renaming
		// AnimationOnComplete breaks the handoff.
		args.Add("oncomplete","AnimationOnComplete");
		args.Add("oncompletetarget",gameObject);
		
		iTween.ScaleTo(gameObject,args);
	}
	
	public void AnimationOnComplete()
	{
		runAnimation = true;
	}
	
	// Update is called once per frame
	void Update () {
		
		if(runAnimation)
		{
			StartCoroutine(FrameAnimation());
		}
	}
	
	IEnumerator FrameAnimation()
	{

		 animationTime += Time.deltaTime;
		        // At the default fps of 10, a new frame is chosen once at least 0.1 seconds have
		        // accumulated.
		        if(animationTime >= (1 / fps)){

		            animationTime = 0;

		            // The index moves before it is used. With LoadingFramesCount 3 it runs 1, 2
		            // (flip), 1, 0 (flip), 1, so frame 0 appears only on the way back.
		            currentIndex = reverse ? currentIndex - 1 : currentIndex + 1;

		            if(currentIndex >= 0 && currentIndex < LoadingFramesCount){

		                // With the default fileName, index 2 loads
		                // "LoadingImage/LoadingTexture_2".
		                string textureName = "LoadingImage/" +fileName + "_" + currentIndex;

		                frameTexture = (Texture)Resources.Load(textureName);
		                yield return frameTexture;

		                if(frameTexture ==null)
		                {
		                    Debug.Log("not get texture  fileName = "+textureName);
		                }

		                GetComponent<Renderer>().material.mainTexture = frameTexture;
		                Resources.UnloadUnusedAssets();

		                if(currentIndex == 0 || currentIndex == LoadingFramesCount - 1){
		                    reverse = !reverse;
		                }

		            }

		        }
	}
	
	void OnDestroy()
	{
		if(frameTexture != null)
		{
			Object.Destroy(frameTexture);
			frameTexture=null;
		}
	}
	
}
