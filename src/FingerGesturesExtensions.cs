/*
 * Extension methods that give a short label for a distance unit and convert float and Vector2
 * distances between units by passing them to ISARFingerGestures.Convert. The In, Centimeters and
 * Inches helpers all treat the input as pixels and fix the source unit to Pixels, so each one is a
 * shortcut for Convert with that source unit.
 */
using System;
using UnityEngine;
using UDebug = UnityEngine.Debug;

/// <summary>
/// Extension methods
/// </summary>
public static class FingerGesturesExtensions
{
    /// <summary>
    /// Returns the abbreviated form of the measurement unit
    /// </summary>
    /// <param name="unit"></param>
    /// <returns></returns>
    public static string Abreviation(this DistanceUnit unit)
    {
        // Any unit without a case here falls back to the enum's own name through ToString.
        switch (unit)
        {
            case DistanceUnit.Centimeters:
                return "cm";
            case DistanceUnit.Inches:
                return "in";
            case DistanceUnit.Pixels:
                return "px";
        }

        return unit.ToString();
    }


    public static float Convert(this float value, DistanceUnit fromUnit, DistanceUnit toUnit)
    {
        return ISARFingerGestures.Convert(value, fromUnit, toUnit);
    }


    /// <summary>
    /// Called as value.In(unit); Centimeters and Inches below are forms of this call with the
    /// target unit already chosen.
    /// </summary>
    public static float In(this float valueInPixels, DistanceUnit toUnit)
    {
        return Convert(valueInPixels, DistanceUnit.Pixels, toUnit);
    }

    public static float Centimeters(this float valueInPixels)
    {
        return In(valueInPixels, DistanceUnit.Centimeters);
    }

    public static float Inches(this float valueInPixels)
    {
        return In(valueInPixels, DistanceUnit.Inches);
    }


    public static Vector2 Convert(this Vector2 v, DistanceUnit fromUnit, DistanceUnit toUnit)
    {
        return ISARFingerGestures.Convert(v, fromUnit, toUnit);
    }

    public static Vector2 In(this Vector2 vecInPixels, DistanceUnit toUnit)
    {
        return Convert(vecInPixels, DistanceUnit.Pixels, toUnit);
    }

    public static Vector2 Centimeters(this Vector2 vecInPixels)
    {
        return In(vecInPixels, DistanceUnit.Centimeters);
    }

    public static Vector2 Inches(this Vector2 vecInPixels)
    {
        return In(vecInPixels, DistanceUnit.Inches);
    }

}
