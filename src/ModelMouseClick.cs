/*
 * Lets an object flagged as a model be long-pressed to drag and scale it, on top of the base tap
 * handling. Setting IsModel adds the touch-event and scale components and a BoxCollider. Each
 * frame, SetLongClickEnable decides whether the finger listener may report a long press. A long
 * press starts the drag and pauses page swiping, recorded in the static isFingerState. Lifting the
 * last finger or losing tracking ends the drag and resumes swiping.
 */
using UnityEngine;

public class ModelMouseClick : MouseClick
{
    private bool isFingerTouch = false;
    private bool isModel = false;
    /// <summary>
    /// Turning the flag on sets up the drag components once only, because touchEvent stays non-null
    /// afterwards. Objects with no Renderer among their children get nothing, and turning the flag
    /// off removes nothing.
    /// </summary>
    public bool IsModel
    {
        get
        {
            return isModel;
        }
        set
        {
            isModel = value;
            if (value)
            {
                Renderer[] render = gameObject.GetComponentsInChildren<Renderer>();

                if (touchEvent == null && render.Length > 0)
                {
                    touchEvent = gameObject.AddComponent<ISARTouchEvent>();
                    touchScaleMode = gameObject.AddComponent<ISARTouchScaleModel>();
                    collider = gameObject.GetComponent<Collider>();
                    // Any existing collider is destroyed and a BoxCollider is added in its place.
                    if (collider != null)
                    {
                        Destroy(collider);
                        collider = null;
                    }
                    if (collider == null)
                    {
                        collider = gameObject.AddComponent<BoxCollider>();
                    }
                }
            }
        }
    }

    private ISARTouchEvent touchEvent;
    private ISARTouchScaleModel touchScaleMode;

    private Collider collider;
    private float downTime = 0;
    private bool willFingerEvent = false;


    /// <summary>
    /// Static, so it is shared by every instance: it records that some model paused page swiping,
    /// and any of them may resume it.
    /// </summary>
    private static bool isFingerState = false;   

    private float moveVal = 0;

    private Vector2 mOldTouchtPos;

    //模型-----------------------将点击事件对模型的影响放到这个类中
    private Vector3 modelInitPos = Vector3.zero;    // Initial position

    public Vector3 ModelInitPos
    {
        set { modelInitPos = value; }
    }

    /// <summary>
    /// Replaces the base Start rather than extending it: it registers the same click listeners
    /// itself, adds the long-press listener and leaves shadow casting on.
    /// </summary>
    protected override void Start()
    {
        MeshRenderer[] render = gameObject.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < render.Length; i++)
        {
            render[i].useLightProbes = false;
            render[i].receiveShadows = false;
            render[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
        }

        MessengerTouch.AddListener<GameObject>("Event_Click", OnClickFun, gameObject);
        MessengerRayEvent.AddListener<GameObject>("Raycast_Event_Click", OnClickFun, gameObject);
        MessengerTouch.AddListener<GameObject>("Event_LongClick", OnLongClickFun, gameObject);

        SetLongClickEnable();
    }

    public void OnLongClickFun(GameObject go)
    {
        // Acts only when the global long-click setting is on. Marking the drag as started also
        // stops SetLongClickEnable from offering another long press.
        if (MyISARUnity.bNeedLongClickControlTheme)
        {
            if(touchEvent!=null)
            {
                touchEvent.IsStartTouch = true;
            }
            ISARThemeDerivedManager.Instance.SetMovePageFinger("false");
            isFingerState = true;
        }
    }

    void SetLongClickEnable()
    {
        // Cleared first, so it ends up true only for a tracked model that has drag components and
        // no drag under way.
        FingerUtils.dicListener_ByGo[gameObject].isLongClick = false;
        if (isModel && MyISARUnity.trackingStatus == TrackingStatus.TRACKING && touchEvent!=null && !touchEvent.IsStartTouch)
        {
            FingerUtils.dicListener_ByGo[gameObject].isLongClick = true;
        }
    }

    protected override void Update()
    {
        base.Update();

        SetLongClickEnable();


        if (touchEvent != null)
        {
            if (touchEvent.IsStartTouch)
            {
                // Losing tracking in the middle of a drag ends it, resumes page swiping and moves
                // the object back to its parent's origin.
                if(MyISARUnity.trackingStatus != TrackingStatus.TRACKING)
                {
                    touchEvent.IsStartTouch = false;
                    ModelMouseClick.isFingerState = false;
                    ISARThemeDerivedManager.Instance.SetMovePageFinger("true");
                    transform.localPosition = Vector3.zero;
                }
            }
        }
    }


    protected override void OnMouseDown()
    {
        MakeTouchAnimation();
        // A press on a plain widget releases any page-swipe pause left by a model drag. A press on
        // a model enables the long press at once instead of waiting for the next Update.
        if (!isModel)
        {
            if (isFingerState)
            {
                ISARThemeDerivedManager.Instance.SetMovePageFinger("true");
                isFingerState = false;
            }
        }
        else
        {
            if (MyISARUnity.trackingStatus == TrackingStatus.TRACKING && touchEvent!=null && !touchEvent.IsStartTouch)
            {
                FingerUtils.dicListener_ByGo[gameObject].isLongClick = true;
            }
        }
        
    }

    protected override void OnMouseUp()
    {
        base.OnMouseUp();

        if (touchEvent != null)
        {
            if (touchEvent.IsStartTouch)
            {
                // The drag ends only when at most one touch is reported, so a release while two or
                // more fingers are on screen keeps it going.
                if (Input.touchCount==1 || Input.touchCount==0)
                {
                    touchEvent.IsStartTouch = false;
                    ModelMouseClick.isFingerState = false;
                    ISARThemeDerivedManager.Instance.SetMovePageFinger("true");
                }
            }
        }
        else
        {
            if (isFingerState)
            {
                ISARThemeDerivedManager.Instance.SetMovePageFinger("true");
                isFingerState = false;
            }
        }
    }

    void OnDestroy()
    {
        if (touchEvent != null)
        {
            Destroy(touchEvent);
            touchEvent = null;
        }

        if (touchScaleMode != null)
        {
            Destroy(touchScaleMode);
            touchScaleMode = null;
        }
    }

}
