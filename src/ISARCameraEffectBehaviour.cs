/*
 * The scanning effect shown over the camera image while the theme is searched for. SetScanEnable
 * shows or hides this object's children (the effect's parts); scanEnabled keeps the state.
 */
using UnityEngine;

public class ISARCameraEffectBehaviour : MonoBehaviour
{
    public static ISARCameraEffectBehaviour Instance { get; private set; }

    public bool scanEnabled { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void SetScanEnable(bool enable)
    {
        scanEnabled = enable;
        foreach (Transform child in GetComponentsInChildren<Transform>(true))
        {
            if (child.parent == transform)
            {
                child.gameObject.SetActive(enable);
            }
        }
        Debug.Log("ISARCameraEffectBehaviour: scan effect " + (enable ? "shown" : "hidden"));
    }
}
