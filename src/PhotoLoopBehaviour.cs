/*
 * Cycles a renderer's main texture through a list of images on a timer. Setting prepearPlay makes
 * Update start UpdateImageTexture, which waits loopTime, steps imageIndex, shows one frame and
 * clears isStart, so the next Update starts another run. ACTION stops after one pass, LOOP wraps
 * with modulo and PINGPONG reverses at the ends. Frame 0 is widgetTexture; other frames are
 * MD5-style names loaded through MyISARUnity.ResourceURLLocal, and remotely fetched ones are
 * written to the local cache. A texture it replaces is destroyed unless it is widgetTexture.
 */
using System;
using UnityEngine;
using System.Collections;

public class PhotoLoopBehaviour : MonoBehaviour {

	private Texture2D mTexture;
	public string[] mPhotoArray;
	public Vector3 baseSize;
	public Vector2[] sizeArray;
	private bool reverse = false;
	public int loopType;
	public float loopTime = 1f;
	public ImageLoopType mImageLoopType = ImageLoopType.LOOP;
	public FastTexture2D fastWidgetTexture;
	private int imageIndex=0;
	private bool isStart = false;
	public bool prepearPlay = false;
	public Texture2D widgetTexture;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
		if ( prepearPlay && !isStart )
		{
			isStart = true;
			StartCoroutine( UpdateImageTexture() );
		}
	}
	
	IEnumerator UpdateImageTexture()
	{
		
		yield return new WaitForSeconds (loopTime);
		imageIndex = reverse ? imageIndex - 1 : imageIndex + 1;
		
		// Modulo wraps the index, so in ACTION mode reaching imageIndex == Length shows frame 0
		// before stopping; with three photos the frames run 1, 2, 0.
		int currentImageIndex = imageIndex % mPhotoArray.Length;
		if (currentImageIndex >= 0 && currentImageIndex < mPhotoArray.Length) {
			
			if ( currentImageIndex == 0 ) {
				this.gameObject.GetComponent<Renderer> ().material.mainTexture = widgetTexture;
			} else {
				string imageURL = mPhotoArray[currentImageIndex];
				
				string resourcePath = MyISARUnity.ResourceURLLocal (imageURL);
				
				WWW www = new WWW(resourcePath);
				yield return www;
				
				if(www.error==null){
					
					mTexture = this.gameObject.GetComponent<Renderer> ().material.mainTexture as Texture2D;
					
					if(mTexture != null && !mTexture.Equals(widgetTexture))
					{
						Destroy(mTexture);
						mTexture = null;
					}

					this.gameObject.GetComponent<Renderer>().material.mainTexture =www.texture;
					
					Resources.UnloadUnusedAssets ();
					//Remote loading save
					if(MyISARUnity.URLIsRemote(resourcePath))
					{
						resourcePath = MyISARUnity.GetResourceSavePath(imageURL,resourcePath);
						
						MyISARUnity.WriteTextureToFile(www.texture,resourcePath);
					}
				} 
				www.Dispose();
				www = null;
			}
			
			
			
			// A y of -1 keeps baseSize. Otherwise z follows the image's aspect ratio: base x of 2
			// with size (400, 300) gives 1.5.
			if(sizeArray[currentImageIndex].y != -1)
			{
				float fHeight = sizeArray[currentImageIndex].y * baseSize.x / sizeArray[currentImageIndex].x;
				
				this.transform.localScale = ISARVector3.nonzero(new Vector3(baseSize.x, baseSize.y, fHeight));
				
			}else
			{
				this.transform.localScale = baseSize;
			}
		}
		
		
		
		if( mImageLoopType == ImageLoopType.ACTION )
		{
			
			// Once imageIndex reaches the array length, isStart stays true, so Update never
			// restarts the coroutine.
			if (imageIndex < mPhotoArray.Length) {
				isStart = false;
			}
			
		} else if ( mImageLoopType == ImageLoopType.LOOP ) {
			isStart = false;
		} else if ( mImageLoopType == ImageLoopType.PINGPONG) {
			if (imageIndex == 0 || imageIndex == mPhotoArray.Length - 1) {
				reverse = !reverse;
			}
			isStart = false;
		}
	}

	void OnApplicationPause(bool pause)
	{
	}
	
	void OnDestroy()
	{
		if ( prepearPlay ) {
			StopCoroutine("UpdateImageTexture");
		}

		mTexture = this.gameObject.GetComponent<Renderer> ().material.mainTexture as Texture2D;

		if (mTexture != null && !mTexture.Equals(widgetTexture)) {
			GameObject.Destroy (mTexture);
			mTexture = null;
		}
	}

	void AsyncLoadTextureFinished(FastTexture2D t)
	{
		if(t.isLoaded)
		{
			UtilDebug.Log ("AsyncLoadTextureFinished ");

			
			
			mTexture = this.gameObject.GetComponent<Renderer> ().material.mainTexture as Texture2D;
			
			if(mTexture != null && !mTexture.Equals(widgetTexture))
			{
				Destroy(mTexture);
				mTexture = null;
			}
			
			this.gameObject.GetComponent<Renderer>().material.mainTexture =t.NativeTexture;
			
			Resources.UnloadUnusedAssets ();
			
			
		}else
		{
			UtilDebug.Log("load fast texture error = "+t.url);
		}
	}
}
