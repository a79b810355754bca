/*
 * Parses a group of animation steps from JSON: LoadGroupAnimation reads timing and music settings,
 * then builds one WidgetBaseAnimation per entry of an_types and appends it to
 * widgetAnimationGroup. Fields absent from the JSON keep their defaults, and several public
 * fields, such as delayTime, the two flags and soundEffectClip, are not set here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

// loadGroupAnimation
public class WidgetGroupAnimation
{
	public List<WidgetBaseAnimation> widgetAnimationGroup = new List<WidgetBaseAnimation>();
	public float duration;// duration for widget group animation
	public iTween.EaseType easeType = iTween.EaseType.easeInOutQuad;
	/// <summary>
	/// Stays -1 unless start_time is present.
	/// </summary>
	public float startTime=-1;
	public float delayTime;
	public bool isMadeAnimation;
	public bool isDisappearAnimation;
	
	public MusicType musicType;
	
	public string soundEffectURL;
	public AudioClip soundEffectClip;

	public WidgetGroupAnimation()
	{
		
	}
	
	// 加载动画组数据
	public void LoadGroupAnimation(JsonData groupAnimationData){

		IDictionary  idict= groupAnimationData.EnsureDictionary();
		
		// loadStartTime
		if (idict.Contains ("start_time")) {
			// Ints and doubles are both accepted and stored as float.
			double st = groupAnimationData ["start_time"].IsInt ? (int)groupAnimationData ["start_time"] : (double)groupAnimationData ["start_time"];
			startTime = (float)st;
		}

		// loadDuration
		if (idict.Contains ("duration")) {
			double d = groupAnimationData ["duration"].IsInt ? (int)groupAnimationData ["duration"] : (double)groupAnimationData ["duration"];
			duration = (float)d;
			UtilDebug.Log ("LoadGroupAnimation duration : "+duration);
		}
		// loadMusic
		if (idict.Contains ("if_music")) {
			int ifMusic = (int)groupAnimationData ["if_music"];
			UtilDebug.Log ("if_music = " + ifMusic);
			musicType = (MusicType)ifMusic;
			// A custom music type needs a non-empty md5 string, which is kept in soundEffectURL;
			// otherwise the type falls back to MUSICTYPE_NONE.
			if (musicType == MusicType.MUSICTYPE_CUSTOM) {
				if (idict.Contains ("md5") && groupAnimationData ["md5"] != null
					&& !((string)groupAnimationData ["md5"]).Equals (string.Empty)) {
					soundEffectURL = (string)groupAnimationData ["md5"];
				} else {
					musicType = MusicType.MUSICTYPE_NONE;
				}
			}
		}
		
		// map base an_types
		JsonData arrayBaseAnimations = idict.Contains ("an_types") ? groupAnimationData ["an_types"] : new JsonData ();
		if (arrayBaseAnimations.IsArray) {
			AddBaseAnimation (arrayBaseAnimations);
		}
		
		
	}
	
	// add baseAnimationarray 
	private void AddBaseAnimation(JsonData baseAnimationsData)
	{
		// Steps are appended in array order; calling LoadGroupAnimation again adds to the existing
		// list rather than replacing it.
		for (int i = 0; i < baseAnimationsData.Count; i++) {
			JsonData baseAnimationData = baseAnimationsData [i];
			
			WidgetBaseAnimation baseAnimation = new WidgetBaseAnimation ();
			baseAnimation.LoadBaseAnimationData (baseAnimationData);
			widgetAnimationGroup.Add (baseAnimation);
		}
	}
	
	public void DestoryGroupAnimation(){
		// Only empties the list; timing and music fields are left as they are.
		widgetAnimationGroup.Clear ();	
	}
}
