using System;

namespace TourneyManager.Common.Utilities
{
    /// <summary>
    /// Extension helpers for the tourney's clock times.
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The time with its fraction of a second dropped, keeping its Kind: 20:00:05.730 gives
        /// 20:00:05.
        /// </summary>
        public static DateTime? TruncateMilliseconds(this DateTime dateTime)
        {
            return new DateTime(dateTime.Ticks - (dateTime.Ticks % TimeSpan.TicksPerSecond), dateTime.Kind);
        }

        /// <summary>
        /// As above; null stays null.
        /// </summary>
        public static DateTime? TruncateMilliseconds(this DateTime? dateTime)
        {
            if (dateTime == null)
            {
                return null;
            }

            return dateTime.Value.TruncateMilliseconds();
        }
    }
}
