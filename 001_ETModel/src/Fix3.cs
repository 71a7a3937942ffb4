using System;
using UnityEngine;

/// <summary>
/// A battle position or offset in Fix64: x along the field, y up, z the depth used for drawing.
/// Lengths (magnitude2, Distance2) are taken on the x-y plane. Sits in no namespace, as its
/// callers expect.
/// </summary>
[Serializable]
public struct Fix3 : IEquatable<Fix3>
{
    public Fix64 x;
    public Fix64 y;
    public Fix64 z;

    public static readonly Fix3 zero = New(0, 0, 0);
    public static readonly Fix3 one = New(1, 1, 1);
    public static readonly Fix3 left = New(-1, 0, 0);
    public static readonly Fix3 right = New(1, 0, 0);
    public static readonly Fix3 up = New(0, 1, 0);

    /// <summary>
    /// The position in floats (for what is drawn).
    /// </summary>
    public Vector3 Vector3 => new Vector3(x.flt_value, y.flt_value, z.flt_value);

    public static Fix3 New(Fix64 x, Fix64 y)
    {
        return New(x, y, Fix64.zero);
    }

    public static Fix3 New(Fix64 x, Fix64 y, Fix64 z)
    {
        Fix3 v;
        v.x = x;
        v.y = y;
        v.z = z;
        return v;
    }

    /// <summary>
    /// The length on the x-y plane, rounded to the nearest raw step.
    /// </summary>
    public Fix64 magnitude2 => Fix64.New(Fix64.SqrtOfSquares(Square(x) + Square(y)));

    /// <summary>
    /// The same direction with length one (over all three axes); the zero vector stays zero.
    /// </summary>
    public Fix3 normalized
    {
        get
        {
            Fix64 length = Fix64.New(Fix64.SqrtOfSquares(Square(x) + Square(y) + Square(z)));
            return length == Fix64.zero ? zero : New(x / length, y / length, z / length);
        }
    }

    /// <summary>
    /// x and y as floats, for the display side.
    /// </summary>
    public Vector2 Vector2 => new Vector2(x.flt_value, y.flt_value);

    public static Fix64 Distance2(Fix3 a, Fix3 b)
    {
        return (a - b).magnitude2;
    }

    private static UInt128 Square(Fix64 value)
    {
        UInt128 raw = (UInt128)(value.internal_value < 0 ? -(Int128)value.internal_value : value.internal_value);
        return raw * raw;
    }

    public static Fix3 operator +(Fix3 a, Fix3 b) => New(a.x + b.x, a.y + b.y, a.z + b.z);
    /// <summary>
    /// A float offset (from the display side) added to a battle position.
    /// </summary>
    public static Fix3 operator +(Fix3 a, Vector3 b) => a + (Fix3)b;
    public static Fix3 operator -(Fix3 a, Fix3 b) => New(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Fix3 operator *(Fix3 a, Fix64 d) => New(a.x * d, a.y * d, a.z * d);
    public static Fix3 operator *(Fix64 d, Fix3 a) => a * d;
    public static explicit operator Fix3(Vector3 v) => New(v.x, v.y, v.z);
    public static bool operator ==(Fix3 a, Fix3 b) => a.Equals(b);
    public static bool operator !=(Fix3 a, Fix3 b) => !a.Equals(b);

    public bool Equals(Fix3 other) => x == other.x && y == other.y && z == other.z;
    public override bool Equals(object obj) => obj is Fix3 other && Equals(other);
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public override string ToString() => $"({x}, {y}, {z})";
}
