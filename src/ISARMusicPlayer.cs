/*
 * Plays one music track through ISARMusicPlayHelper and spins the owning GameObject with a looping
 * iTween rotation while it plays. LoadMusic must run first: it sets up the helper and moves
 * playStatus to READY. After that, Play, Pause, Stop and PlayerDidPlayFinished change the status
 * and start, pause, resume or stop the spin to match. OnApplicationPause pauses playback when the
 * app is suspended and restarts it on return, using oldPlayStatus to remember that it had been
 * playing.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
/*IOS*/

public class ISARMusicPlayer : MonoBehaviour {

    public MusicPlayStatus playStatus;
    public string musicURLString; 
    private ISARMusicPlayHelper musicPlayHelper;
    public bool mContinuePlay;
    public bool mAutoPlay;
    public MusicPlayStatus oldPlayStatus;
    // Use this for initialization
    void Awake() {
        musicPlayHelper = new ISARMusicPlayHelper();
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// The helper must be initialized before ISARLoadMusic; continuePlay is kept for OnDestroy,
    /// which skips Stop when it is set.
    /// </summary>
    public void LoadMusic(String widgetID, String musicURL, bool playback, bool autoPlay,bool continuePlay) {
        mContinuePlay = continuePlay;
        musicURLString = musicURL;
        musicPlayHelper.ISARMusicPlayerInit(musicURL,widgetID,autoPlay);
        musicPlayHelper.ISARLoadMusic(playback);
        playStatus = MusicPlayStatus.READY;
        mAutoPlay = autoPlay;
        if (autoPlay) {
            Play();
        }
    }

    public void Play() {
        // Status checks rely on the enum's declared order, so only values at or after ERROR pass;
        // PLAYING is excluded so a repeated Play neither restarts the helper nor builds a second
        // tween.
        if (playStatus >= MusicPlayStatus.ERROR && playStatus != MusicPlayStatus.PLAYING) {
            playStatus = MusicPlayStatus.PLAYING;
            musicPlayHelper.ISARPlayMusic();
            iTween anim = this.gameObject.GetComponent<iTween>();
            // An existing iTween component means a spin was built earlier and paused, so it is
            // resumed instead of creating another one.
            if (anim) {
                iTween.Resume(gameObject);
            } else {
                Vector3 rotateAmount = new Vector3(0, 1, 0);
                
                Hashtable ht = new Hashtable();
                // RotateBy takes amounts in full turns, so with these settings the object loops
                // one full turn about its local Y axis every 2 seconds at constant speed.
                ht.Add("amount", rotateAmount);
                ht.Add("time", 2);
                ht.Add("delay", 0);
                ht.Add("islocal", true);
                ht.Add("easetype", iTween.EaseType.linear);
                ht.Add("looptype", iTween.LoopType.loop);
                ht.Add("repeatcount", 0);
                ht.Add("id",  "0123456789");
                iTween.RotateBy(this.gameObject, ht);
            }
        }
    }

    public void ResetTween() {
        Vector3 rotateAmount = new Vector3(0, 1, 0);
        Hashtable ht = new Hashtable();
        ht.Add("amount", rotateAmount);
        ht.Add("time", 2);
        ht.Add("delay", 0);
        ht.Add("islocal", true);
        ht.Add("easetype", iTween.EaseType.linear);
        ht.Add("looptype", iTween.LoopType.loop);
        ht.Add("repeatcount", 0);
        ht.Add("id", "0123456789");
		iTween.RotateBy(this.gameObject, ht);
    }

    public void Pause() {
        if (playStatus >= MusicPlayStatus.ERROR) {
            playStatus = MusicPlayStatus.PAUSED;
            musicPlayHelper.ISARPauseMusic();
            iTween.Pause(this.gameObject);
        }
    }

    public void PlayerDidPlayFinished() {
        if (playStatus >= MusicPlayStatus.ERROR) {
            // End of track only stops the spin and marks PAUSED; the helper is not deinitialized,
            // so Play can start the track again.
            playStatus = MusicPlayStatus.PAUSED;
            iTween.Pause(this.gameObject);
        }
    }

    public void Stop() {
        if (playStatus >= MusicPlayStatus.ERROR) {
            playStatus = MusicPlayStatus.STOP;
            musicPlayHelper.ISARDeinitMusicPlayer();
            iTween.Stop(this.gameObject);
        }
    }

    public void OnApplicationPause(bool pause) {
        
        // When the theme manager ties visibility to tracking status, this handler leaves playback
        // alone.
        if (ISARThemeDerivedManager.Instance != null && ISARThemeDerivedManager.Instance.isChangeWithTrackingStatus == true) {
            return;
        }
        if (pause) {
            if (playStatus == MusicPlayStatus.PLAYING) {
                // The check keeps an earlier remembered PLAYING from being overwritten.
                if (oldPlayStatus != MusicPlayStatus.PLAYING) {
                    oldPlayStatus = playStatus;
                }
                Pause();
            }
        } else {
            // Playback restarts only if it was playing when the app paused and global audio is not
            // paused. oldPlayStatus then becomes PAUSED, so a second resume with no new pause in
            // between does not call Play again.
            if (oldPlayStatus != MusicPlayStatus.PLAYING || AudioListener.pause != false) {
                return;
            }
            Play();
            oldPlayStatus = MusicPlayStatus.PAUSED;
        }
    }

    void OnDestroy() {
        // With continuePlay set, the helper is left running and music outlives this object.
        if (playStatus >= MusicPlayStatus.ERROR && !mContinuePlay) {
            Stop();
        }
    }
}
