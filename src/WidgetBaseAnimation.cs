/*
 * Holds one animation step parsed from a JSON object: LoadBaseAnimationData reads each known key
 * it finds and leaves the matching field at its default otherwise. Integer codes are cast straight
 * to the AnimationType, AnimationDirection and iTween enums, vectors are read from numeric arrays
 * that may mix ints and doubles, and for path animations the point list is copied into two
 * parallel arrays.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

// loadBaseAnimationData
public class WidgetBaseAnimation
{
	public AnimationType animationType;
	public iTween.LoopType loopType;
	public AnimationDirection animationDirection;
	public int repeatCount=1;
	public iTween.EaseType easeType = iTween.EaseType.easeInOutQuad;
	public Vector4 startValue = Vector4.zero;
	public Vector4 endValue = Vector4.zero;
	public Vector3 anchorPoint = new Vector3(0f, 0f, 0f);
	public Vector3[] paths;
	public Vector3[] oPaths;
	public bool orienttopath= true;
	
	public WidgetBaseAnimation(){
		
	}
	
	public void LoadBaseAnimationData(JsonData baseAnimation){
		
		// EnsureDictionary provides the key set used by the Contains checks below.
		IDictionary  idict= baseAnimation.EnsureDictionary();
		
		UtilDebug.Log ("LoadBaseAnimationData : " + baseAnimation.ToJson ());
		
		if (idict.Contains ("type")) {
			// Codes are cast without range checks, so the JSON numbers must match the enum values.
			int type = (Int32)baseAnimation ["type"];
			animationType = (AnimationType)type;
		}
		
		if (idict.Contains ("direction")) {
			int direction = (Int32)baseAnimation ["direction"];
			animationDirection = (AnimationDirection)direction; 
		}
		
		if(idict.Contains ("tween")){
			int tween = (Int32) baseAnimation["tween"];
			easeType = (iTween.EaseType)tween;
			
		}
		
		if (idict.Contains ("loop_type")) {
			int loop_type = (Int32)baseAnimation ["loop_type"];
			loopType = (iTween.LoopType)loop_type; 
		
			// repeat_count is read only when loop_type is also present.
			if(idict.Contains ("repeat_count")){
			repeatCount = (Int32)baseAnimation ["repeat_count"];
			}
		}
		
		if (idict.Contains ("start")) {
			JsonData arrayStart = baseAnimation ["start"];
			// Arrays of 2 to 4 numbers fill Vector4 components by index, e.g. [1, 2.5] gives (1,
			// 2.5, 0, 0) from the zero default; other lengths leave startValue unchanged.
			if (arrayStart.IsArray && arrayStart.Count >= 2 && arrayStart.Count < 5) {
				for (int i = 0; i < arrayStart.Count; i++) {
					double valueOfArray = arrayStart [i].IsInt ? (int)arrayStart [i] : (double)arrayStart [i];
					startValue [i] = (float)valueOfArray;
				}
				
			}
		}
		
		if (idict.Contains ("end")) {
			JsonData arrayEnd = baseAnimation ["end"];
			if (arrayEnd.IsArray && arrayEnd.Count >=2 && arrayEnd.Count < 5) {
				for (int i =0; i < arrayEnd.Count; i++) {
					double valueOfArray = arrayEnd [i].IsInt ? (int)arrayEnd [i] : (double)arrayEnd [i];
					endValue [i] = (float)valueOfArray;
				}
			}
			
		}
		
		if (idict.Contains ("anchor_point")) {
			JsonData arrayAnchorPoint = baseAnimation ["anchor_point"];
			// Needs at least three entries; only the first three are used and any extra ones are
			// ignored.
			if (arrayAnchorPoint.IsArray && arrayAnchorPoint.Count > 2) {
				double valueOfX = arrayAnchorPoint [0].IsInt ? (int)arrayAnchorPoint [0] : (double)arrayAnchorPoint [0];
				double valueOfY = arrayAnchorPoint [1].IsInt ? (int)arrayAnchorPoint [1] : (double)arrayAnchorPoint [1];
				double valueOfZ = arrayAnchorPoint [2].IsInt ? (int)arrayAnchorPoint [2] : (double)arrayAnchorPoint [2];
				anchorPoint = new Vector3 ((float)valueOfX, (float)valueOfY, (float)valueOfZ);
			}
		}
		
		// Relies on type having been read above from the same object, so path points are ignored
		// unless type is PATH.
		if (animationType == AnimationType.PATH) {
			if (idict.Contains ("app_points")) {
				JsonData pathPoints = baseAnimation ["app_points"];
				if (pathPoints.IsArray && pathPoints.Count >= 2) {
					Vector2 themeImageSize = MyISARUnity.themeImageSize;
					Vector2 themeSize = MyISARUnity.arThemeSize;
					// Both arrays get one slot per point; a point with fewer than three entries
					// leaves its slot as Vector3.zero. Vector3 is a struct, so the two arrays hold
					// independent copies.
					paths = new Vector3[pathPoints.Count];
					oPaths = new Vector3[pathPoints.Count];
					for(int i = 0; i < pathPoints.Count; i++)
					{
						JsonData pathPoint = pathPoints[i];
						if(pathPoint.IsArray && pathPoint.Count >= 3)
						{
							float x=0;
							if(pathPoint[0].IsInt){
								x=(int)pathPoint[0];
							}else{
								x=(float)(double)pathPoint[0];
							}
							float y=0;
							if(pathPoint[1].IsInt){
								y=(int)pathPoint[1];
							}else{
								y=(float)(double)pathPoint[1];
							}
							float z=0;
							if(pathPoint[2].IsInt){
								z=(int)pathPoint[2];
							}else{
								z=(float)(double)pathPoint[2];
							}
							oPaths[i]= new Vector3(x,y,z);
							paths[i] =  new Vector3(x,y,z);
						}
					}
				}
			}
			
			
			if(idict.Contains("auto_rotate")){
				// Only the value 1 keeps path orientation on; any other integer turns it off.
				orienttopath=1==(int)baseAnimation["auto_rotate"];
			}
		}
		
		
		
	}
}
