// Stands in for Unity's standard-assets Blur image effect: the camera blur that
// BlurControlBehaviour adds and removes. Nothing is drawn here, so it holds no members.
public class Blur : UnityEngine.MonoBehaviour
{
}
