/*
 * Turns drag, rotate and scale on or off for one touch target, either this object or the shared
 * full-screen object. It does this by setting flags on the target's entry in
 * FingerUtils.dicListener_ByGo, or by registering MessengerTouch listeners the first time.
 * OnEnable, OnDisable and every FixedUpdate call SetTouchEnable, so the flags are worked out again
 * on each physics step from tracking state, touch count and the long-click setting. Image targets
 * are enabled only while MyISARUnity reports TRACKING, and full-screen targets whenever the
 * component is enabled.
 */
using UnityEngine;

public class ISARTouchEvent : MonoBehaviour {

    bool bEnable = false;
    [HideInInspector]
    bool isStartTouch = false;
    bool isWillDrag = false;


    bool isModelScale = false;

    public TouchType type = TouchType.Model;

    Vector2 lastTouchDelta = Vector2.zero;
    Vector3 tempWorldPos = Vector3.zero;

    GameObject listenerGo;

    void Awake()
    {

    }

    /// <summary>
    /// Enabling reuses an existing entry or registers listeners when there is none; disabling with
    /// no entry does nothing, so this method never creates an entry when turning touch off.
    /// </summary>
    public void SetTouchEnable(bool b)
    {
        if (type == TouchType.Model)
        {
            listenerGo = gameObject;
        }
        else
        {
            listenerGo = MessengerTouch.FULL_SCREEN_TOUCH_GO;
        }

        if (b)
        {
            if(FingerUtils.dicListener_ByGo.ContainsKey(listenerGo))
            {
                SetTouchValue(listenerGo,true);
            }
            else
            {
                AddListenerFun();
            }
        }
        else
        {
            if (FingerUtils.dicListener_ByGo.ContainsKey(listenerGo))
            {
                SetTouchValue(listenerGo, false);              
            }           
        }
    }


    private void SetTouchValue(GameObject go, bool b) {
        FingerUtils.dicListener_ByGo[go].isDrag = b;
        FingerUtils.dicListener_ByGo[go].isScale = b;
        FingerUtils.dicListener_ByGo[go].isRotate = b;
    }


    private void AddListenerFun()
    {
        if (type == TouchType.Model)
        {
            MessengerTouch.AddListener<GameObject>("Event_Drag", null, gameObject);
            MessengerTouch.AddListener<GameObject>("Event_Rotate", null, gameObject);
            MessengerTouch.AddListener<GameObject>("Event_Scale", null, gameObject);
        }
        else
        {
            // In full-screen mode drag is registered only when the track mode is IMAGE, while
            // rotate and scale are always registered.
            if (YXSLAMVARManager.ISARGetTrackMode() == TrackMode.IMAGE)
            {
                MessengerTouch.AddListenerFullScreen<GameObject>("Event_Drag", null);
            }
            MessengerTouch.AddListenerFullScreen<GameObject>("Event_Rotate", null);
            MessengerTouch.AddListenerFullScreen<GameObject>("Event_Scale", null);
        }
    }


    void OnEnable()
    {
        bEnable = true;       
        if (type == TouchType.Model)
        {
            if (MyISARUnity.trackingStatus == TrackingStatus.TRACKING)
            {
                SetTouchEnable(true);
            }
            else
            {
                SetTouchEnable(false);
            }
        }
        else
        {
            SetTouchEnable(true);
        }
    }


    void OnDisable() {
        bEnable = false;
        SetTouchEnable(false);
    }

    void Start() {
    }
    public bool IsStartTouch
    {
        get
        {
            return isStartTouch;
        }
        set
        {
            // The reset and the vibration run only on a change from false to true, so setting true
            // again during the same touch does not trigger them again.
            if(isStartTouch != value)
            {
                isStartTouch = value;
                if (isStartTouch)
                {
                    isWillDrag = false;
                    tempWorldPos = Vector3.zero;
					UnityToPlatform.ActiveISARVibrationHandler();
                }
            }
        }
    }


    void FixedUpdate()
    {
        // While the long-click mode is on, touch stays off until IsStartTouch has been set to true
        // from outside.
        if(MyISARUnity.bNeedLongClickControlTheme && !isStartTouch)
        {
            SetTouchEnable(false);
            return;
        }

        // Zero touches, or three or more, clear the touch start and switch everything off; only
        // one or two fingers reach the enable logic below.
        if (Input.touchCount < 1 || Input.touchCount >= 3)
        {
            isStartTouch = false;
            SetTouchEnable(false);
            return;
        }

        if (bEnable)
        {
            if (type == TouchType.Model)
            {
                if(MyISARUnity.trackingStatus == TrackingStatus.TRACKING)
                {
                    SetTouchEnable(true);
                }
                else
                {
                    SetTouchEnable(false);
                }
            }
            else
            {
                SetTouchEnable(true);
            }
        }
    }

}
