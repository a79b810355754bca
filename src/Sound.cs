/*
 * Holds a global sound player: Start makes sure there is an AudioSource and sets Single, so Single
 * is null before Start and points to the last instance started. PlaySound plays the clip at the
 * given list index unless isPauseSound is set, which GameController.PauseSound controls.
 */
using System.Collections.Generic;
using UnityEngine;

public class Sound : MonoBehaviour {

    public List<AudioClip> soundList = new List<AudioClip>();
    public bool isPauseSound;
    public static Sound Single;

    private AudioSource audioSource;
    // Use this for initialization
    void Start () {

        audioSource = this.gameObject.GetComponent<AudioSource>();
        if(audioSource == null)
        {
            audioSource = this.gameObject.AddComponent<AudioSource>();
        }
        Single = this;
    }
	
	// Update is called once per frame
	void Update () {
		
	}
    /// <summary>
    /// 播放声音
    /// </summary>
    /// <param name="type"></param>
    public void PlaySound(int type)
    {
        if (!isPauseSound)
        {
            audioSource.clip = soundList[type];
            audioSource.Play();
        }
    }
}
