/*
 * On the anchor reticle ("raycastUI"). StatusAncher shows the dwell state on the children
 * raycastUI0/1/2 (under "Canvas", or directly under this object): -1 reset shows raycastUI0,
 * 1 fired shows raycastUI1, 2 dwell started shows raycastUI2; the other two are hidden.
 * Missing children are skipped.
 */
using UnityEngine;

public class AncherControl : MonoBehaviour
{
    private int statusAncher = -1;

    public int StatusAncher
    {
        get { return statusAncher; }
        set
        {
            statusAncher = value;
            int shown = value < 0 ? 0 : value;
            for (int i = 0; i < 3; i++)
            {
                Transform child = transform.Find("Canvas/raycastUI" + i);
                if (child == null)
                {
                    child = transform.Find("raycastUI" + i);
                }
                if (child != null)
                {
                    child.gameObject.SetActive(i == shown);
                }
            }
        }
    }
}
