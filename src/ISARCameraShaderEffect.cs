/*
 * On the camera image plane ("Plane"), added by ISARWeatherController. ChangeShaderData tints the
 * plane's material for the weather shown: grey for overcast and fog, cool and darker for rain and
 * storms, cool and bright for snow, yellow-brown for haze, warm for sunny. The plane's own colour
 * comes back when the component is destroyed (weather cleared).
 */
using UnityEngine;

public class ISARCameraShaderEffect : MonoBehaviour
{
    // One tint per ISARWeatherController.WeatherType, in that order.
    private static readonly Color[] weatherTints = new Color[] {
        new Color(0.80f, 0.80f, 0.85f), // OverCast
        new Color(0.90f, 0.90f, 0.95f), // Cloudy
        new Color(1.00f, 0.97f, 0.88f), // Sunny
        new Color(0.80f, 0.85f, 0.92f), // RainLight
        new Color(0.72f, 0.78f, 0.88f), // RainMedium
        new Color(0.60f, 0.66f, 0.78f), // RainStorm
        new Color(0.58f, 0.60f, 0.72f), // ThunderShower
        new Color(0.95f, 0.97f, 1.00f), // SnowLight
        new Color(0.92f, 0.95f, 1.00f), // SnowGreat
        new Color(0.82f, 0.86f, 0.95f), // RainAndSnow
        new Color(0.75f, 0.80f, 0.90f), // HailStone
        new Color(0.88f, 0.88f, 0.88f), // Fog
        new Color(0.92f, 0.88f, 0.78f), // HazeLight
        new Color(0.85f, 0.80f, 0.68f), // HazeMedium
        new Color(0.78f, 0.72f, 0.58f)  // HazeHeavy
    };

    private bool hasOriginal = false;
    private Color originalColor;

    public void ChangeShaderData(ISARWeatherController.WeatherType type)
    {
        Renderer planeRenderer = GetComponent<Renderer>();
        if (planeRenderer == null)
        {
            return;
        }
        if (!hasOriginal)
        {
            originalColor = planeRenderer.material.color;
            hasOriginal = true;
        }
        int index = (int)type;
        planeRenderer.material.color = index >= 0 && index < weatherTints.Length ? weatherTints[index] : originalColor;
    }

    void OnDestroy()
    {
        Renderer planeRenderer = GetComponent<Renderer>();
        if (hasOriginal && planeRenderer != null)
        {
            planeRenderer.material.color = originalColor;
        }
    }
}
