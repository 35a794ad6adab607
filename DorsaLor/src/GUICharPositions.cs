/*
 * Holds fixed placement data for windows that show 3D characters: Min/Max corner pairs per
 * character, one 2D position and one size value. All of them are public static fields read by
 * other code, and none is readonly or const, so an assignment anywhere changes the value for every
 * reader.
 */
using UnityEngine;

/// <summary>
/// This class contains 3d coordinates where to place chars in a window with 3D chars.
/// </summary>
public static class GUICharPositions
{
    /// <summary>
    /// In every Min/Max pair here each Min component is smaller than the matching Max component, so
    /// each pair spans an axis-aligned box, and that order should be kept when editing.
    /// </summary>
    public static Vector3 c_FireBoundsMin = new Vector3(-5.7f, 99.9f, -2.7f);
    public static Vector3 c_FireBoundsMax = new Vector3(-3.6f, 102.2f, -1.1f);

    public static Vector3 c_HumanBoundsMin = new Vector3(-5.9f, 99.7f, 1.4f);
    public static Vector3 c_HumanBoundsMax = new Vector3(-2.5f, 104.4f, 4.1f);

    public static Vector3 c_WaterBoundsMin = new Vector3(-2.7f, 100.1f, 4.5f);
    public static Vector3 c_WaterBoundsMax = new Vector3(-0.1f, 104f, 7.2f);

    public static Vector3 c_EarthBoundsMin = new Vector3(0.1f, 99.4f, 3.9f);
    public static Vector3 c_EarthBoundsMax = new Vector3(2.4f, 102f, 5.6f);

    public static Vector3 c_CapBoundsMin = new Vector3(-15.1f, -14.4f, -65.6f);
    public static Vector3 c_CapBoundsMax = new Vector3(-13.9f, -12.8f, -64.5f);

    public static Vector3 c_OrkBoundsMin = new Vector3(-14f, -14.4f, -66f);
    public static Vector3 c_OrkBoundsMax = new Vector3(-12.6f, -12.9f, -64.6f);

    public static Vector3 c_FairyBoundsMin = new Vector3(-13.8f, -14.6f, -65.8f);
    public static Vector3 c_FairyBoundsMax = new Vector3(-12.6f, -13.3f, -64.6f);

    public static Vector3 c_CaptainBoundsMin = new Vector3(-1.4f, 103.2f, -10.2f);
    public static Vector3 c_CaptainBoundsMax = new Vector3(-0.2f, 104.9f, -8.8f);

    /// <summary>
    /// A Vector2, unlike the boxes, so it carries no depth.
    /// </summary>
    public static Vector2 c_FairyPositionLeft = new Vector2(0.2f, 0.2f);

    public static Vector3 c_TalentFairyBoundsMin = new Vector3(-55.3f, 20.4f, -4.8f);
    public static Vector3 c_TalentFairyBoundsMax = new Vector3(-54.4f, 22f, -3.2f);

    public static float c_BaronSize = 0.75f;
}
