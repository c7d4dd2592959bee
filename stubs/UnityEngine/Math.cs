// Stand-in for the Unity engine: the vector and number types that the scripts use. Not Unity's code.
namespace UnityEngine;

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static Vector2 up => new(0, 1);

    public float magnitude => MathF.Sqrt(x * x + y * y);

    public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : default;

    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);

    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);

    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);

    public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);

    public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;

    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);

    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public float magnitude => MathF.Sqrt(Dot(this, this));

    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : default;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);

    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);

    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);

    public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);

    static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp(t, 0, 1);

    /// <summary>
    /// Turns a toward b as directions from the origin, by the share t of the angle between them, and
    /// blends their lengths.
    /// </summary>
    public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
    {
        t = Mathf.Clamp(t, 0, 1);
        float lengthA = a.magnitude, lengthB = b.magnitude;
        if (lengthA < 1e-5f || lengthB < 1e-5f)
        {
            return Lerp(a, b, t);
        }
        Vector3 from = a / lengthA, to = b / lengthB;
        float cos = Mathf.Clamp(Dot(from, to), -1, 1), angle = MathF.Acos(cos) * t;
        // The direction at right angles to from, toward to; for opposite directions, any in the plane.
        var side = (to - from * cos).normalized;
        if (side.magnitude == 0)
        {
            side = new Vector3(-from.y, from.x, 0);
        }
        return (from * MathF.Cos(angle) + side * MathF.Sin(angle)) * (lengthA + (lengthB - lengthA) * t);
    }
}

/// <summary>Rotation is not modelled.</summary>
public struct Quaternion
{
    /// <summary>
    /// Identity here is the default value with w of 0, unlike Unity, where Quaternion.identity has
    /// w of 1.
    /// </summary>
    public static Quaternion identity => default;
}

public static class Mathf
{
    /// <summary>
    /// Math.Clamp throws when min exceeds max, unlike Unity's Mathf.Clamp, which does not throw.
    /// </summary>
    public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);

    public static float Abs(float f) => Math.Abs(f);
}

public struct LayerMask
{
    public int value;

    public static implicit operator int(LayerMask mask) => mask.value;

    public static implicit operator LayerMask(int value) => new LayerMask { value = value };
}

/// <summary>
/// Only five keys, numbered from 0, unlike Unity's KeyCode, where A is 97.
/// </summary>
public enum KeyCode
{
    A,
    D,
    E,
    Q,
    W
}
