/*
 * Turns Unity touch input into tap, double-tap, long-press, drag, pinch-scale and rotate gestures
 * on registered GameObjects and on a full-screen target, moving, scaling or rotating them and
 * broadcasting configured events through MessengerTouch. Each frame Update sends every live entry
 * of dicListener_TouchDatas except the full-screen one through ClickUtil and, when bCanTouch is
 * set, through a pair of gesture methods chosen by MyISARUnity.iTypeFingerControl. It then handles
 * the full-screen entry from dicListener_ByGo, but only while statusTouch is still none.
 * Per-object progress lives in each TouchDatas (click, drag and two-finger states, accumulators,
 * baselines), while statusTouch, currGo, the cached full-screen target and the last two touches
 * are shared by all entries. Long presses are timed by coroutines, and the static ARIsSupport
 * methods switch gesture flags on the full-screen entry or on the object last long-pressed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FingerUtils : MonoBehaviour
{
    // 存储所有需要事件（点击等）监听的对象，若不在此listener中的对象，即使粉红光也/有触屏事件也不会触发
    public static Dictionary<GameObject, TouchDatas> dicListener_ByGo = new Dictionary<GameObject, TouchDatas>();
    /// <summary>
    /// Iterated by Update in insertion order. Entries that are null or whose go has been destroyed
    /// are pruned at the end of each Update. The ARIsSupport setters search this list, not
    /// dicListener_ByGo.
    /// </summary>
    public static List<TouchDatas> dicListener_TouchDatas = new List<TouchDatas>();

    // 手指操作状态
    private TouchStatus statusTouch = TouchStatus.none;

    // 屏幕内包含所有模型增加的GameObjects的集合
    private GameObject fullScreenContrlGo;

    /// <summary>
    /// Source read by GetFullScreenControlGo. Each instance copies it into its private
    /// fullScreenContrlGo whenever that field is null, and keeps using the copy while it stays
    /// non-null.
    /// </summary>
    public static GameObject fullScreenContrlGo_Theme;

    /// <summary>
    /// Baseline for the two-finger offsets. It is set from newTouch1/newTouch2 when either finger
    /// begins, and again after every ScaleAndRota or ScaleAndDragMILANIX pass that gets past
    /// CheckCurTouchStatus, so the offsets are per-frame changes.
    /// </summary>
    private Touch oldTouch1;  //上次触摸点1(手指1)
    private Touch oldTouch2;  //上次触摸点2(手指2)

    // 新的touch
    private Touch newTouch1;
    /// <summary>
    /// Filled by CheckCurTouchStatus from touches 0 and 1 before the offset methods read them.
    /// </summary>
    private Touch newTouch2;

    private float fValueDrag = 100f;

    // 触摸标记
    private static GameObject currGo = null;  // 当前触摸长按的Go

    private string strTest = string.Empty;

    /// <summary>
    /// Runs InitDatas before this component's first Update, so the RaycastAutoEvent component is
    /// attached from the first frame.
    /// </summary>
    void Awake()
    {
        InitDatas();
    }

	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
        for (int i = 0; i < dicListener_TouchDatas.Count; i++)
        {
            var td = dicListener_TouchDatas[i];
            // The full-screen entry is skipped here and handled after the loop, so every single
            // object gets the first chance to set statusTouch in this frame.
            if (td != null && td.go != null && td.go != MessengerTouch.FULL_SCREEN_TOUCH_GO)
            {
                if (td.bCanTouch)
                {
                    // Scheme 1 pairs two-finger scale-or-drag with one-finger rotation. Any other
                    // value pairs two-finger scale-or-rotate with one-finger drag.
                    if (MyISARUnity.iTypeFingerControl == 1)
                    {
                        ScaleAndDragMILANIX(td.go, td);
                        RotateMILANIX(td.go, td);
                    }
                    else
                    {
                        ScaleAndRota(td.go, td);
                        Drag(td.go, td);
                    }
                }
                // Taps are checked even when bCanTouch is false. ClickUtil itself returns unless
                // at least one tap flag is set.
                ClickUtil(td.go, td);
            }
        }

        // The full-screen pass runs only if no single object has claimed the touch since the
        // fingers last lifted. It also requires the full-screen key in the dictionary, which keeps
        // the indexer below from throwing.
        if (statusTouch == TouchStatus.none && dicListener_ByGo != null && dicListener_ByGo.ContainsKey(MessengerTouch.FULL_SCREEN_TOUCH_GO))
        {
            GameObject go = MessengerTouch.FULL_SCREEN_TOUCH_GO;
            TouchDatas tdFull = dicListener_ByGo[go];
            if (tdFull.bCanTouch)
            {
                if (MyISARUnity.iTypeFingerControl == 1)
                {
                    ScaleAndDragMILANIX(go, tdFull);
                    RotateMILANIX(go, tdFull);
                }
                else
                {
                    ScaleAndRota(go, tdFull);
                    Drag(go, tdFull);
                }
            }
            ClickUtil(go, tdFull);
        }

        // This is the only place statusTouch and currGo are cleared. Lifting every finger ends a
        // single object's claim and forgets the long-pressed object used by the _SingleObject
        // setters.
        if (Input.touchCount == 0)
        {
            if (statusTouch != TouchStatus.none)
            {
                statusTouch = TouchStatus.none;
            }

            if (currGo != null)
            {
                currGo = null;
            }
        }

        if (dicListener_TouchDatas != null && dicListener_TouchDatas.Count > 0)
        {
            // Walks backwards so RemoveAt does not shift an unvisited entry into the current
            // index. An entry whose go was destroyed compares equal to null through Unity's
            // overloaded operator, so it is removed as well.
            for (int i = dicListener_TouchDatas.Count - 1; i >= 0; i--)
            {
                if (dicListener_TouchDatas[i] == null
                    || (dicListener_TouchDatas[i] != null && dicListener_TouchDatas[i].go == null))
                {
                    dicListener_TouchDatas.RemoveAt(i);
                }
            }
        }
	}

    void LateUpdate()
    {
    }

    // 初始化成员
    private void InitDatas()
    {
        // Attaches a RaycastAutoEvent component to this same GameObject.
        gameObject.AddComponent<RaycastAutoEvent>();
    }

    // 交互UI制作，供编辑器调用
    /**************************************************************************/

    public static void ARIsSupportFingerClick_FullScreen(string parameters)
    {
        // Only the first list entry for the full-screen marker is changed, and nothing happens if
        // none is registered. bool.Parse accepts true/false in any letter case and throws
        // FormatException on anything else, before the flag is written.
        for (int i = 0; i < FingerUtils.dicListener_TouchDatas.Count; i++)
        {
            if (FingerUtils.dicListener_TouchDatas[i].go == MessengerTouch.FULL_SCREEN_TOUCH_GO)
            {
                FingerUtils.dicListener_TouchDatas[i].isClick = bool.Parse(parameters);
                break;
            }
        }
    }

    /// <summary>
    /// This setter and the _FullScreen setters after it use the same search and parsing. Each
    /// writes one flag, which ClickUtil, Drag, Scale or Rotate read on the next frame.
    /// </summary>
    public static void ARIsSupportFingerDoubleClick_FullScreen(string parameters)
    {
        for (int i = 0; i < FingerUtils.dicListener_TouchDatas.Count; i++)
        {
            if (FingerUtils.dicListener_TouchDatas[i].go == MessengerTouch.FULL_SCREEN_TOUCH_GO)
            {
                FingerUtils.dicListener_TouchDatas[i].isDoubleClick = bool.Parse(parameters);
                break;
            }
        }
    }

    public static void ARIsSupportFingerLongClick_FullScreen(string parameters)
    {
        for (int i = 0; i < FingerUtils.dicListener_TouchDatas.Count; i++)
        {
            if (FingerUtils.dicListener_TouchDatas[i].go == MessengerTouch.FULL_SCREEN_TOUCH_GO)
            {
                FingerUtils.dicListener_TouchDatas[i].isLongClick = bool.Parse(parameters);
                break;
            }
        }
    }

    public static void ARIsSupportFingerLongClickHold_FullScreen(string parameters)
    {
        for (int i = 0; i < FingerUtils.dicListener_TouchDatas.Count; i++)
        {
            if (FingerUtils.dicListener_TouchDatas[i].go == MessengerTouch.FULL_SCREEN_TOUCH_GO)
            {
                FingerUtils.dicListener_TouchDatas[i].isLongClickHold = bool.Parse(parameters);
                break;
            }
        }
    }

    public static void ARIsSupportFingerDrag_FullScreen(string parameters)
    {
        for (int i = 0; i < FingerUtils.dicListener_TouchDatas.Count; i++)
        {
            if (FingerUtils.dicListener_TouchDatas[i].go == MessengerTouch.FULL_SCREEN_TOUCH_GO)
            {
                FingerUtils.dicListener_TouchDatas[i].isDrag = bool.Parse(parameters);
                break;
            }
        }
    }

    public static void ARIsSupportFingerScale_FullScreen(string parameters)
    {
        for (int i = 0; i < FingerUtils.dicListener_TouchDatas.Count; i++)
        {
            if (FingerUtils.dicListener_TouchDatas[i].go == MessengerTouch.FULL_SCREEN_TOUCH_GO)
            {
                FingerUtils.dicListener_TouchDatas[i].isScale = bool.Parse(parameters);
                break;
            }
        }
    }

    public static void ARIsSupportFingerRotate_FullScreen(string parameters)
    {
        for (int i = 0; i < FingerUtils.dicListener_TouchDatas.Count; i++)
        {
            if (FingerUtils.dicListener_TouchDatas[i].go == MessengerTouch.FULL_SCREEN_TOUCH_GO)
            {
                FingerUtils.dicListener_TouchDatas[i].isRotate = bool.Parse(parameters);
                break;
            }
        }
    }
    // ***********单一模型**********
    public static void ARIsSupportFingerClick_SingleObject(string parameters)
    {
        // currGo is set by a long press and cleared by Update in the first frame with no touches,
        // so these setters target the object whose long press is current. When currGo is the
        // full-screen marker, the call is left to the _FullScreen setters and does nothing here.
        if (currGo == MessengerTouch.FULL_SCREEN_TOUCH_GO)
        {
            return;
        }
        for (int i = 0; i < FingerUtils.dicListener_TouchDatas.Count; i++)
        {
            if (FingerUtils.dicListener_TouchDatas[i].go == currGo)
            {
                FingerUtils.dicListener_TouchDatas[i].isClick = bool.Parse(parameters);
                break;
            }
        }
    }

    /// <summary>
    /// Uses the same guard and search as ARIsSupportFingerClick_SingleObject. This setter and the
    /// ones after it each write a single flag.
    /// </summary>
    public static void ARIsSupportFingerDoubleClick_SingleObject(string parameters)
    {
        if (currGo == MessengerTouch.FULL_SCREEN_TOUCH_GO)
        {
            return;
        }
        for (int i = 0; i < FingerUtils.dicListener_TouchDatas.Count; i++)
        {
            if (FingerUtils.dicListener_TouchDatas[i].go == currGo)
            {
                FingerUtils.dicListener_TouchDatas[i].isDoubleClick = bool.Parse(parameters);
                break;
            }
        }
    }

    public static void ARIsSupportFingerLongClick_SingleObject(string parameters)
    {
        if (currGo == MessengerTouch.FULL_SCREEN_TOUCH_GO)
        {
            return;
        }
        for (int i = 0; i < FingerUtils.dicListener_TouchDatas.Count; i++)
        {
            if (FingerUtils.dicListener_TouchDatas[i].go == currGo)
            {
                FingerUtils.dicListener_TouchDatas[i].isLongClick = bool.Parse(parameters);
                break;
            }
        }
    }

    public static void ARIsSupportFingerLongClickHold_SingleObject(string parameters)
    {
        if (currGo == MessengerTouch.FULL_SCREEN_TOUCH_GO)
        {
            return;
        }
        for (int i = 0; i < FingerUtils.dicListener_TouchDatas.Count; i++)
        {
            if (FingerUtils.dicListener_TouchDatas[i].go == currGo)
            {
                FingerUtils.dicListener_TouchDatas[i].isLongClickHold = bool.Parse(parameters);
                break;
            }
        }
    }

    public static void ARIsSupportFingerDrag_SingleObject(string parameters)
    {
        if (currGo == MessengerTouch.FULL_SCREEN_TOUCH_GO)
        {
            return;
        }
        for (int i = 0; i < FingerUtils.dicListener_TouchDatas.Count; i++)
        {
            if (FingerUtils.dicListener_TouchDatas[i].go == currGo)
            {
                FingerUtils.dicListener_TouchDatas[i].isDrag = bool.Parse(parameters);
                break;
            }
        }
    }

    public static void ARIsSupportFingerScale_SingleObject(string parameters)
    {
        if (currGo == MessengerTouch.FULL_SCREEN_TOUCH_GO)
        {
            return;
        }
        for (int i = 0; i < FingerUtils.dicListener_TouchDatas.Count; i++)
        {
            if (FingerUtils.dicListener_TouchDatas[i].go == currGo)
            {
                FingerUtils.dicListener_TouchDatas[i].isScale = bool.Parse(parameters);
                break;
            }
        }
    }

    public static void ARIsSupportFingerRotate_SingleObject(string parameters)
    {
        if (currGo == MessengerTouch.FULL_SCREEN_TOUCH_GO)
        {
            return;
        }
        for (int i = 0; i < FingerUtils.dicListener_TouchDatas.Count; i++)
        {
            if (FingerUtils.dicListener_TouchDatas[i].go == currGo)
            {
                FingerUtils.dicListener_TouchDatas[i].isRotate = bool.Parse(parameters);
                break;
            }
        }
    }

    // 各种触屏手势，包括单击、双击、长按等等
    private void ClickUtil(GameObject go, TouchDatas td)
    {
        // Returns before clickStatus is touched when no tap gesture is enabled, so the long-press
        // coroutines never start for such an entry.
        if (!td.isClick && !td.isDoubleClick && !td.isLongClick && !td.isLongClickHold)
        {
            return;
        }

        // clickStatus is 0 when idle, 1 when pressed on the target and not moved too far, and 3
        // once a long press has fired. Taps are tracked only with exactly one touch whose fingerId
        // is 0. Any other touch count resets the status in the else branch, which also cancels a
        // pending long press and ends a hold.
        if (Input.touchCount == 1 && Input.GetTouch(0).fingerId == 0)
        {
            // begin {一个触摸点}
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // Each press starts at 0 and becomes 1 only if it lands on go, which is always
                // true for the full-screen marker. The press position becomes the reference for
                // the movement tolerance.
                td.clickStatus = 0;

                if (CheckTouch(go, Input.GetTouch(0)))
                {
                    td.clickStatus = 1;
                    td.vBeganTouchPosition = Input.GetTouch(0).position;

                    // 长按检测
                    if (go == MessengerTouch.FULL_SCREEN_TOUCH_GO)
                    {
                        // Starting a coroutine by method name pairs with StopCoroutine by name.
                        // This cancels a CheckLongClick still waiting from an earlier press, so
                        // only the newest press can fire LongClick.
                        StopCoroutine("CheckLongClick_Full");
                        StopCoroutine("LongClickHold_Full");
                        StartCoroutine("CheckLongClick_Full", td);
                    }
                    else
                    {
                        StopCoroutine("CheckLongClick_Single");
                        StopCoroutine("LongClickHold_Single");
                        StartCoroutine("CheckLongClick_Single", td);
                    }
                }
            }
            // moved （一个触摸点开始移动）
            else if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                // Moving farther than td.fDistance from the press point stops the press from
                // counting as a tap, so the long-press poll exits and Ended counts no click.
                // Example: with fDistance 20 and a press at (100,100), a finger at (115,115) is
                // about 21.2 away, so clickStatus drops to 0.
                if (Vector2.Distance(Input.GetTouch(0).position, td.vBeganTouchPosition) > td.fDistance)
                {
                    td.clickStatus = 0;
                }
            }
            // Stationary （一个触摸点无移动）
            else if (Input.GetTouch(0).phase == TouchPhase.Stationary)
            {
            }
            // end （一个触摸点结束）
            else if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                // Only status 1 counts. A press that moved too far (0) or already produced a long
                // press (3) ends without a click.
                if (td.clickStatus == 1)
                {
                    // The release point must hit go again. Releasing over anything else discards
                    // the tap and resets the count.
                    if (CheckTouch(go, Input.GetTouch(0)))
                    {
                        td.clickTimes++;
                        // With double click enabled, the first tap is held back: CheckDouble fires
                        // it as a single click after deltaTimeDouble unless a second tap arrives
                        // first. Without double click, the click fires at once.
                        if (td.clickTimes == 1)
                        {
                            if (td.isDoubleClick)
                            {
                                StartCoroutine(CheckDouble(go, td));
                            }
                            else
                            {
                                td.clickTimes = 0;
                                Click(go, td);
                            }
                        }
                        else if (td.clickTimes == 2)
                        {
                            // A second tap inside the window fires DoubleClick and zeroes the
                            // count. The waiting CheckDouble then sees 0 and does not also fire
                            // Click.
                            td.clickTimes = 0;
                            DoubleClick(go, td);
                        }
                        else
                        {
                            td.clickTimes = 0;
                        }
                    }
                    else
                    {
                        td.clickTimes = 0;
                    }
                }
                else
                {
                    td.clickTimes = 0;
                }
                // Ended always returns the press to 0. This also stops a waiting CheckLongClick
                // and ends a LongClickHold loop.
                td.clickStatus = 0;
            }
        }
        else
        {
            td.clickStatus = 0;
        }
    }

    /// <summary>
    /// Example: with deltaTimeDouble 0.3, a tap at t=0 starts this wait. If a second tap lands at
    /// 0.2, DoubleClick fires and the count is 0 when this coroutine wakes at 0.3, so nothing else
    /// happens. With no second tap, the count is still 1 and Click fires. In both cases the count
    /// ends at 0.
    /// </summary>
    IEnumerator CheckDouble(GameObject go, TouchDatas td)
    {
        yield return new WaitForSeconds(TouchDatas.deltaTimeDouble);
        if (td.clickTimes == 1)
        {
            td.clickTimes = 0;
            Click(go, td);
        }
        td.clickTimes = 0;
    }

    /// <summary>
    /// Skips the press frame, then polls at the end of each frame until deltaTimeLongClick seconds
    /// have passed or clickStatus falls to 0 (moved, released, or touch count changed). Example:
    /// with deltaTimeLongClick 0.5, a release at 0.3 sets 0 in ClickUtil and the loop exits with no
    /// long press. If the status is still 1 when time is up, LongClick fires and the hold coroutine
    /// starts.
    /// </summary>
    IEnumerator CheckLongClick_Single(TouchDatas td)
    {
        yield return null;
        float fBeginTime = Time.time;
        while (true)
        {
            if (Time.time - fBeginTime > TouchDatas.deltaTimeLongClick || td.clickStatus == 0)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        if (td.clickStatus == 1)
        {
            LongClick(td.go, td);
            StartCoroutine(LongClickHold_Single(td.go, td));
        }
    }

    /// <summary>
    /// Uses the same timing as CheckLongClick_Single and differs only in starting
    /// LongClickHold_Full.
    /// </summary>
    IEnumerator CheckLongClick_Full(TouchDatas td)
    {
        yield return null;
        float fBeginTime = Time.time;
        while (true)
        {
            if (Time.time - fBeginTime > TouchDatas.deltaTimeLongClick || td.clickStatus == 0)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        if (td.clickStatus == 1)
        {
            LongClick(td.go, td);
            StartCoroutine(LongClickHold_Full(td.go, td));
        }
    }

    // 点击
    private void Click(GameObject go, TouchDatas td)
    {
        // ClickUtil's gate accepts any tap flag. A click reaching this point with isClick off, for
        // example when only double click is enabled, is dropped.
        if (!td.isClick)
        {
            return;
        }

        if (go == MessengerTouch.FULL_SCREEN_TOUCH_GO)
        {
            Click_FullScreen();
        }
        else
        {
            Click_SingleObj(go);
        }
        // Broadcasts only when the entry maps Event_Click to an event name. The argument is go, so
        // for the full-screen target the marker object itself is sent. The other gestures
        // broadcast the same way under their own keys.
        if (td.eventType.ContainsKey("Event_Click"))
            MessengerTouch.Broadcast<GameObject>(td.eventType["Event_Click"], go);
    }

    // 单个物体的点击
    private void Click_SingleObj(GameObject go)
    {
        // Claims the touch, so the full-screen pass is skipped until all fingers lift.
        statusTouch = TouchStatus.Click;
    }

    // 全屏的点击
    private void Click_FullScreen()
    {
        // Does nothing once a single object has claimed the touch. Otherwise it only makes sure
        // the full-screen target is cached.
        if (statusTouch != TouchStatus.none)
            return;

        if (fullScreenContrlGo == null)
        {
            fullScreenContrlGo = GetFullScreenControlGo();
        }
    }

    // 双击
    private void DoubleClick(GameObject go, TouchDatas td)
    {
        if (!td.isDoubleClick)
        {
            return;
        }

        if (go == MessengerTouch.FULL_SCREEN_TOUCH_GO)
        {
            DoubleClick_FullScreen();
        }
        else
        {
            DoubleClick_SingleObj(go);
        }
        if (td.eventType.ContainsKey("Event_DoubleClick"))
            MessengerTouch.Broadcast<GameObject>(td.eventType["Event_DoubleClick"], go);
    }

    // 单个物体的双击
    private void DoubleClick_SingleObj(GameObject go)
    {
        statusTouch = TouchStatus.DoubleClick;
    }

    // 全屏的双击
    private void DoubleClick_FullScreen()
    {
        if (statusTouch != TouchStatus.none)
            return;

        if (fullScreenContrlGo == null)
        {
            fullScreenContrlGo = GetFullScreenControlGo();
        }
    }

    // 长按
    private void LongClick(GameObject go, TouchDatas td)
    {
        if (!td.isLongClick)
        {
            return;
        }
        // Status 3 marks the press as used by a long press, so the release in ClickUtil will not
        // count it as a click. With isLongClick off, the status stays 1 and the release can still
        // click, unless LongClickHold later sets 3.
        td.clickStatus = 3;

        if (go == MessengerTouch.FULL_SCREEN_TOUCH_GO)
        {
            LongClick_FullScreen();
        }
        else
        {
            LongClick_SingleObj(go);
        }
        if (td.eventType.ContainsKey("Event_LongClick"))
            MessengerTouch.Broadcast<GameObject>(td.eventType["Event_LongClick"], go);
    }

    // 单个物体长按
    private void LongClick_SingleObj(GameObject go)
    {
        statusTouch = TouchStatus.LongClick;
        // Remembers the pressed object so the _SingleObject setters can change its flags.
        currGo = go;
    }

    // 全屏长按
    private void LongClick_FullScreen()
    {
        if (statusTouch != TouchStatus.none)
            return;

        // Records the full-screen marker, which makes the _SingleObject setters ignore calls until
        // the fingers lift.
        currGo = MessengerTouch.FULL_SCREEN_TOUCH_GO;
    }

    // 长按保持
    IEnumerator LongClickHold_Single(GameObject go, TouchDatas td)       // 单个物体的长按保持
    {
        // Waits a frame after LongClick. If hold is enabled, it marks the press 3, claims the
        // touch for a single object and broadcasts Event_LongClickHold once. The loop then only
        // keeps the coroutine alive until ClickUtil moves clickStatus off 3: on release, on a new
        // press, or on any touch count other than one.
        yield return null;
        if (td.isLongClickHold)
        {
            td.clickStatus = 3;

            if (go == MessengerTouch.FULL_SCREEN_TOUCH_GO)
            {
                LongClickHold_FullScreen();
            }
            else
            {
                LongClickHold_SingleObj(go);
            }
            if (td.eventType.ContainsKey("Event_LongClickHold"))
                MessengerTouch.Broadcast<GameObject>(td.eventType["Event_LongClickHold"], go);

            while (td.clickStatus == 3)
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }

    /// <summary>
    /// Identical to LongClickHold_Single, but started from CheckLongClick_Full.
    /// </summary>
    IEnumerator LongClickHold_Full(GameObject go, TouchDatas td)       // 全屏的长按保持
    {
        yield return null;
        if (td.isLongClickHold)
        {
            td.clickStatus = 3;

            if (go == MessengerTouch.FULL_SCREEN_TOUCH_GO)
            {
                LongClickHold_FullScreen();
            }
            else
            {
                LongClickHold_SingleObj(go);
            }
            if (td.eventType.ContainsKey("Event_LongClickHold"))
                MessengerTouch.Broadcast<GameObject>(td.eventType["Event_LongClickHold"], go);

            while (td.clickStatus == 3)
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }

    // 单个物体的长按保持
    private void LongClickHold_SingleObj(GameObject go)
    {
        statusTouch = TouchStatus.LongClickHold;
    }

    // 全屏的长按保持
    private void LongClickHold_FullScreen()
    {
        if (statusTouch != TouchStatus.none)
            return;
    }

    // 拖动
    private void Drag(GameObject obj, TouchDatas td)
    {
        // One-finger drag state is kept in td.dragStatus: 0 means not on the target, 1 pressed on
        // the target, 2 dragging.
        if (Input.touchCount == 1 && Input.GetTouch(0).fingerId == 0)
        {
            // begin {一个触摸点}
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                td.dragStatus = 0;

                // A press counts only if it lands on obj. Its position is the reference for the
                // start threshold.
                if (CheckTouch(obj, Input.GetTouch(0)))
                {
                    td.dragStatus = 1;
                    td.vOldScreenPositionTouch0 = Input.GetTouch(0).position;
                }
            }
            // moved （一个触摸点开始移动）
            else if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {

                // Every Moved frame is gated by the entry flag, the global drag switch and
                // YXSLAMVARManager.bSlamISCanDrag. Turning any of them off freezes the drag
                // without resetting dragStatus.
                if (!td.isDrag || !MyISARUnity.fingerIsCanDrag || YXSLAMVARManager.bSlamISCanDrag(obj) == false)
                {
                    return;
                }

                if (td.dragStatus == 1)
                {
                    // Dragging starts only after the finger moves more than 25 pixels from the
                    // press point, so jitter during a tap moves nothing. On that frame
                    // InitBeginDragPosition captures the target's screen depth and the grab
                    // offset.
                    if (Vector2.Distance(Input.GetTouch(0).position, td.vOldScreenPositionTouch0) > 25)
                    {
                        td.dragStatus = 2;
                        InitBeginDragPosition(obj, td);
                        td.vOldScreenPositionTouch0 = Input.GetTouch(0).position;
                    }
                }

                if (td.dragStatus == 2)
                {
                    // The finger is projected back into the world at the captured screen depth.
                    // Adding the grab offset gives where the target must be for the grabbed point
                    // to stay under the finger. Example: target at (0,0,5) and press point mapping
                    // to (0.2,0,5) give an offset of (-0.2,0,0); when the finger maps to
                    // (1.2,0,5), the target goes to (1,0,5).
                    Vector3 vecTarget = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, td.screenSpaceDrag.z); ;
                    Vector3 vTouchDragLocal = Camera.main.ScreenToWorldPoint(vecTarget) + td.offsetTouchDrag;
                    Vector2 vTouchMove = Input.GetTouch(0).deltaPosition;
                    float x = Input.GetAxis("Mouse X");
                    float y = Input.GetAxis("Mouse Y");

                    float fAngleX = transform.localRotation.eulerAngles.x;
                    float fAngleY = transform.localRotation.eulerAngles.y;
                    float fAngleZ = transform.localRotation.eulerAngles.z;

                    if (obj == MessengerTouch.FULL_SCREEN_TOUCH_GO)
                    {
                        if (fullScreenContrlGo == null)
                        {
                            fullScreenContrlGo = GetFullScreenControlGo();
                        }

                        // Translating by target minus current position places the object
                        // absolutely each frame, so per-frame errors do not accumulate.
                        Drag_FullScreen(vTouchDragLocal - fullScreenContrlGo.transform.position);
                    }
                    else
                    {
                        Drag_SingleObj(obj, vTouchDragLocal - obj.transform.position);
                    }
                    if (td.eventType.ContainsKey("Event_Drag"))
                        MessengerTouch.Broadcast<GameObject>(td.eventType["Event_Drag"], obj);

                }
            }
            // end （一个触摸点结束）
            else if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
            }
            // Canceled
            else if (Input.GetTouch(0).phase == TouchPhase.Canceled)
            {
            }
        }
        else if (Input.touchCount == 2)
        {
            // When the second of two fingers lifts while finger 0 is over obj, the drag is
            // re-armed at state 1 with a fresh depth and grab offset. The remaining finger then
            // carries on once it crosses the 25-pixel threshold again.
            if (Input.GetTouch(1).phase == TouchPhase.Ended)
            {
                if (CheckTouch(obj, Input.GetTouch(0)))
                {
                    td.dragStatus = 1;
                    td.screenSpaceDrag = Camera.main.WorldToScreenPoint(obj.transform.position);
                    td.offsetTouchDrag = obj.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, td.screenSpaceDrag.z));
                }
                else
                {
                    td.dragStatus = 0;
                }
            }
        }
    }

    // 位移-单个物体
    private void Drag_SingleObj(GameObject go, Vector3 addVector)
    {
        // An object with an Animation component and a parent is moved through its parent.
        // Scale_SingleObj and Rotate_SingleObj follow the same rule. The move is in world space,
        // matching the world-space difference computed by the callers.
        if (go.GetComponent<Animation>() != null && go.transform.parent != null)
        {
            go.transform.parent.Translate(addVector, Space.World);
        }
        else
        {
            go.transform.Translate(addVector, Space.World);
        }

        statusTouch = TouchStatus.Drag;
    }

    // 位移-全屏
    private void Drag_FullScreen(Vector3 addVector)
    {
        // Full-screen moves are dropped once a single object has claimed the touch.
        if (statusTouch != TouchStatus.none)
            return;

        if (fullScreenContrlGo == null)
        {
            fullScreenContrlGo = GetFullScreenControlGo();
        }

        if (fullScreenContrlGo != null)
        {
            fullScreenContrlGo.transform.Translate(addVector, Space.World);
        }
    }

    // 缩放
    private void Scale(GameObject go, float offset, TouchDatas td)
    {
        if (!td.isScale || !MyISARUnity.fingerIsCanScale)
        {
            return;
        }
        // Pinch pixels become a relative factor, where 300 pixels of extra spread doubles the
        // scale. Example: fingers 30 pixels farther apart than last frame give 0.1, i.e. ×1.1; 30
        // pixels closer give ×0.9.
        float scaleFactor = offset / 300;
        if (go == MessengerTouch.FULL_SCREEN_TOUCH_GO)
        {
            Scale_FullScreen(scaleFactor, td);
        }
        else
        {
            Scale_SingleObj(go, scaleFactor, td);

        }
        if (td.eventType.ContainsKey("Event_Scale"))
            MessengerTouch.Broadcast<GameObject>(td.eventType["Event_Scale"], go);

    }

    private void Scale_SingleObj(GameObject go, float scaleFactor, TouchDatas td)
    {
        Transform realScaleTarget = go.transform;
        if (go.GetComponent<Animation>() != null && go.transform.parent != null)
        {
            realScaleTarget = go.transform.parent;
        }

        Vector3 sourceScale = realScaleTarget.localScale;
        Vector3 targetScale = sourceScale * (scaleFactor + 1f);

        // The result is rebuilt from baseScale: the x ratio to baseScale is clamped to [minScale,
        // maxScale] and multiplied back, so every axis ends in baseScale's proportions. Example:
        // baseScale (1,1,1), current (2,2,2) and factor 0.1 give 2.2; with maxScale 2, this is
        // clamped to (2,2,2).
        targetScale = Mathf.Clamp(targetScale.x / ISARVector3.nonzero(td.baseScale).x, td.minScale, td.maxScale) * td.baseScale;

        if (go.GetComponent<Animation>() != null && go.transform.parent != null)
        {
            go.transform.parent.localScale = ISARVector3.nonzero(targetScale);
        }
        else
        {
            go.transform.localScale = ISARVector3.nonzero(targetScale);
        }

        // Re-derives the start size and speed of every particle system under go after the change.
        // SetParticleSystemScale decides which scale they follow.
        SetParticleSystemScale(go, null, false);

        statusTouch = TouchStatus.Scale;
    }

    private void Scale_FullScreen(float scaleFactor, TouchDatas td)
    {
        if (statusTouch != TouchStatus.none)
            return;

        if (fullScreenContrlGo == null)
        {
            fullScreenContrlGo = GetFullScreenControlGo();
        }

        if (fullScreenContrlGo != null)
        {

            Vector3 vTemp = fullScreenContrlGo.transform.localScale;
            Vector3 targetScale = new Vector3(vTemp.x, vTemp.y, vTemp.z) * (scaleFactor + 1f);

            // Applies the same baseScale clamp as Scale_SingleObj to the cached full-screen
            // target.
            targetScale = Mathf.Clamp(targetScale.x / ISARVector3.nonzero(td.baseScale).x, td.minScale, td.maxScale) * td.baseScale;

            fullScreenContrlGo.transform.localScale = ISARVector3.nonzero(targetScale);
            SetParticleSystemScale(fullScreenContrlGo, null, false);
        }
    }

    private void Rotate(GameObject go, TouchDatas td)
    {
        if (!td.isRotate || !MyISARUnity.fingerIsCanRotate)
        {
            return;
        }
        Vector2 vdeltaPos = new Vector2(0f, 0f);
        Vector2 vdeltaPosX;
        if (MyISARUnity.iTypeFingerControl == 1)
        {
            vdeltaPos = new Vector2(0f, 0f);
            // In scheme 1 this is finger 0's total displacement since InitOldRotationAndPosition
            // recorded its start.
            vdeltaPosX = Input.GetTouch(0).position - td.vOldScreenPositionTouch0;

            // Subtracting vPreAddPosition, last frame's total, turns the running total into this
            // frame's step. The step is turned by this component's own z angle, and only its x
            // part is kept as yaw degrees. Example: a total x of 130 now and 120 last frame, with
            // z angle 0, gives a 10-degree step.
            Vector3 vPreRotate = Quaternion.Euler(0, 0, transform.eulerAngles.z) * (new Vector3(vdeltaPosX.x, vdeltaPosX.y, 0) - td.vPreAddPosition);

            if (go == MessengerTouch.FULL_SCREEN_TOUCH_GO)
            {
                if (fullScreenContrlGo == null)
                {
                    fullScreenContrlGo = GetFullScreenControlGo();
                }
                vdeltaPos = new Vector2(vPreRotate.x, 0);
            }
            else
            {
                vdeltaPos = new Vector2(vPreRotate.x, 0);
            }
        }
        else
        {
            vdeltaPos = new Vector2(0f, 0f);
            Vector2 vdeltaPos0 = Input.GetTouch(0).position - td.vOldScreenPositionTouch0;
            Vector2 vdeltaPos1 = Input.GetTouch(1).position - td.vOldScreenPositionTouch1;
            // Other schemes average the two fingers' displacement from their recorded starts.
            // Example: a two-finger swipe of 40 and 20 pixels to the right gives 30.
            vdeltaPosX = (vdeltaPos0 + vdeltaPos1) / 2;

            Vector3 vPreRotate = Quaternion.Euler(0, 0, transform.eulerAngles.z) * (new Vector3(vdeltaPosX.x, vdeltaPosX.y, 0) - td.vPreAddPosition);

            if (go == MessengerTouch.FULL_SCREEN_TOUCH_GO)
            {
                if (fullScreenContrlGo == null)
                {
                    fullScreenContrlGo = GetFullScreenControlGo();
                }
                vdeltaPos = new Vector2(vPreRotate.x, 0);
            }
            else
            {
                vdeltaPos = new Vector2(vPreRotate.x, 0);
            }
        }

        // Stores this frame's total, so the next call yields only the new increment.
        td.vPreAddPosition = new Vector3(vdeltaPosX.x, vdeltaPosX.y, 0);

        if (go != MessengerTouch.FULL_SCREEN_TOUCH_GO)
        {
            Rotate_SingleObj(go, vdeltaPos);
        }
        else
        {
            Rotate_FullScreen(vdeltaPos);
        }
        if (td.eventType.ContainsKey("Event_Rotate"))
            MessengerTouch.Broadcast<GameObject>(td.eventType["Event_Rotate"], go);
    }

    private void Rotate_SingleObj(GameObject go, Vector2 deltaPos)
    {
        // Yaws around the object's own Y axis by the step in degrees. Both control schemes rotate
        // the same way.
        if (MyISARUnity.iTypeFingerControl == 1)
        {
            if (go.GetComponent<Animation>() != null && go.transform.parent != null)
            {
                go.transform.parent.Rotate(0, deltaPos.x, 0, Space.Self);
            }
            else
            {
                go.transform.Rotate(0, deltaPos.x, 0, Space.Self);
            }
        }
        else
        {
            if (go.GetComponent<Animation>() != null && go.transform.parent != null)
            {
                go.transform.parent.Rotate(0, deltaPos.x, 0, Space.Self);
            }
            else
            {
                go.transform.Rotate(0, deltaPos.x, 0, Space.Self);
            }
        }
        statusTouch = TouchStatus.Rotate;
    }

    private void Rotate_FullScreen(Vector2 deltaPos)
    {
        if (statusTouch != TouchStatus.none)
            return;

        deltaPos = deltaPos / 1;

        if (fullScreenContrlGo == null)
        {
            fullScreenContrlGo = GetFullScreenControlGo();
        }

        // The full-screen target turns opposite to a single object for the same finger motion.
        if (MyISARUnity.iTypeFingerControl == 1)
        {
            if (fullScreenContrlGo != null)
            {
                fullScreenContrlGo.transform.Rotate(0, -deltaPos.x, 0, Space.Self);
            }
        }
        else
        {
            if (fullScreenContrlGo != null)
            {
                fullScreenContrlGo.transform.Rotate(0, -deltaPos.x, 0, Space.Self);
            }
        }
    }
    //缩放+旋转
    private void ScaleAndRota(GameObject go, TouchDatas td)
    {
        // Returns unless scaling or rotation is allowed both on the entry and globally.
        if ((!td.isScale || !MyISARUnity.fingerIsCanScale) && (!td.isRotate || !MyISARUnity.fingerIsCanRotate))
        {
            return;
        }

        // Nothing happens on fewer than two touches, on the frame either finger begins, or when
        // the gesture did not begin with finger 0 on go.
        if (CheckCurTouchStatus(go, td) == 0)
        {
            return;
        }

        float distanceOffset = GetDoubleFingerDistanceOffset(td);
        float sameDirectionOffset = GetSameFingerOffset(td);

        // Each frame, the larger of pinch change and average finger travel picks the gesture.
        // Example: a pinch where each finger moves 15 pixels outward changes the distance by 30
        // against an average travel of 15, so it scales. A two-finger swipe of 10 pixels each
        // keeps the distance near 0, so it rotates.
        if (Mathf.Abs(distanceOffset) < Mathf.Abs(sameDirectionOffset) && td.isRotate && MyISARUnity.fingerIsCanRotate)
        {
            // Travel accumulates until it exceeds criticalValueRotate, so a brief wobble does not
            // start a rotation. Entering rotation from another state first rebaselines the finger
            // positions and the step tracking.
            td.accumulatedValueRotate += Mathf.Abs(sameDirectionOffset);
            if (td.accumulatedValueRotate > td.criticalValueRotate)
            {
                if (td.curTouchStatus != 2)
                {
                    InitOldRotationAndPosition(go, td);
                    td.curTouchStatus = 2;
                }
                td.accumulatedValueScale = 0;     ///缩放累计值清零
                Rotate(go, td);
            }
        }
        else
        {
            // Scaling uses the same accumulation against criticalValueScale. It needs no
            // rebaseline, because the pinch offset is already a per-frame difference.
            td.accumulatedValueScale += Mathf.Abs(distanceOffset);
            if (td.accumulatedValueScale > td.criticalValueScale)
            {
                if (td.curTouchStatus != 3)
                {
                    td.curTouchStatus = 3;
                }
                td.accumulatedValueRotate = 0;     ///旋转累计值清零
                Scale(go, distanceOffset, td);
            }

        }

        // Reached only after CheckCurTouchStatus passed, so the next frame's offsets are measured
        // from this frame's touches.
        oldTouch1 = newTouch1;
        oldTouch2 = newTouch2;
    }

    /// <summary>
    /// Returns 1 while a two-finger gesture that began on go is in progress, and 0 otherwise. Only
    /// touch 0 is tested against go.
    /// </summary>
    int CheckCurTouchStatus(GameObject go, TouchDatas td)
    {
        if (Input.touchCount <= 1)
        {
            return 0;
        }

        newTouch1 = Input.GetTouch(0);
        newTouch2 = Input.GetTouch(1);

        // On the frame either finger lands, the baseline touches and both accumulators reset, and
        // curTouchStatus becomes 1 only if finger 0 is on go. It returns 0, so no offset is
        // computed on that frame.
        if (newTouch2.phase == TouchPhase.Began || newTouch1.phase == TouchPhase.Began)
        {
            oldTouch2 = newTouch2;
            oldTouch1 = newTouch1;

            #region 开始触摸时进行的初始化工作
            td.accumulatedValueRotate = 0;
            td.accumulatedValueScale = 0;
            td.curTouchStatus = 0;
            if (CheckTouch(go, Input.GetTouch(0)))
            {
                td.curTouchStatus = 1;
            }
            #endregion

            return 0;
        }
        else
        {
            // curTouchStatus 0 means the gesture began off the target. The gesture stays ignored
            // until fingers land again.
            if (td.curTouchStatus < 1)
            {
                return 0;
            }
        }

        return 1;
    }

    // 计算双指伸缩产生的缩放变量偏移
    float GetDoubleFingerDistanceOffset(TouchDatas td)
    {
        // Positive when the fingers spread and negative when they pinch. It is 0 when scaling is
        // disabled, which lets the other gesture win the comparison. Example: 200 pixels apart
        // last frame and 230 now gives 30.
        float distanceOffset = 0;
        if (td.isScale && MyISARUnity.fingerIsCanScale)
        {
            float oldDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position);
            float newDistance = Vector2.Distance(newTouch1.position, newTouch2.position);
            distanceOffset = newDistance - oldDistance;
        }
        return distanceOffset;
    }

    // 计算同时操控产生的旋转和位移偏移
    float GetSameFingerOffset(TouchDatas td)
    {
        float firstOffset = 0;
        float secondOffset = 0;
        float sameDirectionOffset = 0;
        bool canOperate = false;
        // Scheme 1 uses this travel for two-finger drag and other schemes use it for rotation, so
        // the gating flag follows the scheme.
        if (MyISARUnity.iTypeFingerControl == 1)
        {
            canOperate = td.isDrag && MyISARUnity.fingerIsCanDrag;
        }
        else
        {
            canOperate = td.isRotate && MyISARUnity.fingerIsCanRotate;
        }
        if (canOperate)
        {
            // These are distances, not vectors, so a pinch also produces travel; this is why
            // callers compare the value with the distance change. Example: fingers that moved 6
            // and 10 pixels give 8.
            firstOffset = Vector2.Distance(newTouch1.position, oldTouch1.position);
            secondOffset = Vector2.Distance(newTouch2.position, oldTouch2.position);
            sameDirectionOffset = (firstOffset + secondOffset) / 2;
        }
        return sameDirectionOffset;
    }

    // 初始化一些成员的值
    void InitOldRotationAndPosition(GameObject go, TouchDatas td)
    {
        // Captures the current finger positions as the start for Rotate's displacement and the
        // target's current rotation. It also zeroes vPreAddPosition, so the first step is measured
        // from 0.
        if (Input.touchCount == 1)
        {
            td.vOldScreenPositionTouch0 = Input.GetTouch(0).position;
        }
        else if (Input.touchCount >= 2)
        {
            td.vOldScreenPositionTouch0 = Input.GetTouch(0).position;
            td.vOldScreenPositionTouch1 = Input.GetTouch(1).position;
        }

        if (go == MessengerTouch.FULL_SCREEN_TOUCH_GO)
        {
            if (fullScreenContrlGo == null)
            {
                fullScreenContrlGo = GetFullScreenControlGo();
            }
            // The full-screen target is read right after the cache fill with no null check.
            // fullScreenContrlGo_Theme must therefore be set before a full-screen rotation begins.
            td.qOldAngleRotation = fullScreenContrlGo.transform.rotation;
        }
        else
        {
            td.qOldAngleRotation = go.transform.rotation;
        }

        td.vPreAddPosition = new Vector3(0, 0, 0);
    }

    // 判断可能的触摸点
    bool CheckTouch(GameObject go, Touch vTouch)    // 原点击方法
    {
        bool isCheck = false;
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(vTouch.position);

        if (go == MessengerTouch.FULL_SCREEN_TOUCH_GO)
        {
            isCheck = true;  // full_screen 情况不作判定
        }
        else
        {
            // The mask covers every layer except slamhit, so colliders on that layer neither block
            // nor count. The nearest remaining hit must be go's own collider; a hit on a child's
            // collider does not count.
            int layer = 1 << LayerMask.NameToLayer("slamhit"); //过滤slamhit层的对象
            layer = ~layer;

            if (Physics.Raycast(ray, out hit, Mathf.Infinity, layer))
            {
                if (hit.collider.gameObject == go)
                {
                    isCheck = true;
                }
            }
        }
        return isCheck;
    }

    /// <summary>
    /// android check button
    /// </summary>
    /// <param name="go"></param>
    /// <param name="vTouch"></param>
    /// <returns></returns>
    bool CheckTouch2D(GameObject go, Touch vTouch)
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = vTouch.position;

        // Uses the GraphicRaycaster on this same GameObject and checks only the first result, so
        // go must be the topmost UI element under the touch.
        GraphicRaycaster gr = this.GetComponent<GraphicRaycaster>();
        List<RaycastResult> results = new List<RaycastResult>();

        gr.Raycast(eventData, results);

        return results.Count > 0 && results[0].gameObject == go;
    }

    //android 当点击的时候，判断是否点击的UI还是模型
    bool IsPointerOverUIObject()
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        // Asks every raycaster in the current EventSystem at the mouse position, so any UI under
        // the pointer returns true.
        EventSystem.current.RaycastAll(eventData, results);
        return results.Count > 0;
    }

    //android canvasTouch
    bool IsPointerOverUIObject(Canvas canvas, GameObject go, Touch vTouch)
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);

        eventData.position = vTouch.position;

        // Works like CheckTouch2D, but against the given canvas's raycaster.
        GraphicRaycaster gr = canvas.gameObject.GetComponent<GraphicRaycaster>();
        List<RaycastResult> results = new List<RaycastResult>();

        gr.Raycast(eventData, results);

        return results.Count > 0 && results[0].gameObject == go;
    }

    GameObject GetFullScreenControlGo()
    {
        // Callers store the result in fullScreenContrlGo only while that field is null, so this is
        // read again only until a non-null target is cached.
        return fullScreenContrlGo_Theme;
    }

    // 拖动-改
    private void DragMILANIX(GameObject obj, TouchDatas td)
    {
        if (!td.isDrag || !MyISARUnity.fingerIsCanDrag)
        {
            return;
        }

        // Relies on screenSpaceDrag and offsetTouchDrag, which InitBeginDragPosition set when
        // ScaleAndDragMILANIX entered drag mode. It follows finger 0 only, with the same
        // projection as Drag.
        Vector3 vecTarget = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, td.screenSpaceDrag.z);
        Vector3 vTouchDragLocal = Camera.main.ScreenToWorldPoint(vecTarget) + td.offsetTouchDrag;

        if (obj == MessengerTouch.FULL_SCREEN_TOUCH_GO)
        {
            if (fullScreenContrlGo == null)
            {
                fullScreenContrlGo = GetFullScreenControlGo();
            }

            Drag_FullScreen(vTouchDragLocal - fullScreenContrlGo.transform.position);
        }
        else
        {
            Drag_SingleObj(obj, vTouchDragLocal - obj.transform.position);
        }

        if (td.eventType.ContainsKey("Event_Drag"))
            MessengerTouch.Broadcast<GameObject>(td.eventType["Event_Drag"], obj);

    }

    void InitBeginDragPosition(GameObject obj, TouchDatas td)
    {
        if (obj == MessengerTouch.FULL_SCREEN_TOUCH_GO)
        {
            if (fullScreenContrlGo == null)
            {
                fullScreenContrlGo = GetFullScreenControlGo();
            }

            // screenSpaceDrag.z is the target's depth in front of the camera. The offset keeps the
            // grab point under the finger instead of moving the target's origin to it.
            td.screenSpaceDrag = Camera.main.WorldToScreenPoint(fullScreenContrlGo.transform.position);
            td.offsetTouchDrag = fullScreenContrlGo.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, td.screenSpaceDrag.z));
            td.vTouchDrag = fullScreenContrlGo.transform.position;
        }
        else
        {
            td.screenSpaceDrag = Camera.main.WorldToScreenPoint(obj.transform.position);
            td.offsetTouchDrag = obj.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, td.screenSpaceDrag.z));
            td.vTouchDrag = obj.transform.position;
        }
    }

    //缩放+拖动
    private void ScaleAndDragMILANIX(GameObject go, TouchDatas td)
    {
        if ((!td.isScale || !MyISARUnity.fingerIsCanScale) && (!td.isDrag || !MyISARUnity.fingerIsCanDrag))
        {
            return;
        }

        if (CheckCurTouchStatus(go, td) == 0)
        {
            return;
        }

        float distanceOffset = GetDoubleFingerDistanceOffset(td);
        float sameDirectionOffset = GetSameFingerOffset(td);

        // Uses the same selection as ScaleAndRota, with drag in place of rotation. Drag
        // additionally needs bSlamISCanDrag for go, and it reuses the rotate accumulator and
        // criticalValueRotate.
        if (Mathf.Abs(distanceOffset) < Mathf.Abs(sameDirectionOffset)
            && td.isDrag && MyISARUnity.fingerIsCanDrag
            && YXSLAMVARManager.bSlamISCanDrag(go))
        {
            td.accumulatedValueRotate += Mathf.Abs(sameDirectionOffset);
            if (td.accumulatedValueRotate > td.criticalValueRotate)
            {
                if (td.curTouchStatus != 2)
                {
                    // Entering drag mode captures the depth and grab offset from finger 0 at that
                    // moment.
                    InitBeginDragPosition(go, td);
                    td.curTouchStatus = 2;
                }
                td.accumulatedValueScale = 0;
                DragMILANIX(go, td);
            }
        }
        else
        {
            td.accumulatedValueScale += Mathf.Abs(distanceOffset);
            if (td.accumulatedValueScale > td.criticalValueScale)
            {
                if (td.curTouchStatus != 3)
                {
                    td.curTouchStatus = 3;
                }
                td.accumulatedValueRotate = 0;
                Scale(go, distanceOffset, td);
            }

        }

        oldTouch1 = newTouch1;
        oldTouch2 = newTouch2;
    }

    // 旋转-改
    private void RotateMILANIX(GameObject obj, TouchDatas td)
    {
        // One-finger rotation for scheme 1, with the same dragStatus states and 25-pixel start
        // threshold as Drag. It shares dragStatus with Drag, which Update does not call in scheme
        // 1.
        if (Input.touchCount == 1 && Input.GetTouch(0).fingerId == 0)
        {
            // begin {一个触摸点}
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                td.dragStatus = 0;
                if (CheckTouch(obj, Input.GetTouch(0)))
                {
                    td.dragStatus = 1;
                    td.vOldScreenPositionTouch0 = Input.GetTouch(0).position;
                }
            }
            // moved （一个触摸点开始移动）
            else if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                if (!td.isRotate || !MyISARUnity.fingerIsCanRotate)
                {
                    return;
                }

                if (td.dragStatus == 1)
                {
                    if (Vector2.Distance(Input.GetTouch(0).position, td.vOldScreenPositionTouch0) > 25)
                    {
                        td.dragStatus = 2;
                        // Rebaselines from the current finger position, so the rotation does not
                        // jump by the 25 pixels already travelled.
                        InitOldRotationAndPosition(obj, td);
                    }
                }

                if (td.dragStatus == 2)
                {
                    Rotate(obj, td);
                }
            }
            // end （一个触摸点结束）
            else if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
            }
            // Canceled
            else if (Input.GetTouch(0).phase == TouchPhase.Canceled)
            {
            }
        }
        else if (Input.touchCount == 2)
        {
            // Lifting the second finger re-arms state 1 if finger 0 is on obj, so rotation resumes
            // after another threshold crossing.
            if (Input.GetTouch(1).phase == TouchPhase.Ended)
            {
                if (CheckTouch(obj, Input.GetTouch(0)))
                {
                    td.dragStatus = 1;
                }
                else
                {
                    td.dragStatus = 0;
                }
            }
        }
    }

    /// <summary>
    /// go.gameObject下面所有粒子系统，粒子系统的大小*能被模型管理的主体
    /// </summary>
    /// <param name="go"></param>
    /// <param name="modelGoTemp"></param>
    public static void SetParticleSystemScale(GameObject go, GameObject modelGoTemp, bool bSetModel)
    {
        if (go != null)
        {
            // The true argument includes particle systems on inactive children.
            ParticleSystem[] pse = go.transform.GetComponentsInChildren<ParticleSystem>(true);
            if (pse != null)
            {
                for (int i = 0; i < pse.Length; i++)
                {
                    if (pse[i] != null)
                    {
                        YXParticleSystemDatas psd = pse[i].GetComponent<YXParticleSystemDatas>();
                        if (psd == null)
                        {
                            // The first visit adds a YXParticleSystemDatas and records the current
                            // start size and speed. Later calls reuse those values, so repeated
                            // calls do not compound.
                            psd = pse[i].gameObject.AddComponent<YXParticleSystemDatas>();
                            psd.startSize511 = pse[i].startSize;
                            psd.startSpeed511 = pse[i].startSpeed;
                        }
                        if (psd != null && bSetModel && modelGoTemp != null)
                        {
                            // modelGo is set only when bSetModel is true and a model is given.
                            // Passing null with false keeps any earlier assignment.
                            psd.modelGo = modelGoTemp;
                        }

                        // Nothing is resized unless ISARThemeDerivedManager.Instance exists.
                        if (ISARThemeDerivedManager.Instance != null
                            && ISARThemeDerivedManager.Instance.gameObject != null
                            && psd != null && pse[i] != null)
                        {
                            if (psd.modelGo != null)
                            {
                                // Size and speed are the recorded base times the x lossyScale of
                                // modelGo, or of the manager's object when no model is set.
                                // Example: a base size of 0.5 and a lossyScale.x of 3 give 1.5.
                                pse[i].startSize = psd.startSize511 * psd.modelGo.transform.lossyScale.x;
                                pse[i].startSpeed = psd.startSpeed511 * psd.modelGo.transform.lossyScale.x;
                            }
                            else
                            {
                                pse[i].startSize = psd.startSize511 * ISARThemeDerivedManager.Instance.gameObject.transform.lossyScale.x;
                                pse[i].startSpeed = psd.startSpeed511 * ISARThemeDerivedManager.Instance.gameObject.transform.lossyScale.x;
                            }
                        }
                    }
                }
            }
        }
    }
}
