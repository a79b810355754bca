/*
 * One object's entry in RaycastAutoEvent.listRaycastEventData: the object the anchor ray can
 * click, and whether it listens for that click. Entries are changed in place (a class, not a
 * struct), as TouchDatas are for touches.
 */
using UnityEngine;

public class RaycastEventData
{
    public GameObject go;
    public bool isClick = false;
}
