/*
 * Shows incoming textures one at a time in a column of three dialog clones placed in front of a
 * widget. AddWatchComponent creates the three hidden clones and records their positions, spaced by
 * distance along local z. AddWatchComponentShow queues the texture while a push, an appear
 * animation or a drag is in progress. Otherwise it pushes each visible dialog back by distance and
 * scales a hidden one in with the texture. iTween completion callbacks lower the push counter,
 * hide dialogs that have been pushed twice and take the next queued texture, so textures appear in
 * arrival order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ISARPageDerivedManager : ISARPageManager
{
	private int count = 0;
	private List<GameObject> dialogList = new List<GameObject>();
	private List<Vector3> posList = new List<Vector3>();
	/// <summary>
	/// Spacing in local z between dialog slots; it grows on each AddWatchComponent call.
	/// </summary>
	private int distance = 45;
	/// <summary>
	/// Number of push-back tweens still running.
	/// </summary>
	private int diaMoveCount = 0;
	/// <summary>
	/// Textures waiting to be shown, oldest first.
	/// </summary>
	private List<Texture2D> dialogTexture = new List<Texture2D>();
	/// <summary>
	/// True while a dialog's appear animation runs.
	/// </summary>
	private bool isEndBeginAni = false;

	public override void UpdatePageLoadProgress(float progress)
	{
		ISARDerivedManager.Instance.UpdateLoadingProgress(progress);
	}
	
	public void AddWatchComponent(float val,ISARWidget widget){
		// The offset is (val-1)*30 floored: val 1 adds 0 and val 2 adds 30, so 45 becomes 75.
		distance += Mathf.FloorToInt((val-1)*30);
		Renderer renderer = widget.widgetObject.GetComponent<Renderer>();
		Vector3 max = renderer.bounds.max;
		Vector3 min = renderer.bounds.min;
		// Half the widget's depth plus 35 plus the same offset. For example, a depth of 20 with
		// val 1 gives 10+35+0 = 45.
		float _dis = ((Mathf.Abs(max.z-min.z) / 2f ) + 35f +  Mathf.FloorToInt((val-1)*30));
		
		GameObject go = ISARThemeDerivedManager.Instance.themePlane;
		Bounds themeBounds = go.GetComponent<Renderer>().bounds;

		for(int i = 0; i < 3; i ++){
			GameObject dialog = GameObject.Instantiate(widgetRObject);
			dialog.transform.parent = this.transform;
			if(ISARThemeDerivedManager.Instance.isChangeWithTrackingStatus)
			{
				dialog.transform.localPosition -= ISARThemeDerivedManager.Instance.addV;
			}
		    

			ISARWidgetManager dialogManger = dialog.GetComponent<ISARWidgetManager>();
		
			if (dialogManger != null)
			{
				Vector2 themeImageSize = MyISARUnity.themeImageSize;
				
				Vector2 arThemeSize =  MyISARUnity.arThemeSize;
				
				// Slot i sits one unit above the root at z = root.z + _dis + distance*i. For
				// example, root z 0 with _dis 45 and distance 45 gives 45, 90 and 135.
				Vector3 location = new Vector3(widget.widgetRootPosition.x,widget.widgetRootPosition.y+1,distance*i + widget.widgetRootPosition.z + _dis);
				posList.Add(location);
				dialogManger.ShowWatchComponentDialog(location);
			
				

			}
			widgetsArray.Add(dialog);
			dialogList.Add(dialog);
			// Clones start hidden and are tracked in both widgetsArray and dialogList.
			dialog.SetActive(false);
		}
	}

	public void AddWatchComponentShow(Texture2D textrue){
		if(textrue == null)return;
		// Any running push, appear animation or drag queues the texture for the completion
		// callbacks to replay.
		if(diaMoveCount != 0){
			dialogTexture.Add(textrue);
			return;
		}
		if(isEndBeginAni){
			dialogTexture.Add(textrue);
			return;
		}
		
		if(ISARThemeDerivedManager.Instance.isDraging){
			dialogTexture.Add(textrue);
			return;
		}
		GameObject go = null;
		GameObject dialog = null;
		for(int i = 0; i < dialogList.Count; i ++){
			go = dialogList[i];
			if(!go.activeSelf){
				continue;
			}
			ISARWidgetManager _dialogManger = go.GetComponent<ISARWidgetManager>();
			ISARDialogPrefadComponent dialogPre = _dialogManger.widget.widgetObject.GetComponent<ISARDialogPrefadComponent>();
			// If an active dialog lacks the component, the method returns and the texture is not
			// shown or queued.
			if(dialogPre == null){
				return;
			}
			// Only textured dialogs that are not moving and have been pushed fewer than two times
			// move back by distance over 0.5 s. The tween is named after the object so it can be
			// stopped later.
			if(dialogPre.isInitTexture && dialogPre.moveCount < 2 && !dialogPre.isMove){
				Hashtable hash = new Hashtable();
				Vector3 loc = go.transform.localPosition;
				loc.z = loc.z + distance;
				hash.Add("position",loc);
				hash.Add("islocal",true);
				hash.Add("time",0.5f);
				hash.Add("oncomplete","WatchCompnentAnimationOnComplete");
				hash.Add("oncompletetarget",this.gameObject);
				hash.Add("oncompleteparams",go);
				hash.Add("name",go.name);
				iTween.MoveTo(go,hash);
				dialogPre.isMove = true;
				dialogPre.moveCount++;
				diaMoveCount++;
			}
			
		}
		getWatchComponent(textrue);
	}
	private void getWatchComponent(Texture2D textrue){
		GameObject go = null;
		// Takes the first inactive dialog. If all are active, the loop ends on the last one, which
		// is reused; go stays null only when the list is empty.
		for(int i = 0; i < dialogList.Count; i ++){
			go = dialogList[i];
			if(!go.activeSelf){
				break;
			}
		}
		if(go == null){
			dialogTexture.Add(textrue);
			return;
		}
		
		ISARWidgetManager _dialogManger = go.GetComponent<ISARWidgetManager>();
		ISARDialogPrefadComponent dialogPre = _dialogManger.widget.widgetObject.GetComponent<ISARDialogPrefadComponent>();
		// A reused dialog already pushed twice has its tween stopped and its texture cleared.
		if(dialogPre.moveCount >= 2){
			iTween.StopByName(go.name);
			dialogPre.clearTexture();
		}
		
		go.SetActive(true);
		// New dialogs always start at the first slot.
		go.transform.localPosition = posList[0];
		_dialogManger.initLoc = go.transform.localPosition;
		Vector3 _imageScale = Vector3.one;
		Vector2 themeImageSize = MyISARUnity.themeImageSize;
		Vector2 _arThemeSize = MyISARUnity.arThemeSize;
		// Pixel size divided by screenScale, then mapped from theme-image to AR-theme size. For
		// example, width 200, screenScale 2 and sizes 50/100 give 100*50/100 = 50.
		float _scaleX = textrue.width/MyISARUnity.screenScale;
		float _scaleY = textrue.height/MyISARUnity.screenScale;
		_scaleX = _scaleX*_arThemeSize.x/themeImageSize.x;
		_scaleY = _scaleY*_arThemeSize.y/themeImageSize.y;

		_imageScale.x = _scaleX;
		_imageScale.y = _scaleY;
		Vector3 _initLoc = _dialogManger.initLoc;
		// Offsets the dialog by half its scaled size times 10: with scale 50, x moves +250-15 =
		// +235.
		_initLoc.x = _initLoc.x + _scaleX*10/2f -15f;
		_initLoc.z = _initLoc.z - _scaleY * 10/2f;
		go.transform.localPosition = _initLoc;
		
		dialogPre.SetTexture(textrue,_imageScale);
		Hashtable hash = new Hashtable();
		Vector3 loc = go.transform.localPosition;
		Vector3 oLoc = loc;
		// The dialog starts distance closer at zero scale, then tweens to oLoc and its original
		// scale.
		loc.z = loc.z - distance;
		go.transform.localPosition = loc;
		
		Vector3 s = go.transform.localScale;
		go.transform.localScale = new Vector3(0,0,0);
		hash.Add("position",oLoc);
		hash.Add("islocal",true);
		hash.Add("scale",s);
		hash.Add("time",0.5f);
		hash.Add("easetype",iTween.EaseType.easeInOutQuad);
		hash.Add("oncomplete","WatchCompnentAnimationEndBeginAni");
		hash.Add("oncompletetarget",this.gameObject);
		hash.Add("name",go.name);
		iTween.ScaleTo(go,hash);
		// The move uses a copy without oncomplete, so only the scale tween fires the callback;
		// both share the name, so StopByName stops both.
		hash = (Hashtable)hash.Clone();
		hash.Remove("oncomplete");
		iTween.MoveTo(go,hash);
		// Blocks further shows until the scale tween completes.
		isEndBeginAni = true;
	}
	
	private void WatchCompnentAnimationEndBeginAni(){
		isEndBeginAni = false;
		if(dialogTexture.Count>0){
			Texture2D textrue = dialogTexture[0];
			dialogTexture.RemoveAt(0);
			AddWatchComponentShow(textrue);
		}
	}
	
	private void WatchCompnentAnimationOnComplete(GameObject obj){
		// A dialog pushed fewer than two times just becomes movable again. At two pushes it is
		// cleared and hidden, and the next queued texture runs only once no pushes remain.
		diaMoveCount --;
		
		ISARWidgetManager _dialogManger = obj.GetComponent<ISARWidgetManager>();
		ISARDialogPrefadComponent dialogPre = _dialogManger.widget.widgetObject.GetComponent<ISARDialogPrefadComponent>();
		dialogPre.isMove = false;
		if(dialogPre.moveCount < 2){
			return;
		}
		dialogPre.clearTexture();
		
		obj.SetActive(false);
		if(dialogTexture.Count>0 && diaMoveCount == 0){
			Texture2D textrue = dialogTexture[0];
			dialogTexture.RemoveAt(0);
			AddWatchComponentShow(textrue);
		}
	}
	
	
	protected override void clearWatchComponent(){
		// Resets the lists only when dialogs exist.
		if(dialogList.Count > 0){
			dialogList.Clear();
			count = 0;
			posList.Clear();
			dialogTexture.Clear();
		}
	}
}
