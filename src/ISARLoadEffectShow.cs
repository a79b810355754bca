/*
 * Shows a three-stage loading indicator (start, in progress, finish) driven by progress values
 * pushed in through showJindu. Each stage shows its own effect object, made from the matching
 * effectList prefab, parented beside this object and cached in tempEffectList for later runs. A
 * coroutine moves the shown percentage forward by itself between reports. Invoke timers step from
 * stage 1 to stage 2, and from stage 3 to a full reset in clearEffect. Stage 0 means idle, and
 * stages 1 to 3 map to tempEffectList slots 0 to 2.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ISARLoadEffectShow : MonoBehaviour {
    public List<GameObject> effectList = new List<GameObject>();
    /// <summary>
    /// One slot per stage, filled the first time that stage is shown; effectList needs at least
    /// three prefabs in the same stage order.
    /// </summary>
    public GameObject[] tempEffectList = new GameObject[3];

    //自己预制体
    private GameObject Effect = null;
    /// <summary>
    /// Looked up by a scene search on first access and kept afterwards.
    /// </summary>
    private static ISARLoadEffectShow mLoadEffectShow;
    public static ISARLoadEffectShow Instance {
        get {

            if (mLoadEffectShow == null) {
                mLoadEffectShow = FindObjectOfType(typeof(ISARLoadEffectShow)) as ISARLoadEffectShow;
            }
            return mLoadEffectShow;
        }
    }
    private static ISARLoadEffectShow _single = null;

    private bool isGetData = false;
    private float lastTime = 0;

    public bool isRun = false;
    /// <summary>
    /// 0 is idle, 1 the start effect, 2 the progress effect, 3 the finish effect.
    /// </summary>
    private int stage = 0;
    /// <summary>
    /// The value on display, which may run ahead of curPercent, the last reported value.
    /// </summary>
    private float percent = 0;

    private float curPercent = 0;

    private bool isState = false;

    void Awake() {
        // Only one live instance is allowed; OnDestroy clears _single so a new one can pass this
        // check.
        if (_single != null) {
            throw new UnityException("have loadEffect show");
        }
        _single = this;
    }

    // Use this for initialization
    void Start() {

    }

    IEnumerator runPercent() {
        do {
            if (isRun) {

                // Self-advancing stops at 98, so only a reported value of 100 completes the run;
                // at one tick per 0.5 s, going from 0 to 98 takes about 49 s.
                if (percent < 98) {
                    percent += 1;
                    if (stage == 2)//进行中
                    {
                        ISARPercentVal perventval = Effect.GetComponent<ISARPercentVal>();
                        if (perventval != null)
                            perventval.SetPercent(percent);
                    }
                }
            }
            yield return new WaitForSeconds(0.5f);
        } while (true);
    }

    void beginEffect() {
        stage = 1;
        isRun = true;
        // A cached stage-1 object is reused as it is; only a fresh instance gets the origin
        // position and the loading scale.
        if (tempEffectList[stage - 1] != null)
            Effect = tempEffectList[stage - 1];
        else {
            Effect = Instantiate(effectList[0]);
            Effect.transform.SetParent(base.transform.parent);
            Effect.transform.position = new Vector3(0, 0, 0);
            SetLoadingAnimTrans();
            Effect.transform.localScale = new Vector3(1, 1, 1) * MyISARUnity.fScaleLoadingAndReset;
        }
        Effect.SetActive(true);
        if (tempEffectList[stage - 1] == null)
            tempEffectList[stage - 1] = Effect;
        // After 0.8 s the start effect gives way to the progress effect, or goes straight to the
        // finish effect if 100 was already reported.
        if (percent >= 100)
            base.Invoke("endEffect", 0.8f);
        else
            base.Invoke("middleEffect", 0.8f);
    }

    void middleEffect() {
        if (percent >= 100) {
            isRun = false;
            endEffect();
        }
        else {
            stage = 2;
            if (Effect != null) {
                Effect.SetActive(false);
                Effect = null;
            }
            if (tempEffectList[stage - 1] != null)
                Effect = tempEffectList[stage - 1];
            else {
                Effect = Instantiate(effectList[1]);
                Effect.transform.SetParent(base.transform.parent);
                Effect.transform.position = new Vector3(0, 0, 0);
                SetLoadingAnimTrans();
            }
            // Unlike stage 1, the scale is reapplied here even to a cached object.
            Effect.transform.localScale = new Vector3(1, 1, 1) * MyISARUnity.fScaleLoadingAndReset;
            Effect.SetActive(true);
            // The display starts from the last reported value, not the possibly advanced percent;
            // the stage-2 prefab is expected to carry ISARPercentVal.
            Effect.GetComponent<ISARPercentVal>().SetPercent(curPercent);
            if (tempEffectList[stage - 1] == null)
                tempEffectList[stage - 1] = Effect;
            // Catches a report of 100 that arrived while stage 1 was still showing.
            if (curPercent >= 100) {
                isRun = false;
                endEffect();
            }
        }
    }

    void endEffect() {
        stage = 3;
        if (Effect != null) {
            Effect.SetActive(false);
            Effect = null;
        }
        if (tempEffectList[stage - 1] != null)
            Effect = tempEffectList[stage - 1];
        else {
            Effect = Instantiate(effectList[2]);
            Effect.transform.SetParent(base.transform.parent);
            Effect.transform.position = new Vector3(0, 0, 0);
            SetLoadingAnimTrans();
            Effect.transform.localScale = new Vector3(1, 1, 1) * MyISARUnity.fScaleLoadingAndReset;
        }
        Effect.SetActive(true);
        if (tempEffectList[stage - 1] == null)
            tempEffectList[stage - 1] = Effect;
        // The finish effect stays for 2.8 s before everything resets; CancelInvoke_ClearEffect can
        // stop that reset.
        base.Invoke("clearEffect", 2.8f);
    }

    public void showJindu(float val = 0) {
        isGetData = true;
        lastTime = 0;
        // The first call of a run shows this object and starts the ticking coroutine; isState
        // keeps later calls from starting it again.
        if (!isState) {
            isRun = true;
            base.gameObject.SetActive(true);
            base.StartCoroutine("runPercent");
            isState = true;
        }

        if (stage == 0)//还没开始
        {
            this.beginEffect();
        }
        curPercent = val;
        // percent never moves backward: if it has ticked to 40 and 30 is reported, curPercent
        // becomes 30 but 40 stays on display.
        if (curPercent >= percent) {
            percent = val;
        }
        if (stage == 2)//进行中
        {
            // During stage 1, reports are only stored; middleEffect reads them when its timer
            // fires.
            if (val >= 100) {
                isRun = false;
                endEffect();
            }
            else {
                ISARPercentVal perventval = Effect.GetComponent<ISARPercentVal>();
                perventval.SetPercent(percent);
            }
        }
    }

    public void clearEffect() {
        // Resets all run state so the next showJindu starts again at stage 0; cached stage objects
        // are hidden but kept for reuse.
        if (isState) {
            stage = 0;
            percent = 0;
            curPercent = 0;
            lastTime = 0;
            if (Effect != null) {
                Effect.SetActive(false);
                Effect = null;
            }
            isRun = false;
            base.StopCoroutine("runPercent");
            base.CancelInvoke("middleEffect");
            base.CancelInvoke("OnDestroy");
            isState = false;
            base.gameObject.SetActive(false);
            isGetData = false;
        }
    }

    public void CancelInvoke_ClearEffect() {
        base.CancelInvoke("clearEffect");
    }

    void OnDestroy() {
        // The staged effects (Effect is one of them) hang on the parent: destroy them first.
        for (int i = 0; i < tempEffectList.Length; i++) {
            if (tempEffectList[i] != null)
                UnityEngine.Object.Destroy(tempEffectList[i]);
        }
        // Unity destroys objects at the end of the frame, so clearEffect can still hide the
        // current effect here before it goes.
        this.clearEffect();
        base.StopCoroutine("runPercent");
        if (Effect != null) {
            UnityEngine.Object.Destroy(Effect);
            Effect = null;
        }
        _single = null;
        UnityEngine.Object.Destroy(this);
        UnityEngine.Object.Destroy(base.gameObject);
    }

    /// <summary>
    /// Mirrors the active effect by making x and z negative while keeping their size, so (2, 2, 2)
    /// becomes (-2, 2, -2) and unflipping gives (2, 2, 2) again; repeating either call changes
    /// nothing.
    /// </summary>
    public void EffectFlip(bool isFlip) {
        if (Effect != null && Effect.activeSelf == true) {
            Vector3 currentLocalScale = Effect.transform.localScale;
            if (isFlip) {
                Effect.transform.localScale = new Vector3(-1 * Mathf.Abs(currentLocalScale.x), currentLocalScale.y, -1 * Mathf.Abs(currentLocalScale.z));
            }
            else {
                Effect.transform.localScale = new Vector3(Mathf.Abs(currentLocalScale.x), currentLocalScale.y, Mathf.Abs(currentLocalScale.z));
            }
        }
    }

    public void SetLoadingAnimTrans() {
    }
}
