/*
 * On the anchor effect ("Prefad/ancherEffect"). Each time the object is shown it plays its frames
 * (if it has any) once over animPlayTime seconds on its renderer, then hides itself.
 * RaycastAutoEvent sets animPlayTime to the dwell time left once the effect starts.
 */
using UnityEngine;

public class FrameAnimControl : MonoBehaviour
{
    public static float animPlayTime = 1.5f;

    public Texture[] frames = new Texture[0];

    private float playTime = 0;

    void OnEnable()
    {
        playTime = 0;
    }

    void Update()
    {
        playTime += Time.deltaTime;
        if (playTime >= animPlayTime)
        {
            gameObject.SetActive(false);
            return;
        }
        Renderer frameRenderer = GetComponent<Renderer>();
        if (frames.Length > 0 && frameRenderer != null)
        {
            int frame = Mathf.Min(frames.Length - 1, Mathf.FloorToInt(playTime / animPlayTime * frames.Length));
            frameRenderer.material.mainTexture = frames[frame];
        }
    }
}
