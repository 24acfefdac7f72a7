/*
 * Formats times and finds rectangle centres; MillisecondsToString(185000) gives 3 minutes and 5
 * seconds as "3:05", with seconds padded to two digits.
 */
using SFML.Graphics;
using SFML.Window;


namespace YourBeatingHeart.Main.Helper
{
    public static class GeneralHelper
    {
        public static string MillisecondsToString(long ms)
        {
            long min = ms / (1000 * 60); //60'000 ms
            long sec = (ms / 1000) % 60; //1'000 ms
            return min.ToString() + ":" + sec.ToString("00");
        }

        public static Vector2f GetCenter(this FloatRect rect)
        {
            return new Vector2f(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
        }
    }
}
