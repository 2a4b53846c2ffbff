using System;

namespace QuateVia.ZalnenorTools
{
    /// <summary>
    /// Helper class to manage time operations
    /// </summary>
    public class TimeUnits
    {

        /// <summary>
        /// Milliseconds in a minute
        /// </summary>
        public const long ONE_MINUTE_MS = 60000L;

        /// <summary>
        /// Milliseconds in an hour
        /// </summary>
        public const long ONE_HOUR_MS = 3600000L;

        /// <summary>
        /// Milliseconds in a day
        /// </summary>
        public const long ONE_DAY_MS = 86400000L;

        /// <summary>
        /// Milliseconds in a week
        /// </summary>
        public const long ONE_WEEK_MS = 604800000L;


        /// <summary>
        /// Casts milliseconds to a string having the form of "m s"
        /// </summary>
        /// <param name="ms">milliseconds</param>
        /// <returns>casted time as a string</returns>
        public static string MSToMinSecStr(long ms)
        {
            // For 125500 ms this gives "2m 5.50s", with seconds formatted to two decimals.
            int minutes = (int)(ms / ONE_MINUTE_MS);
            float seconds = ms % ONE_MINUTE_MS / 1000f;
            return string.Format("{0}m {1:0.00}s", minutes, seconds);
        }

        /// <summary>
        /// Casts milliseconds to seconds
        /// </summary>
        /// <param name="ms">milliseconds</param>
        /// <returns>casted milliseconds into seconds</returns>
        public static float MSToSec(long ms)
        {
            // Rounds to one decimal with midpoint rounding away from zero. For example 1250 ms
            // gives 1.3.
            return (float)Math.Round(ms * 0.001f, 1, MidpointRounding.AwayFromZero);
        }

    }
}
