/*
 * Sends tap and double-tap events from the two messengers to the widget manager on the parent
 * object, and plays a punch-scale animation on the widget. Start turns off light probes and
 * shadows on child meshes and registers the tap listeners. The first Update that finds a parent
 * caches it, and for video widgets only it also registers the double-tap listener. WidgetTouch
 * passes true for a double tap and false for a single tap.
 */
using UnityEngine;
using System.Collections;

public class MouseClick : MonoBehaviour
{
    protected Transform tranParent = null;


    protected bool touchAgain = false;          //双击

    protected virtual void Start()
    {
        MeshRenderer[] render = gameObject.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < render.Length; i++)
        {
            render[i].useLightProbes = false;
            render[i].receiveShadows = false;
            render[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }

        MessengerTouch.AddListener<GameObject>("Event_Click", OnClickFun,gameObject);
        MessengerRayEvent.AddListener<GameObject>("Raycast_Event_Click", OnClickFun, gameObject);
    }

    protected virtual void Update()
    {
        // Runs until a parent is found and then stops, so the double-tap listener is added at most
        // once. A parent or widget type that changes later is never checked again.
        if (tranParent == null)
        {
            tranParent = transform.parent;//孩子节点的父节点
            if (tranParent != null)
            {
                ISARWidgetManager widgetManager = transform.parent.gameObject.GetComponent<ISARWidgetManager>();
                if (widgetManager && widgetManager.widget.widgetType == Widget_Type.VIDEO)
                {
                    MessengerTouch.AddListener<GameObject>("Event_DoubleClick", OnDoubleClickFun, gameObject);
                }
            }
        }
    }


    
    protected void OnClickFun(GameObject go)
    {
        ISARWidgetManager widgetManager = transform.parent ? transform.parent.gameObject.GetComponent<ISARWidgetManager>() : null;

        if (widgetManager)
        {
            // Video widgets go through WidgetTouch, while other widgets receive the single-tap
            // call directly.
            if (widgetManager.widget.widgetType != Widget_Type.VIDEO)
            {
                widgetManager.WidgetIsBeTouch(false);
            }
            else
            {
                WidgetTouch(false);
            }
        }
        MakeTouchAnimation();
    }

    protected void OnDoubleClickFun(GameObject go)
    {
        ISARWidgetManager widgetManager = transform.parent.gameObject.GetComponent<ISARWidgetManager>();
        if (widgetManager && widgetManager.widget.widgetType == Widget_Type.VIDEO)//视频控件
        {
            WidgetTouch(true);
        }
        MakeTouchAnimation();
    }

    protected virtual void OnMouseDown()
    {
    }

    protected virtual void OnMouseUp()
    {

    }

    IEnumerator DelaySetTouchAgain()
    {
        yield return new WaitForSeconds(0.5f);
        if (touchAgain)
        {
            WidgetTouch(false);
        }
        touchAgain = false;
    }

    /// <summary>
    /// Looks for the manager on the parent first, then one level higher when the parent is a video
    /// player, so touches on objects nested inside a player still reach the widget.
    /// </summary>
    void WidgetTouch(bool doubleTouch)
    {
        ISARWidgetManager widgetManager = transform.parent.gameObject.GetComponent<ISARWidgetManager>();
        if (widgetManager)
        {
            widgetManager.WidgetIsBeTouch(doubleTouch);
        }
        else
        {
            ISARVideoPlayer widgetVideoPlayer = transform.parent.GetComponent<ISARVideoPlayer>();
            if (widgetVideoPlayer)
            {
                ISARWidgetManager widgetManager1 = widgetVideoPlayer.transform.parent.gameObject.GetComponent<ISARWidgetManager>();
                if (widgetManager1)
                {
                    widgetManager1.WidgetIsBeTouch(doubleTouch);
                }
            }
        }
    }

    /// <summary>
    /// Only initialized widgets with one of the listed action types bounce. The punch is applied to
    /// the manager's object, so the whole widget scales out by up to 0.5 on each axis and settles
    /// back within 0.5 seconds.
    /// </summary>
    protected void MakeTouchAnimation()
    {
        if (transform.parent)
        {
            ISARWidgetManager widgetManager = transform.parent.gameObject.GetComponent<ISARWidgetManager>();
            if (widgetManager && widgetManager.widget.isInitialized)
            {
                if (widgetManager.widget.widgetActionType == ActionType.NONE ||
                    widgetManager.widget.widgetActionType == ActionType.LINK ||
                    widgetManager.widget.widgetActionType == ActionType.GEO ||
                    widgetManager.widget.widgetActionType == ActionType.EXPAND ||
                    widgetManager.widget.widgetActionType == ActionType.ALBUM ||
                    widgetManager.widget.widgetActionType == ActionType.APP_DOWNLOAD||
                    widgetManager.widget.widgetActionType == ActionType.VIDEO_EXT)
                {
                    iTween.PunchScale(widgetManager.gameObject, new Vector3(0.5f, 0.5f, 0.5f), 0.5f);
                }
            }
        }
    }
}
