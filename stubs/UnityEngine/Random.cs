// Stand-in for UnityEngine (math): Random (xorshift128; seeded from the clock at start, as Unity does).
using System;

namespace UnityEngine
{
    /// <summary>
    /// One xorshift128 state, kept in four static words and refilled by InitState, feeds every
    /// member. Each call therefore moves the sequence for all later calls: a test that wants
    /// repeatable numbers must call InitState first and then draw in the same order.
    /// </summary>
    public sealed class Random
    {
        static uint s0, s1, s2, s3;
        static int s_Seed;

        static Random() { InitState(Environment.TickCount ^ (int)DateTime.UtcNow.Ticks); }

        public static void InitState(int seed)
        {
            s_Seed = seed;
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        [Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
        public static int seed
        {
            get { return s_Seed; }
            set { InitState(value); }
        }

        static uint NextUInt()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // In [0, 1], both ends included.
        public static float value { get { return (NextUInt() & 0x7FFFFFu) / 8388607f; } }

        // In [min, max], both ends included.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        // In [min, max), max excluded; min when they are equal.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max)
            {
                long span = (long)max - min;
                return (int)(min + (long)(NextUInt() % (ulong)span));
            }
            else
            {
                long span = (long)min - max;
                return (int)(min - (long)(NextUInt() % (ulong)span));
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * Mathf.PI * 2f;
                float r = Mathf.Sqrt(value);
                return new Vector2(r * Mathf.Cos(angle), r * Mathf.Sin(angle));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = value * Mathf.PI * 2f;
                float r = Mathf.Sqrt(Mathf.Max(0f, 1f - z * z));
                return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); }
        }

        public static Quaternion rotationUniform
        {
            get
            {
                float u1 = value, u2 = value * Mathf.PI * 2f, u3 = value * Mathf.PI * 2f;
                float a = Mathf.Sqrt(1f - u1), b = Mathf.Sqrt(u1);
                return Quaternion.Normalize(new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3)));
            }
        }

        public static Quaternion rotation { get { return rotationUniform; } }

        public static Color ColorHSV() { return ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f); }
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
        {
            Color c = Color.HSVToRGB(Mathf.Lerp(hueMin, hueMax, value), Mathf.Lerp(saturationMin, saturationMax, value), Mathf.Lerp(valueMin, valueMax, value), true);
            c.a = Mathf.Lerp(alphaMin, alphaMax, value);
            return c;
        }
    }
}
