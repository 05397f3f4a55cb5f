using UnityEngine;

/// <summary>
/// Utilities' math written as extension methods of the engine's types.
/// </summary>
public static class UtilitiesExtensions
{
    public static Vector3 Mul(this Quaternion rotation, Vector3 point)
    {
        return Utilities.Mul(rotation, point);
    }

    public static Quaternion Normalize(this Quaternion q)
    {
        return Utilities.Normalize(q);
    }

    public static bool OutofWorld(this Vector3 p)
    {
        return Utilities.OutofWorld(p);
    }
}
