/*
 * Provides angle constants, integer and float clamping, and conversions between a circle's area
 * and its radius.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using SFML.Window;

namespace YourBeatingHeart.Main.Helper
{
    public class MathHelper
    {
        public const float FULL_ANGLE_RAD = (float)Math.PI * 2;
        public const float HALF_ANGLE_RAD = (float)Math.PI;
        public const float QUARTER_ANGLE_RAD = (float)Math.PI / 2;

        /// <summary>
        /// If min exceeds max, min wins, since Math.Max is applied last.
        /// </summary>
        public static int Clamp(int value, int min, int max)
        {
            return Math.Max(min, Math.Min(max, value));
        }

        public static float Clamp(float value, float min, float max)
        {
            return Math.Max(min, Math.Min(max, value));
        }


        public static float GetCircleArea(float radius)
        {
            return HALF_ANGLE_RAD * radius * radius;
        }
        public static float GetCircleRadius(float area)
        {
            return (float)Math.Sqrt(area / Math.PI);
        }
        /// <summary>
        /// Adds areas rather than radii: radius 3 (area 9π) plus 16π gives 25π, so the result is
        /// radius 5.
        /// </summary>
        public static float GetCircleRadiusAfterAddingArea(float radius, float addArea)
        {
            return GetCircleRadius(GetCircleArea(radius) + addArea);
        }
    }
}
