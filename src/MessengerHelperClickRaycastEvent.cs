/*
 * Survives scene loads and clears non-permanent ray-event listeners after each new scene loads.
 */
using UnityEngine;
using UDebug = UnityEngine.Debug;

sealed public class MessengerHelperClickRaycastEvent : MonoBehaviour
{

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void OnLevelWasLoaded(int unused)
    {
        MessengerRayEvent.Cleanup();
    }
}
