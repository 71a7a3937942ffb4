using System;

/// <summary>
/// The battle's fixed-point number, shared with the game client: a long holding the value times
/// 2^16, so that every machine computes the same bits. Multiply and divide round to the nearest
/// raw step (halves away from zero); results past the range stop at maximum or -maximum; a
/// float or double becomes the nearest raw step. Sits in no namespace, as its callers expect.
/// </summary>
[Serializable]
public struct Fix64 : IEquatable<Fix64>, IComparable<Fix64>
{
    private const int FRACTION_BITS = 16;
    private const long ONE = 1L << FRACTION_BITS;

    /// <summary>
    /// The raw value: the number times 2^16.
    /// </summary>
    public long internal_value;

    public static readonly Fix64 zero = new Fix64();
    public static readonly Fix64 one = New(1);
    public static readonly Fix64 hundred = New(100);
    public static readonly Fix64 _one = New(-1);
    public static readonly Fix64 minus_one = New(-1);
    public static readonly Fix64 maximum = New(long.MaxValue);
    public static readonly Fix64 DECIMAL_DOT_1 = One / 10;
    public static readonly Fix64 DECIMAL_DOT_2 = One * 2 / 10;
    public static readonly Fix64 DECIMAL_DOT_3 = One * 3 / 10;
    public static readonly Fix64 DECIMAL_DOT_4 = One * 4 / 10;
    public static readonly Fix64 inverse_1_2 = One / 2;
    public static readonly Fix64 inverse_1_3 = One / 3;
    public static readonly Fix64 inverse_1_4 = One / 4;
    public static readonly Fix64 inverse_1_5 = One / 5;

    public static Fix64 One => one;
    public static Fix64 Zero => zero;

    /// <summary>
    /// A long is taken as the raw value (callers pass whole numbers as int).
    /// </summary>
    public static Fix64 New(long raw)
    {
        Fix64 f;
        f.internal_value = raw;
        return f;
    }

    public static Fix64 New(int value)
    {
        return New((long)value << FRACTION_BITS);
    }

    public static Fix64 New(float value)
    {
        return New((double)value);
    }

    public static Fix64 New(double value)
    {
        // Scaling by a power of two is exact, so only the rounding below decides the result.
        double scaled = Math.Round(value * ONE, MidpointRounding.AwayFromZero);
        if (double.IsNaN(scaled))
        {
            return zero;
        }
        if (scaled >= long.MaxValue)
        {
            return maximum;
        }
        if (scaled <= -long.MaxValue)
        {
            return -maximum;
        }
        return New((long)scaled);
    }

    /// <summary>
    /// The whole part, cut toward zero.
    /// </summary>
    public int int_value => (int)(internal_value / ONE);

    public float flt_value => (float)((double)internal_value / ONE);

    public static Fix64 Abs(Fix64 value)
    {
        return value.internal_value < 0 ? -value : value;
    }

    public static Fix64 Min(Fix64 a, Fix64 b)
    {
        return a.internal_value <= b.internal_value ? a : b;
    }

    public static Fix64 Max(Fix64 a, Fix64 b)
    {
        return a.internal_value >= b.internal_value ? a : b;
    }

    public static Fix64 Clamp01(Fix64 value)
    {
        return Clamp(value, zero, one);
    }

    public static Fix64 Clamp(Fix64 value, Fix64 min, Fix64 max)
    {
        if (value.internal_value < min.internal_value)
        {
            return min;
        }
        if (value.internal_value > max.internal_value)
        {
            return max;
        }
        return value;
    }

    /// <summary>
    /// The largest whole number not above the value, so -1.5 gives -2.
    /// </summary>
    public static Fix64 Floor(Fix64 value)
    {
        return New(value.internal_value & ~(ONE - 1));
    }

    /// <summary>
    /// Repeated multiplication, each step rounded as the * operator rounds; a negative power
    /// divides one by the result.
    /// </summary>
    public static Fix64 Pow(Fix64 value, int power)
    {
        Fix64 result = one;
        for (int i = 0; i < Math.Abs(power); i++)
        {
            result *= value;
        }
        return power < 0 ? one / result : result;
    }

    /// <summary>
    /// The square root of a raw value scaled twice (units of 2^-32), rounded to the nearest raw
    /// step of the result.
    /// </summary>
    internal static long SqrtOfSquares(UInt128 sum)
    {
        if (sum == 0)
        {
            return 0;
        }
        UInt128 x = sum;
        UInt128 y = (x + 1) / 2;
        while (y < x)
        {
            x = y;
            y = (x + sum / x) / 2;
        }
        if (sum - x * x > x)
        {
            x++;
        }
        return x > long.MaxValue ? long.MaxValue : (long)x;
    }

    private static Fix64 Saturate(Int128 raw)
    {
        if (raw > long.MaxValue)
        {
            return maximum;
        }
        if (raw < -long.MaxValue)
        {
            return -maximum;
        }
        return New((long)raw);
    }

    /// <summary>
    /// n / d rounded to the nearest integer, halves away from zero.
    /// </summary>
    private static Int128 RoundedDivide(Int128 n, Int128 d)
    {
        bool negative = (n < 0) != (d < 0);
        UInt128 un = (UInt128)(n < 0 ? -n : n);
        UInt128 ud = (UInt128)(d < 0 ? -d : d);
        UInt128 q = (un + ud / 2) / ud;
        Int128 r = q > (UInt128)Int128.MaxValue ? Int128.MaxValue : (Int128)q;
        return negative ? -r : r;
    }

    public static Fix64 operator +(Fix64 a, Fix64 b)
    {
        return Saturate((Int128)a.internal_value + b.internal_value);
    }

    public static Fix64 operator -(Fix64 a, Fix64 b)
    {
        return Saturate((Int128)a.internal_value - b.internal_value);
    }

    public static Fix64 operator -(Fix64 a)
    {
        return Saturate(-(Int128)a.internal_value);
    }

    public static Fix64 operator ++(Fix64 a)
    {
        return a + one;
    }

    public static Fix64 operator *(Fix64 a, Fix64 b)
    {
        return Saturate(RoundedDivide((Int128)a.internal_value * b.internal_value, ONE));
    }

    public static Fix64 operator /(Fix64 a, Fix64 b)
    {
        if (b.internal_value == 0)
        {
            throw new DivideByZeroException();
        }
        return Saturate(RoundedDivide((Int128)a.internal_value << FRACTION_BITS, b.internal_value));
    }

    public static Fix64 operator %(Fix64 a, Fix64 b)
    {
        return New(a.internal_value % b.internal_value);
    }

    public static bool operator ==(Fix64 a, Fix64 b) => a.internal_value == b.internal_value;
    public static bool operator !=(Fix64 a, Fix64 b) => a.internal_value != b.internal_value;
    public static bool operator <(Fix64 a, Fix64 b) => a.internal_value < b.internal_value;
    public static bool operator >(Fix64 a, Fix64 b) => a.internal_value > b.internal_value;
    public static bool operator <=(Fix64 a, Fix64 b) => a.internal_value <= b.internal_value;
    public static bool operator >=(Fix64 a, Fix64 b) => a.internal_value >= b.internal_value;

    public static implicit operator Fix64(int value) => New(value);
    public static implicit operator Fix64(float value) => New(value);
    public static implicit operator Fix64(double value) => New(value);
    public static explicit operator int(Fix64 value) => value.int_value;

    public bool Equals(Fix64 other) => internal_value == other.internal_value;
    public override bool Equals(object obj) => obj is Fix64 other && Equals(other);
    public override int GetHashCode() => internal_value.GetHashCode();
    public int CompareTo(Fix64 other) => internal_value.CompareTo(other.internal_value);

    /// <summary>
    /// At most the given number of decimals, worked out in decimal so the text is the same
    /// everywhere; rounded, or cut off when round is false (the flag's meaning is guessed from
    /// the battle logs' calls).
    /// </summary>
    public string Format(int digits = 2, bool round = true)
    {
        return Math.Round((decimal)internal_value / ONE, digits, round ? MidpointRounding.AwayFromZero : MidpointRounding.ToZero).ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A ratio as a percentage: 0.25 gives "25%".
    /// </summary>
    public string ToPercent()
    {
        return (this * hundred).Format() + "%";
    }

    public override string ToString()
    {
        return Format(4);
    }
}
