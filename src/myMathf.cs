using System;
using UnityEngine;

/// <summary>
/// Math helpers shared by the ship steering and the money counters.
/// </summary>
public static class myMathf
{
    /// <summary>
    /// Heading of a direction on the water in degrees, 0..360, measured from +X (east) toward
    /// +Z (north), counter-clockwise seen from above: +X gives 0, +Z gives 90, -Z gives 270 (the
    /// range ShipController.TouchDrag wraps its target into). Turning right (clockwise) lowers it,
    /// so "current - target" above 0 means turn right, and Euler(0, -angle + 90, 0) is the
    /// matching world yaw. Height is ignored.
    /// </summary>
    public static float GetAngleForward(Vector3 dir)
    {
        float angle = Mathf.Atan2(dir.z, dir.x) * Mathf.Rad2Deg;
        return angle < 0f ? angle + 360f : angle;
    }

    /// <summary>
    /// Linear interpolation of whole amounts; t is clamped to 0..1, so t = 1 gives exactly b.
    /// </summary>
    public static long Lerp(long a, long b, double t)
    {
        if (t <= 0d)
        {
            return a;
        }
        if (t >= 1d)
        {
            return b;
        }
        return a + (long)Math.Round((b - a) * t);
    }
}
