/*
 * Starts iTween animations on a GameObject from a WidgetGroupAnimation description, using iTween's
 * hashtable argument API. MakeAnimation stores the target in the static targetObject, then
 * dispatches each entry of widgetAnimationGroup by type to a helper that builds the argument table
 * and starts the tween, while colour, UV and NONE entries do nothing. The helpers read
 * targetObject rather than a parameter, so it must be set before they run. Every entry uses the
 * group's duration and delay, so the tweens start and end together. Each vector from the data has
 * its y and z swapped before use, and each tween sends AnimationOnComplete to the target when it
 * finishes.
 */
using UnityEngine;
using System.Collections;

public class ISARAnimation
{
    /// <summary>
    /// Set by MakeAnimation and read by every private helper, so a second MakeAnimation call
    /// retargets all later helper calls.
    /// </summary>
    public static GameObject targetObject;

    public static bool pageDirectionUp = true;

    public static void MakeAnimation(GameObject target, WidgetGroupAnimation groupAnimation)
    {
        targetObject = target;
        for (int i = 0; i < groupAnimation.widgetAnimationGroup.Count; i++)
        {
            WidgetBaseAnimation animation = groupAnimation.widgetAnimationGroup[i];
            // Label order does not matter in a C# switch, so PATH still reaches PathTo even though
            // it follows default.
            switch (animation.animationType)
            {
                case AnimationType.NONE:
                    break;
                case AnimationType.COLOR:
                    break;
                case AnimationType.POSITION:
                    PositionTo(groupAnimation, animation);
                    break;
                case AnimationType.ROTATE:
                    RotateTo(groupAnimation, animation);
                    break;
                case AnimationType.SCALE:
                    ScaleTo(groupAnimation, animation);
                    break;
                case AnimationType.UV_ANIMATION_ERASE:
                case AnimationType.UV_ANIMATION_CUT:
                case AnimationType.UV_OFFSET:
                case AnimationType.UV_SCALE:
                default:
                 break;
                case AnimationType.PATH:
                    PathTo(groupAnimation, animation);
                    break;
            
            }
        }

        groupAnimation.isMadeAnimation = true;
    }

    private static void RotateTo(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
    {
        // The start rotation is applied at once with y and z swapped, e.g. startValue (10, 20, 30)
        // becomes local angles (10, 30, 20).
        targetObject.transform.localEulerAngles = new Vector3(baseAnimation.startValue.x,baseAnimation.startValue.z, baseAnimation.startValue.y);
        // iTween's RotateBy multiplies amount by 360, so dividing here turns degrees into turns,
        // e.g. endValue.x of 90 gives 0.25, a 90-degree turn. The rotation is added to the start
        // angles, so endValue acts as a delta rather than a target angle.
        Vector3 eulerRotation = new Vector3(
            baseAnimation.endValue.x / 360f, 
            baseAnimation.endValue.z / 360f, 
            baseAnimation.endValue.y / 360f);
        
        Hashtable hash = new Hashtable();
        hash.Add("amount",eulerRotation);
        hash.Add("time", groupAnimation.duration);
        hash.Add("delay", groupAnimation.delayTime);
        hash.Add("islocal", true);
        hash.Add("easetype", baseAnimation.easeType);
        hash.Add("looptype", baseAnimation.loopType);
        hash.Add("repeatcount", baseAnimation.repeatCount);
        // iTween sends this method name as a message to oncompletetarget when the tween ends.
        hash.Add("oncomplete", "AnimationOnComplete");
        hash.Add("oncompletetarget", targetObject);
        iTween.RotateBy(targetObject,hash);
    }

    private static void PositionTo(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
    {
        Vector3 startPosition = new Vector3(baseAnimation.startValue.x,baseAnimation.startValue.z, baseAnimation.startValue.y);
        Vector3 endPosition = new Vector3(baseAnimation.endValue.x, baseAnimation.endValue.z, baseAnimation.endValue.y);
        
        // Snapping to the start first makes MoveTo run from startPosition to endPosition instead
        // of from wherever the object was.
        targetObject.transform.localPosition = startPosition;
        
        Hashtable hash = new Hashtable();
        hash.Add("position",endPosition);
        hash.Add("time", groupAnimation.duration);
        hash.Add("delay", groupAnimation.delayTime);
        hash.Add("islocal", true);
        hash.Add("easetype", baseAnimation.easeType);
        hash.Add("looptype", baseAnimation.loopType);
        hash.Add("repeatcount", baseAnimation.repeatCount);
        hash.Add("oncomplete", "AnimationOnComplete");   
        hash.Add("oncompletetarget", targetObject);
        iTween.MoveTo(targetObject,hash);
    }

    private static void ScaleTo(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
    {
        // The end scale is relative to the current scale: endValue (2, 3, 1) becomes (2, 1, 3)
        // after the swap, and on a localScale of (1, 2, 1) gives (2, 2, 3). No start value is
        // applied, so the tween begins at the current scale.
        Vector3 endScale = Vector3.Scale(new Vector3(baseAnimation.endValue.x, baseAnimation.endValue.z, baseAnimation.endValue.y), targetObject.transform.localScale);
        
        Hashtable hash = new Hashtable();
        hash.Add("scale",endScale);
        hash.Add("time", groupAnimation.duration);
        hash.Add("delay", groupAnimation.delayTime);
        hash.Add("easetype", baseAnimation.easeType);
        hash.Add("looptype", baseAnimation.loopType);
        hash.Add("repeatcount", baseAnimation.repeatCount);
        hash.Add("oncomplete", "AnimationOnComplete");    
        hash.Add("oncompletetarget", targetObject);
        iTween.ScaleTo(targetObject,hash);

    }

    private static void PathTo(WidgetGroupAnimation groupAnimation, WidgetBaseAnimation baseAnimation)
    {
        // Cloning keeps the y/z swap below from rewriting the array stored on baseAnimation; a
        // null oPaths skips the tween entirely.
        Vector3[] path = baseAnimation.oPaths != null ? (Vector3[])baseAnimation.oPaths.Clone() : null;
        
        for (int i = 0; path != null && i < path.Length; i++)
        {
            path[i] = new Vector3(path[i].x, path[i].z, path[i].y);
        }
        
        if (path != null)
        {
            Hashtable hash = new Hashtable();
            // Unlike PositionTo, no islocal key is set, so iTween treats these points as world
            // positions.
            hash.Add("path", path);
            hash.Add("time", groupAnimation.duration);
            hash.Add("delay", groupAnimation.delayTime);
            hash.Add("easetype", baseAnimation.easeType);
            hash.Add("looptype", baseAnimation.loopType);
            hash.Add("repeatcount", baseAnimation.repeatCount);
            hash.Add("oncomplete", "AnimationOnComplete");
            hash.Add("oncompletetarget", targetObject);
            iTween.MoveTo(targetObject,hash);
        }
    }

}
