/*
 * Added beside ISARWeatherController while weather runs. Each frame it reads the gyro attitude:
 * the device counts as still once it has turned less than StillSpeed degrees a second for
 * StillTime seconds (ISARWeatherController.IsStaticOK), and a turn to the side of MoveAngle
 * degrees or more, new or the other way, is passed on with rightMoveDir (true = right).
 */
using UnityEngine;

public class ISARGyroController : MonoBehaviour
{
    public float StillSpeed = 5f;
    public float StillTime = 0.5f;
    public float MoveAngle = 3f;

    private ISARWeatherController weather;
    private bool hasReading = false;
    private Quaternion lastAttitude;
    private float lastYaw;
    private float stillTimer = 0;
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
        Quaternion attitude = Input.gyro.attitude;
        if (attitude.x == 0 && attitude.y == 0 && attitude.z == 0 && attitude.w == 0)
        {
            return; // no reading yet
        }
        float yaw = Yaw(attitude);
        if (!hasReading)
        {
            hasReading = true;
            lastAttitude = attitude;
            lastYaw = yaw;
        }
        float speed = Time.deltaTime > 0 ? AngleBetween(lastAttitude, attitude) / Time.deltaTime : 0;
        float deltaYaw = yaw - lastYaw;
        if (deltaYaw > 180) deltaYaw -= 360;
        if (deltaYaw < -180) deltaYaw += 360;
        lastAttitude = attitude;
        lastYaw = yaw;

        if (speed < StillSpeed)
        {
            stillTimer += Time.deltaTime;
            if (stillTimer >= StillTime)
            {
                weather.IsStaticOK = true;
                turned = 0;
                lastDirection = 0;
            }
            return;
        }
        stillTimer = 0;
        weather.IsStaticOK = false;

        turned += deltaYaw;
        if (Mathf.Abs(turned) >= MoveAngle)
        {
            int direction = turned > 0 ? 1 : -1;
            turned = 0;
            if (direction != lastDirection)
            {
                lastDirection = direction;
                Debug.Log("ISARGyroController: device moves " + (direction > 0 ? "right" : "left"));
                weather.rightMoveDir(direction > 0);
            }
        }
    }

    // Heading of the device camera round the vertical, in Unity's axes (gyro attitude is right-handed).
    private static float Yaw(Quaternion attitude)
    {
        Quaternion q = Quaternion.Euler(90, 0, 0) * new Quaternion(attitude.x, attitude.y, -attitude.z, -attitude.w);
        return q.eulerAngles.y;
    }

    private static float AngleBetween(Quaternion a, Quaternion b)
    {
        float dot = Mathf.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w);
        return (float)(2 * System.Math.Acos(Mathf.Min(dot, 1f)) * 180 / System.Math.PI);
    }
}
