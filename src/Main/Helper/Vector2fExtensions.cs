/*
 * Extension methods on SFML's Vector2f for squared and true distances, vector length and
 * normalization. Each square-root variant calls its squared counterpart, so callers that only
 * compare distances can use the squared form and skip the root.
 */
using SFML.Window;

using System;

namespace YourBeatingHeart.Main.Helper
{
    public static class Vector2fExtensions
    {
        public static float DistanceSqrt(this Vector2f a, Vector2f b)
        {
            float dx = a.X - b.X;
            float dy = a.Y - b.Y;
            return dx * dx + dy * dy;
        }

        public static float Distance(this Vector2f a, Vector2f b)
        {
            return (float)Math.Sqrt(a.DistanceSqrt(b));
        }

        public static float DistanceSqrt(this Vector2f a, float x, float y)
        {
            float dx = a.X - x;
            float dy = a.Y - y;
            return dx * dx + dy * dy;
        }

        public static float Distance(this Vector2f a, float x, float y)
        {
            return (float)Math.Sqrt(a.DistanceSqrt(x, y));
        }

        public static float LengthSqrt(this Vector2f vector)
        {
            return vector.X * vector.X + vector.Y * vector.Y;
        }

        public static float Length(this Vector2f vector)
        {
            return (float)Math.Sqrt(vector.LengthSqrt());
        }

        public static Vector2f GetNormalized(this Vector2f vector)
        {
            float mag = vector.Length();
            // A zero-length vector is returned unchanged, which avoids dividing by zero, and a
            // unit vector is returned as is because dividing would not change it. For example,
            // (3,4) has length 5 and becomes (0.6,0.8).
            if (mag == 0f || mag == 1f)
                return vector;
            return new Vector2f(vector.X / mag, vector.Y / mag);
        }
    }
}
