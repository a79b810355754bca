/*
 * The camera background plane ("CameraBackground"). After the camera (re)starts it takes the
 * camera image's aspect (width along x, height along z, as a Unity plane lies); before a camera
 * switch it drops the texture it showed.
 */
using UnityEngine;

public class CameraPlaneBehaviour : MonoBehaviour
{
    private Vector3 mBaseScale;

    void Awake()
    {
        mBaseScale = transform.localScale;
    }

    public void OnVideoBackgroundConfigChanged()
    {
        ISARRenderer.CameraTextureInfo info = ISARRenderer.Instance.GetVideoTextureInfo();
        if (info.imageSize.x <= 0 || info.imageSize.y <= 0)
        {
            return;
        }
        float aspect = (float)info.imageSize.x / info.imageSize.y;
        transform.localScale = new Vector3(mBaseScale.z * aspect, mBaseScale.y, mBaseScale.z);
        Debug.Log("CameraPlaneBehaviour: fitted to " + info.imageSize.x + "x" + info.imageSize.y);
    }

    public void DestroyCameraTexture()
    {
        Renderer planeRenderer = GetComponent<Renderer>();
        if (planeRenderer == null || planeRenderer.material == null)
        {
            return;
        }
        Texture texture = planeRenderer.material.mainTexture;
        if (texture != null)
        {
            planeRenderer.material.mainTexture = null;
            Destroy(texture);
            Debug.Log("CameraPlaneBehaviour: camera texture destroyed");
        }
    }
}
