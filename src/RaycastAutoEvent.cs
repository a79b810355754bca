/*
 * Runs gaze-based clicking in the panoramic AR theme: each frame it checks that the feature is on
 * and that the theme is panoramic and tracking, otherwise it hides the reticle and resets. Every
 * intervalTime seconds it casts a ray from the reticle's screen position and keeps the hit object
 * only if it is registered in listRaycastEventData and its widget accepts touch. While the same
 * object stays hit, a timer from beginTime shows a trigger effect after beganPlayAnimTime and,
 * after totalTime, broadcasts a click once per gaze. TouchDatas is a separate holder of
 * touch-gesture state and thresholds.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class RaycastAutoEvent : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance; an object can only be gazed at or clicked if some entry's go
    /// matches it.
    /// </summary>
    public static List<RaycastEventData> listRaycastEventData = new List<RaycastEventData>();
    /// <summary>
    /// When false, each Update hides the reticle and clears the gaze state before doing anything
    /// else.
    /// </summary>
    public static bool isSupportRaycastEvent = true;

    private Vector2 vCheckRaycastPositon = new Vector2(Screen.width / 2, Screen.height / 2);

    /// <summary>
    /// Object hit on the previous check; the gaze timer runs only while the new hit equals this.
    /// </summary>
    private GameObject currCheckGo = null;
    /// <summary>
    /// Set by Click to the clicked object, which blocks further clicks until the gaze leaves and
    /// comes back.
    /// </summary>
    private GameObject currControl_Go = null;
    private GameObject raycastUIGo = null;
    private GameObject texiaoGo = null;
    /// <summary>
    /// Last state passed to PlayTriggerAnim, so the hide coroutine is started or stopped only on a
    /// change.
    /// </summary>
    private bool bPlayTriggerAnim = false;
    private GameObject goCheckInArea = null;
    private GameObject goAhcherCheckInArea = null;


    /// <summary>
    /// With the defaults (2 and 0.5), the effect shows 0.5 s after the gaze starts and the click
    /// fires after 2 s.
    /// </summary>
    public float totalTime = 2f;
    public float beganPlayAnimTime = 0.5f;
    /// <summary>
    /// Time of the last raycast check; starting at -1 lets the first Update check at once.
    /// </summary>
    public float currTime = -1;
    public float beginTime = -1;
    public float intervalTime = 0.1f;//多少秒检查一次射线碰撞

    void Update()
    {
        if (!isSupportRaycastEvent)
        {
            if (raycastUIGo != null)
                raycastUIGo.SetActive(false);
            ResetDatas();
            return;
        }
        if (raycastUIGo == null)
            CreateRaycastUIGo();
        // The reticle is only shown in the panoramic theme while tracking; any other state also
        // resets the gaze.
        if (ISARThemeDerivedManager.Instance && MyISARUnity.themeMode == ThemeMode.FOUREIGHT_PANORAMIC && MyISARUnity.trackingStatus == TrackingStatus.TRACKING)
            raycastUIGo.SetActive(true);
        else
        {
            raycastUIGo.SetActive(false);
            ResetDatas();
            return;
        }

        // Throttles the raycast to at most one check per intervalTime seconds; frames in between
        // change nothing.
        if (Time.time - currTime > intervalTime)
        {
            currTime = Time.time;
            // Without the "Canvas/raycastUI0" child there is nothing to aim from, so it counts as
            // no hit.
            if (raycastUIGo != null && raycastUIGo.transform.FindChild("Canvas/raycastUI0") != null)
                goAhcherCheckInArea = CheckInArea(raycastUIGo.transform.FindChild("Canvas/raycastUI0").position);
            else
                goAhcherCheckInArea = null;

            // Resets when the hit is missing, inactive, not a listener, or the theme manager
            // reports isChangeWithTrackingStatus.
            if (goAhcherCheckInArea == null || !goAhcherCheckInArea.activeInHierarchy || !IsListenerGo(goAhcherCheckInArea) || (ISARThemeDerivedManager.Instance != null && ISARThemeDerivedManager.Instance.isChangeWithTrackingStatus))
            {
                ResetDatas();
                return;
            }

            if (currCheckGo == goAhcherCheckInArea)//是检查的碰撞物
            {
                // Once clicked, currControl_Go equals currCheckGo and this whole branch is
                // skipped.
                if (currControl_Go != currCheckGo)
                {//没有click的对象
                    if (Time.time - beginTime > totalTime)
                    {
                        PlayTriggerAnim(false);
                        if (listRaycastEventData != null && listRaycastEventData.Count > 0)
                        {

                            // The loop does not break, so duplicate entries for one object are
                            // each clicked, unless a Click that resets clears currCheckGo first.
                            for (int i = 0; i < listRaycastEventData.Count; i++)
                            {
                                if (currCheckGo == listRaycastEventData[i].go)
                                {
                                    SetStatusAncher(1);
                                    Click(listRaycastEventData[i]);
                                }
                            }

                        }
                    }
                    else if (Time.time - beginTime > beganPlayAnimTime)
                    {
                        PlayTriggerAnim(true);
                    }
                    else
                    {
                        PlayTriggerAnim(false);
                    }

                }
            }
            else
            {
                // A different object was hit: restart the timer from now and set reticle status 2.
                PlayTriggerAnim(false);
                currCheckGo = goAhcherCheckInArea;
                currControl_Go = null;
                beginTime = Time.time;
                SetStatusAncher(2);
            }
        }


    }
    /// <summary>
    /// Moving beginTime to now, not just clearing the targets, makes any later gaze time from a
    /// fresh start.
    /// </summary>
    private void ResetDatas()
    {
        PlayTriggerAnim(false);
        currCheckGo = null;
        currControl_Go = null;
        SetStatusAncher(-1);
        beginTime = Time.time;
    }
    private void CreateRaycastUIGo()
    {
        if (raycastUIGo == null)
        {
            raycastUIGo = (GameObject)Instantiate(Resources.Load("Prefad/raycastUI"));
            raycastUIGo.name = "raycastUI";
        }
    }
    private void CteateAncherEffect()
    {
        if (texiaoGo == null)
        {
            texiaoGo = (GameObject)Instantiate(Resources.Load("Prefad/ancherEffect"));
            texiaoGo.name = "ancherEffect";

            // Gives the effect's frame animation the time left between showing it and the click,
            // 1.5 s with the defaults.
            FrameAnimControl.animPlayTime = totalTime - beganPlayAnimTime;
        }
    }
    /// <summary>
    /// Adds a non-looping AudioSource that does not play on awake if missing, loads the clip only
    /// once, and does not restart a clip already playing.
    /// </summary>
    private void PlaySound()
    {
        if (raycastUIGo == null)
            CreateRaycastUIGo();
        if (raycastUIGo != null)
        {
            if (raycastUIGo.GetComponent<AudioSource>() == null)
            {
                raycastUIGo.AddComponent<AudioSource>();
                raycastUIGo.GetComponent<AudioSource>().playOnAwake = false;
                raycastUIGo.GetComponent<AudioSource>().loop = false;
            }
            if (raycastUIGo.GetComponent<AudioSource>().clip == null)
                raycastUIGo.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Sound/ancherEffectSound");
            if (raycastUIGo.GetComponent<AudioSource>() != null && raycastUIGo.GetComponent<AudioSource>().clip != null && !raycastUIGo.GetComponent<AudioSource>().isPlaying)
                raycastUIGo.GetComponent<AudioSource>().Play();
        }
    }
    /// <summary>
    /// Adds AncherControl on first use; Update and ResetDatas pass -1 on reset, 2 when a new object
    /// is hit and 1 just before a click.
    /// </summary>
    private void SetStatusAncher(int status)
    {
        if (raycastUIGo != null)
        {
            if (raycastUIGo.GetComponent<AncherControl>() == null)
                raycastUIGo.AddComponent<AncherControl>();
            if (raycastUIGo.GetComponent<AncherControl>() != null)
            {
                raycastUIGo.GetComponent<AncherControl>().StatusAncher = status;
            }
        }
    }


    /// <summary>
    /// True only if the object is registered and GetActionType returns 1 for it.
    /// </summary>
    private bool IsListenerGo(GameObject go)
    {
        if (listRaycastEventData != null && listRaycastEventData.Count > 0)
        {
            for (int i = 0; i < listRaycastEventData.Count; i++)
            {
                if (listRaycastEventData[i].go == go && GetActionType(go) == 1)
                    return true;
            }
        }
        return false;
    }


    /// <summary>
    /// An entry with isClick false resets instead; the next check treats the same hit as new, so
    /// the gaze timer keeps cycling without clicking.
    /// </summary>
    private void Click(RaycastEventData red)
    {
        if (!red.isClick)
        {
            ResetDatas();
            return;
        }
        currControl_Go = red.go;
        MessengerRayEvent.Broadcast<GameObject>("Raycast_Event_Click", red.go);
    }

    /// <summary>
    /// The effect's active state is set on every call; only the coroutine start or stop depends on
    /// a change.
    /// </summary>
    private void PlayTriggerAnim(bool b)
    {
        if (texiaoGo == null)
            CteateAncherEffect();
        if (texiaoGo != null)
        {
            texiaoGo.SetActive(b);
            if (bPlayTriggerAnim == b)
                return;
            bPlayTriggerAnim = b;
            if (b)
                StartCoroutine("HideTriggerAnim");
            else
                StopCoroutine("HideTriggerAnim");
        }
    }
    /// <summary>
    /// Skips a frame, then waits until totalTime - beganPlayAnimTime has passed since beginTime or
    /// the effect was hidden, then hides it.
    /// </summary>
    IEnumerator HideTriggerAnim()
    {
        yield return null;
        while ((Time.time - beginTime) < (totalTime - beganPlayAnimTime) && texiaoGo != null && texiaoGo.activeInHierarchy)
        {
            yield return new WaitForEndOfFrame();
        }
        if (texiaoGo != null)
        {
            texiaoGo.SetActive(false);
        }
    }


    /// <summary>
    /// Casts from the main camera through the screen point against every layer except "slamhit" and
    /// returns the nearest collider's object, or null if nothing is hit.
    /// </summary>
    private GameObject CheckInArea(Vector2 posi)
    {
        GameObject ans = null;
        RaycastHit hit = new RaycastHit();
        Ray ray = Camera.main.ScreenPointToRay(posi);
        int mask = 1 << LayerMask.NameToLayer("slamhit");
        mask = ~mask;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, mask))
        {
            ans = hit.collider.gameObject;
        }
        return ans;
    }


    /// <summary>
    /// Looks for the widget manager on the hit object's parent; failing that, on the parent of a
    /// video player found on that parent; 0 if neither exists.
    /// </summary>
    private int GetActionType(GameObject go)
    {
        int actionType = 0;
        ISARWidgetManager isarwidgetmanager = go.transform.parent.gameObject.GetComponent<ISARWidgetManager>();
        if (isarwidgetmanager) //image, gif, 3dmodel
        {
            actionType = GetWidgetIsBeTouchType(isarwidgetmanager);
        }
        else //video(youku, video file), music(netmusic, music file)
        {

            ISARVideoPlayer isarvideoplayer = go.transform.parent.GetComponent<ISARVideoPlayer>();
            if (isarvideoplayer)
            {
                ISARWidgetManager isarwidgetmanager2 = isarvideoplayer.transform.parent.gameObject.GetComponent<ISARWidgetManager>();
                if (isarwidgetmanager2)
                {
                    actionType = GetWidgetIsBeTouchType(isarwidgetmanager2);
                }
            }
        }
        return actionType;
    }

    /// <summary>
    ///　是否可以响应Touch
    /// </summary>
    /// <param name="iSARWidgetManager"></param>
    /// <returns>1可以 0不可以</returns>
    public int GetWidgetIsBeTouchType(ISARWidgetManager iSARWidgetManager)
    {
        ISARWidget isarwidget = iSARWidgetManager.widget;
        int type = 0;

        // A widget whose disappear animations are playing never accepts touch.
        if (iSARWidgetManager.isDisappearAnimationsPlaying == true)
            return type;

        // Video, music and red-packet widgets always accept; image-like, text and model widgets
        // depend on their action type; any other type gives 0.
        switch (isarwidget.widgetType)
        {
            case Widget_Type.IMAGE:
            case Widget_Type.GIFIMAGE:
            case Widget_Type.CUSTOM:
            case Widget_Type.CUSTOM_SHAPE:
            case Widget_Type.PICTURE:
            case Widget_Type.TEXTCONTROL:
                type = CustomTouchAction(iSARWidgetManager);
                break;
            case Widget_Type.VIDEO:
                type = 1;
                break;
            case Widget_Type.MUSIC:
                type = 1;
                break;
            case Widget_Type.MODEL:
                type = CustomTouchAction(iSARWidgetManager);
                break;
            case Widget_Type.REDPACKET:
                type = 1;
                break;
        }


        return type;
    }

    /// <summary>
    /// Returns 1 for trigger, jump-page, link-style and other interactive actions; video, 3D,
    /// music, picture, text, graph, line and unlisted action types give 0.
    /// </summary>
    private int CustomTouchAction(ISARWidgetManager iSARWidgetManager)
    {
        ISARWidget isarwidget = iSARWidgetManager.widget;
        int type = 0;
        switch (isarwidget.widgetActionType)
        {
            case ActionType.VIDEO:
                break;
            case ActionType.THREE_D:
                break;
            case ActionType.MUSIC:
                break;
            case ActionType.PICTURE:
                break;
            case ActionType.TEXT:
                break;
            case ActionType.TRIGGER:
                type = 1;
                break;
            case ActionType.GRAPH:
                break;
            case ActionType.LINE:
                break;
            case ActionType.JUMP_PAGE:
                type = 1;
                break;
            case ActionType.CALL:
            case ActionType.LINK:
            case ActionType.GEO:
            case ActionType.EXPAND:
            case ActionType.ALBUM:
            case ActionType.APP_DOWNLOAD:
            case ActionType.VIDEO_EXT:
                type = 1;
                break;
            case ActionType.TEXTURE_CHANGE:
                type = 1;
                break;
            case ActionType.PLAY_ANIMATION:
                type = 1;
                break;
            case ActionType.NOWDIGETS_ACTION:
                type = 1;
                break;
            case ActionType.WATCH_COMPONENT:
                type = 1;
                break;
            case ActionType.LOOK_NEAR:
                type = 1;
                break;
            case ActionType.FORM_CONTENT:
                type = 1;
                break;
            case ActionType.SHARE_ACTION:
                type = 1;
                break;
            case ActionType.Custom_ACTION:
                type = 1;
                break;
        }

        return type;
    }
}
/// <summary>
/// Per-object touch state: click, long-click, drag, scale and rotate flags, start positions, and
/// the scale limits and thresholds a gesture must pass before it counts.
/// </summary>
public class TouchDatas
{
    public Dictionary<string, string> eventType = new Dictionary<string, string>();

    public const float deltaTimeDouble = 0.3f;
    public const float deltaTimeLongClick = 0.6f;
    public GameObject go;
    public bool isClick = false;
    public bool isDoubleClick = false;
    public bool isLongClick = false;
    public bool isLongClickHold = false;
    public bool isDrag = false;
    public bool isScale = false;
    public bool isRotate = false;
    public int clickTimes = 0;
    public int clickStatus = 0;
    public int dragStatus = 0;//-1 拖动前后 0 没动作 1 整个拖动 2单点变化拖动中心点（0，0）
    /// <summary>
    /// With scale and rotation accumulated separately, each can be checked against its own
    /// threshold.
    /// </summary>
    public float accumulatedValueScale = 0;//激活偏移值后才开始累计相关偏移值
    public float accumulatedValueRotate = 0;//激活偏移值后才开始累计相关偏移值

    public int curTouchStatus = 0;//当前的触碰状态 0没有手指 1第一个手指 2第二个手指 4不是mainCamera的手势
    public bool bCanTouch = true;
    public Vector2 vBeganTouchPosition = new Vector2(0, 0);//为了解决手抖操作
    public float fDistance = 15f;

    public Vector3 screenSpaceDrag = new Vector3(0f, 0f, 0f);//拖动时候记录保存的
    public Vector3 offsetTouchDrag = new Vector3(0, 0, 0);
    public Vector3 vTouchDrag = new Vector3(0, 0, 0);

    public float minScale = 0.2f;
    public float maxScale = 100f;
    public Vector3 baseScale = Vector3.one;
    public float criticalValueSingleFinger = 25;
    public float criticalValueScale = 50;
    public float criticalValueRotate = 25;
    public Quaternion qOldAngleRotation = Quaternion.identity;
    public Vector3 vPreAddPosition = new Vector3(0, 0, 0);
    public Vector2 vOldScreenPositionTouch0 = new Vector2(0, 0);
    public Vector2 vOldScreenPositionTouch1 = new Vector2(0, 0);
}
