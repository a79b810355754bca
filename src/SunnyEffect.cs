/*
 * On the sunny weather effect: ISARWeatherController turns it to face the theme with
 * RotationEffect (yaw in degrees; pitch and roll are kept).
 */
using UnityEngine;

public class SunnyEffect : MonoBehaviour
{
    public void RotationEffect(float eulerY)
    {
        Vector3 euler = transform.eulerAngles;
        transform.eulerAngles = new Vector3(euler.x, eulerY, euler.z);
    }
}
