/*
 * Added beside ISARWeatherController while weather runs. Each frame it reads the gyro attitude
 * (device to world, world z up). The device counts as horizontal (flat) while its screen faces up
 * or down within FlatAngle degrees; ISARWeatherController.IsStaticOK follows that, and the
 * controller tells the host (ISARWeatherDeviceStatusUpdate(horizontal)) when it changes. While
 * upright, a turn to the side of MoveAngle degrees or more, the other way than the last one, is
 * passed on with rightMoveDir (true = right, clockwise seen from above).
 */
using UnityEngine;

public class ISARGyroController : MonoBehaviour
{
    public float FlatAngle = 45f;
    public float MoveAngle = 10f;

    private ISARWeatherController weather;
    private bool hasHeading = false;
    private float lastHeading;
    private float turned = 0;
    private int lastDirection = 0;

    void Start()
    {
        Input.gyro.enabled = true;
    }

    void Update()
    {
        if (weather == null)
        {
            weather = GetComponent<ISARWeatherController>();
            if (weather == null)
            {
                return;
            }
        }
        Vector3 screen = Input.gyro.attitude * Vector3.forward; // out of the screen, in world axes
        bool horizontal = Mathf.Abs(screen.z) > Mathf.Cos(FlatAngle * Mathf.Deg2Rad);
        weather.IsStaticOK = horizontal;
        if (horizontal)
        {
            hasHeading = false;
            return;
        }

        // Heading of the back camera (opposite the screen), clockwise from world y.
        float heading = Mathf.Atan2(-screen.x, -screen.y) * Mathf.Rad2Deg;
        float deltaHeading = hasHeading ? heading - lastHeading : 0;
        if (deltaHeading > 180) deltaHeading -= 360;
        if (deltaHeading < -180) deltaHeading += 360;
        hasHeading = true;
        lastHeading = heading;

        turned += deltaHeading;
        if (Mathf.Abs(turned) >= MoveAngle)
        {
            int direction = turned > 0 ? 1 : -1;
            turned = 0;
            if (direction != lastDirection)
            {
                lastDirection = direction;
                weather.rightMoveDir(direction > 0);
            }
        }
    }
}
