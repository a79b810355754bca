/*
 * Shows an on-screen arrow pointing toward the theme's world position whenever none of the theme's
 * content is inside the main camera's view. Update gates the work on a feature flag, the theme
 * manager's flag and the tracking state. CheckIsInView then tests the theme plane, each page
 * widget and each continuing music object in turn, hiding the arrow at the first visible one. When
 * nothing is visible it creates the arrow prefab once, rotates it with SetArrowDirection and
 * places it on an inset screen border found by GetPointOnScreenAdge and the four edge-intersection
 * helpers.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArrowManager : MonoBehaviour {
	private GameObject arrowGo;

	private bool bInView = true;
	/// <summary>
	/// Multiplying a full bounds size by 0.5 gives half-extents, so CheckPosition tests the corners
	/// of a box centred on the position.
	/// </summary>
	private float fOffsetBase = 0.5f;
	private Vector2 vPointCenter = new Vector2(0.5f, 0.5f);
	/// <summary>
	/// Sentinel returned by the edge helpers when their intersection falls outside 0..1; callers
	/// compare only its x.
	/// </summary>
	private Vector2 vPointError = new Vector2(-1, -1);
	/// <summary>
	/// Arrow image size as a fraction of screen height, with both components taken from the image
	/// height; set once when the arrow is created.
	/// </summary>
	private Vector2 vPicSize = new Vector2(0, 0);

	/// <summary>
	/// Any failed condition hides an existing arrow, so it only appears while tracking is active.
	/// </summary>
	void Update () {
		if (MyISARUnity.isSupportRemindArrowOutsideCameraField&&ISARThemeDerivedManager.Instance!=null&&ISARThemeDerivedManager.Instance.isChangeWithTrackingStatus==false&&MyISARUnity.trackingStatus==TrackingStatus.TRACKING) {
			CheckIsInView();
		}else{
			if(arrowGo!=null && arrowGo.activeSelf){
				arrowGo.SetActive(false);
			}
		}
	}

	private void CheckIsInView(){

		// Nothing is checked until every widget on the current page has loaded; until then the
		// arrow stays hidden.
		if (ISARThemeDerivedManager.Instance != null && ISARThemeDerivedManager.Instance.currentPageGameObject != null && ISARThemeDerivedManager.Instance.currentPageGameObject.GetComponent<ISARPageManager>().allWidgetLoaded) {
			if (bInView) {
				bInView = false;
			}

			// Checks run in a fixed order (theme plane, widgets, music), and the first visible
			// object hides the arrow and ends this frame's work.
			if (ISARThemeDerivedManager.Instance.themePlane != null && ISARThemeDerivedManager.Instance.themePlane.activeInHierarchy) {
				if(HasPartIsInView(ISARThemeDerivedManager.Instance.themePlane)){
					bInView = true;
					if(arrowGo!=null && arrowGo.activeSelf){
						arrowGo.SetActive(false);
					}
					return;
				}
			}

			if (ISARThemeDerivedManager.Instance.currentPageGameObject != null) {
				GameObject go = ISARThemeDerivedManager.Instance.currentPageGameObject;
				List<GameObject> widgetArray = go.GetComponent<ISARPageManager>().widgetsArray;
				// Each widget GameObject is expected to carry an ISARWidgetDerivedManager, whose
				// widgetObject is the object actually tested.
				for (int i = 0; i < widgetArray.Count; i++) {
					ISARWidgetDerivedManager tempWidgetOnEverupdate = widgetArray[i].GetComponent<ISARWidgetDerivedManager>();
					if (tempWidgetOnEverupdate.widget.widgetObject != null && tempWidgetOnEverupdate.widget.widgetObject.activeInHierarchy ) {
						if (HasPartIsInView(tempWidgetOnEverupdate.widget.widgetObject)){
							bInView = true;
							if(arrowGo!=null && arrowGo.activeSelf){
								arrowGo.SetActive(false);
							}
							return;
						}
					}
				}
			}
			
			if (ISARThemeDerivedManager.Instance.continueMusicObjects != null) {
				for (int i = 0; i < ISARThemeDerivedManager.Instance.continueMusicObjects.Count; i++) {

					ISARMusicPlayer tempMusic = ISARThemeDerivedManager.Instance.continueMusicObjects[i].GetComponent<ISARMusicPlayer>();
					if(tempMusic.gameObject.activeInHierarchy){
						if (HasPartIsInView(tempMusic.gameObject)){
							bInView = true;
							if(arrowGo!=null && arrowGo.activeSelf){
								arrowGo.SetActive(false);
							}
							return;
						}
					}
				}
			}

			if (arrowGo == null) {
				// The arrow prefab is loaded and instantiated only once and then reused; later
				// frames just toggle it.
				arrowGo = (GameObject)Instantiate(Resources.Load("Prefad/directionArrowUI"));
				arrowGo.name = "directionArrowUI";
				vPicSize = arrowGo.transform.FindChild("arrowImg").GetComponent<RectTransform>().sizeDelta;
				// Example: a 100-pixel-high image on a 1000-pixel-high screen gives (0.1, 0.1).
				vPicSize = new Vector2(vPicSize.y / Screen.height, vPicSize.y / Screen.height);
			}
			
			if (arrowGo != null && !arrowGo.gameObject.activeSelf) {
				arrowGo.SetActive(true);
			}
			
			// Both the rotation and the placement aim at the theme manager's own transform
			// position.
			SetArrowDirection((ISARThemeDerivedManager.Instance.gameObject.transform.position));
			SetArrowPosition(ISARThemeDerivedManager.Instance.gameObject.transform.position);

		}else{
			if(arrowGo!=null && arrowGo.activeSelf){
				arrowGo.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Returns true as soon as one child renderer that Unity reports as visible also passes
	/// CheckPosition against the main camera. Returns false when none does. A null object counts as
	/// in view, so it never triggers the arrow.
	/// </summary>
	private bool HasPartIsInView(GameObject go){
		if (go != null) {
			if(go.transform.GetComponentsInChildren<Renderer>()!=null){
				for(int j=0;j<go.transform.GetComponentsInChildren<Renderer>().Length;j++){
					if(go.transform.GetComponentsInChildren<Renderer>()[j]!=null){
						if(go.transform.GetComponentsInChildren<Renderer>()[j].isVisible){
							Vector3 temp = go.transform.GetComponentsInChildren<Renderer>()[j].transform.position;
							Vector3 boundsSize = go.transform.GetComponentsInChildren<Renderer>()[j].bounds.size;
							// Renderer bounds are already in world space, so no extra scale is
							// applied.
							Vector3 tempScale = new Vector3(1,1,1);
							if(CheckPosition(temp,boundsSize,tempScale)){
								return true;
							}
						}else{
							continue;
						}
					}
				}
				return false;
			}else if(go.transform.GetComponentsInChildren<MeshFilter>()!=null){
				for(int j=0;j<go.transform.GetComponentsInChildren<MeshFilter>().Length;j++){
					if(go.transform.GetComponentsInChildren<MeshFilter>()[j]!=null&&go.transform.GetComponentsInChildren<MeshFilter>()[j].mesh!=null){
						Vector3 temp = go.transform.GetComponentsInChildren<MeshFilter>()[j].transform.position;
						Vector3 boundsSize = go.transform.GetComponentsInChildren<MeshFilter>()[j].mesh.bounds.size;
						// Mesh bounds are local, so the lossy scale converts them to world size;
						// only the first usable mesh decides the result.
						Vector3 tempScale = go.transform.GetComponentsInChildren<MeshFilter>()[j].transform.lossyScale;
						return CheckPosition(temp,boundsSize,tempScale);
					}
				}
			}else if(go.GetComponentsInChildren<Collider>()!=null){
				for(int j=0;j<go.GetComponentsInChildren<Collider>().Length;j++){
					if(go.GetComponentsInChildren<Collider>()[j]!=null){
						return I_Can_See(go.GetComponentsInChildren<Collider>()[j].gameObject);
					}
				}
			}else{
				return IsInView(go.transform.position);
			}

			return true;
		}else{
			return true;	
		}
	}

	/// <summary>
	/// True if the centre or any of the eight corners of the box with half-extents size*scale*0.5
	/// passes IsInView. Example: size (2,2,2) and scale 1 put the corners at position ±1 on each
	/// axis.
	/// </summary>
	private bool CheckPosition(Vector3 position,Vector3 boundSize,Vector3 scale){
		if (IsInView (position+new Vector3(boundSize.x*scale.x,boundSize.y*scale.y,boundSize.z*scale.z)*fOffsetBase)||
			(IsInView(position+new Vector3(boundSize.x*scale.x,boundSize.y*scale.y,-boundSize.z*scale.z)*fOffsetBase) )||
			(IsInView(position+new Vector3(boundSize.x*scale.x,-boundSize.y*scale.y,boundSize.z*scale.z)*fOffsetBase))||
			(IsInView(position+new Vector3(boundSize.x*scale.x,-boundSize.y*scale.y,-boundSize.z*scale.z)*fOffsetBase) )||
			(IsInView(position+new Vector3(-boundSize.x*scale.x,boundSize.y*scale.y,boundSize.z*scale.z)*fOffsetBase) )||
			(IsInView(position+new Vector3(-boundSize.x*scale.x,boundSize.y*scale.y,-boundSize.z*scale.z)*fOffsetBase) )||
			(IsInView(position+new Vector3(-boundSize.x*scale.x,-boundSize.y*scale.y,boundSize.z*scale.z)*fOffsetBase))||
			(IsInView(position+new Vector3(-boundSize.x*scale.x,-boundSize.y*scale.y,-boundSize.z*scale.z)*fOffsetBase) )||
			(IsInView(position))){
			return true;
		}else{
			return false;

		}
	}

	public bool IsInView(Vector3 worldPos)
	{
		// Rejects points behind the camera (dot ≤ 0), since their viewport projection is mirrored.
		// It also requires a 150-pixel inset on every side. Example: on a 1500-pixel-wide screen,
		// x must lie between 0.1 and 0.9.
		Transform camTransform = Camera.main.transform;
		Vector2 viewPos = Camera.main.WorldToViewportPoint (worldPos);
		Vector3 dir = (worldPos - camTransform.position).normalized;
		float dot = Vector3.Dot (camTransform.forward, dir);

		if (dot > 0 && viewPos.x >= (150f/Screen.width) && viewPos.x <= 1f-150f/Screen.width && viewPos.y >= (150f/Screen.height) && viewPos.y <= 1f-150f/Screen.height) {
			return true;
		} else {
			return false;
		}
	}

	private bool I_Can_See(GameObject go){
		// A cheap frustum test against the collider's world bounds runs first; the corner test
		// with the pixel margin only runs if it passes.
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
		if (GeometryUtility.TestPlanesAABB(planes,	go.GetComponent<Collider>().bounds)) {
			Vector3 temp = go.transform.position;
			Vector3 boundsSize = go.transform.GetComponent<Collider>().bounds.size;
			Vector3 tempScale =  new Vector3(1,1,1);
			return CheckPosition(temp,boundsSize,tempScale);
		}else{
			return false;
		}
	}

	/// <summary>
	/// Rotates the arrow by the signed angle from screen-up to the target's offset from screen
	/// centre. Example: a target straight right of centre gives -90. For a target behind the camera
	/// the projection is inverted, so 180 is added.
	/// </summary>
	private void SetArrowDirection(Vector3 worldPos){
		if (arrowGo != null && arrowGo.activeSelf) {
			Vector2 viewPos = Camera.main.WorldToScreenPoint (worldPos);
			viewPos = viewPos - new Vector2 (0.5f * Screen.width, 0.5f * Screen.height);
			Vector3 dir = (worldPos - Camera.main.transform.position).normalized;
			float dot = Vector3.Dot (Camera.main.transform.forward, dir);
			
			Vector2 vector1 = new Vector2 (0, 1);
			
			float fIndex = VectorAngle (vector1, viewPos);
			
			if (dot < 0) {
				fIndex += 180;
			}
			
			arrowGo.transform.FindChild("arrowImg").GetComponent<RectTransform>().eulerAngles = new Vector3(0,0,fIndex);
		}
	}

	private float VectorAngle(Vector2 from, Vector2 to) { 
		float angle;
		// For 2D inputs the cross product's z is from.x*to.y - from.y*to.x. It is negative for
		// clockwise turns, which gives the unsigned Vector2.Angle its sign.
		Vector3 cross = Vector3.Cross(from, to);
		angle = Vector2.Angle(from, to); 
		return cross.z < 0 ? -angle : angle; 
	}

	/// <summary>
	/// Converts the edge point from viewport units to pixel offsets from screen centre. It then
	/// clamps them so half the image stays on screen. Example: an 800x1000 screen and vPicSize.x
	/// 0.1 give a 50-pixel half-size, so fX is limited to ±350.
	/// </summary>
	private void SetArrowPosition(Vector3 worldPos){
		if (arrowGo != null && arrowGo.activeSelf) {
			Vector2 screenPoint2 = GetPointOnScreenAdge(worldPos,Camera.main.WorldToViewportPoint(worldPos));

			float fX = screenPoint2.x*Screen.width-Screen.width/2;
			float fY = screenPoint2.y*Screen.height-Screen.height/2;
			if(fX<-Screen.width/2+vPicSize.x/2f*Screen.height){
				fX = -Screen.width/2+vPicSize.x/2f*Screen.height;
			}
			if(fX>Screen.width/2-vPicSize.x/2f*Screen.height){
				fX = Screen.width/2-vPicSize.x/2f*Screen.height;
			}
			if(fY<-Screen.height/2+vPicSize.y/2f*Screen.height){
				fY = -Screen.height/2+vPicSize.y/2f*Screen.height;
			}
			if(fY>Screen.height/2-vPicSize.y/2f*Screen.height){
				fY = Screen.height/2-vPicSize.y/2f*Screen.height;
			}


			arrowGo.transform.FindChild("arrowImg").GetComponent<RectTransform>().localPosition = new Vector3(fX,fY,0);

		}
	}

	private Vector2 GetPointOnScreenAdge(Vector3 worldPos,Vector2 vPoint2){
		Vector3 dir = (worldPos - Camera.main.transform.position).normalized;
		float dot = Vector3.Dot (Camera.main.transform.forward, dir);
		if(dot<0){
			// A target behind the camera is mirrored through the viewport centre, e.g. (0.2, 0.7)
			// becomes (0.8, 0.3), so the arrow sits on the side the target really lies.
			vPoint2 = vPointCenter*2-vPoint2;
		}
		// The left or right edge is tried first, by the side of x. The top or bottom edge is used
		// only when the side hit falls outside 0..1. If both fail, (0,0) is returned.
		if(vPoint2.x<vPointCenter.x){
			if(GetPointOnLeft(vPoint2).x!=vPointError.x){
				return GetPointOnLeft(vPoint2);
			}
		}else{
			if(GetPointOnRight(vPoint2).x!=vPointError.x){
				return GetPointOnRight(vPoint2);
			}
		}
		
		if(vPoint2.y<vPointCenter.y){
			if(GetPointOnBottom(vPoint2).x!=vPointError.x){
				return GetPointOnBottom(vPoint2);
			}
		}else{
			if(GetPointOnTop(vPoint2).x!=vPointError.x){
				return GetPointOnTop(vPoint2);
			}
		}

		return new Vector2(0,0);
	}

	private Vector2 GetPointOnTop(Vector2 vPoint2){
		// Finds where the line from the centre through the point meets the top edge, inset to y =
		// 1 - vPicSize.y/2, using similar triangles. Example: vPicSize.y 0.1 and point (0.7, 0.9)
		// give fX = 0.2*0.45/0.4 + 0.5 = 0.725.
		float fX = (vPoint2.x - vPointCenter.x) * (1f-vPicSize.y/2-vPointCenter.y) / (vPoint2.y - vPointCenter.y) + 0.5f;
		if (fX > 1f||fX<0f) {
			return vPointError;
		} else {
			return new Vector2(fX, 1f-vPicSize.y/2);
		}
	}

	private Vector2 GetPointOnBottom(Vector2 vPoint2){
		// Same construction against the bottom edge, inset to y = vPicSize.y/2.
		float fX = (vPoint2.x - vPointCenter.x) * (0f+vPicSize.y/2-vPointCenter.y) / (vPoint2.y - vPointCenter.y) + 0.5f;
		if (fX > 1f||fX<0f) {
			return vPointError;
		} else {
			return new Vector2(fX, 0f+vPicSize.y/2);
		}
	}

	private Vector2 GetPointOnLeft(Vector2 vPoint2){
		// Same construction against the left edge, inset to x = vPicSize.x/2, solving for y
		// instead of x.
		float fY = (vPoint2.y - vPointCenter.y) * (0f+vPicSize.x/2-vPointCenter.x) / (vPoint2.x - vPointCenter.x) + 0.5f;
		if (fY > 1f||fY<0f) {
			return vPointError;
		} else {
			return new Vector2(0f+vPicSize.x/2, fY);
		}
	}

	private Vector2 GetPointOnRight(Vector2 vPoint2){
		// Same construction against the right edge, inset to x = 1 - vPicSize.x/2.
		float fY = (vPoint2.y - vPointCenter.y) * (1f-vPicSize.x/2-vPointCenter.x) / (vPoint2.x - vPointCenter.x) + 0.5f;
		if (fY > 1f||fY<0f) {
			return vPointError;
		} else {
			return new Vector2(1f-vPicSize.x/2, fY);
		}
	}
}
