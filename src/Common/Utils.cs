using System;
using System.Reflection;
using System.Text;
using SilverlightGoogleAnalytics.Enums;

namespace TourneyManager.Common
{
    /// <summary>
    /// Shared helpers for formatting times and amounts, padding text output, tracking and the app
    /// counters kept in the settings.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Formats a clock time with its seconds, e.g. "14:59" or "1:05:30".
        /// </summary>
        public static string FormatTime(TimeSpan timeSpan)
        {
            return FormatTime(timeSpan, true);
        }

        /// <summary>
        /// With seconds the text is minutes and seconds, with the hours in front once there are
        /// any: "14:59", "1:05:30". Without seconds it is hours and minutes: 80 minutes gives
        /// "01:20". A negative span, such as a blind that has just run out, shows as zero.
        /// </summary>
        public static string FormatTime(TimeSpan timeSpan, bool showSeconds)
        {
            if (timeSpan < TimeSpan.Zero)
            {
                timeSpan = TimeSpan.Zero;
            }

            int hours = (int)timeSpan.TotalHours;
            if (!showSeconds)
            {
                return string.Format("{0:D2}:{1:D2}", hours, timeSpan.Minutes);
            }

            if (hours > 0)
            {
                return string.Format("{0}:{1:D2}:{2:D2}", hours, timeSpan.Minutes, timeSpan.Seconds);
            }

            return string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
        }

        /// <summary>
        /// Formats a chip amount without a currency symbol, showing decimals only when it has a
        /// fraction: 25 gives "25", 0.5 gives "0.50".
        /// </summary>
        public static string ConvertToCurrencyWithDecimalsIfExist(this decimal value)
        {
            return ConvertToCurrencyWithDecimalsIfExist(value, false, false);
        }

        /// <summary>
        /// Formats an amount in the current culture. Decimals are shown when alwaysShowDecimals is
        /// set or the value has a fraction, and the currency symbol when showCurrencySymbol is set:
        /// (20, false, true) gives "$20", (2.5, false, true) gives "$2.50".
        /// </summary>
        public static string ConvertToCurrencyWithDecimalsIfExist(this decimal value, bool alwaysShowDecimals, bool showCurrencySymbol)
        {
            bool showDecimals = alwaysShowDecimals || decimal.Truncate(value) != value;
            if (showCurrencySymbol)
            {
                return value.ToString(showDecimals ? "C2" : "C0");
            }

            return value.ToString(showDecimals ? "N2" : "N0");
        }

        /// <summary>
        /// Appends count spaces; nothing when count is zero or less.
        /// </summary>
        public static void GetCharString(StringBuilder stringBuilder, int count)
        {
            GetCharString(stringBuilder, " ", count);
        }

        /// <summary>
        /// Appends the text count times, e.g. a rule of "-"; nothing when count is zero or less.
        /// </summary>
        public static void GetCharString(StringBuilder stringBuilder, string text, int count)
        {
            for (int i = 0; i < count; i++)
            {
                stringBuilder.Append(text);
            }
        }

        /// <summary>
        /// Logs an app action through the app's analytics.
        /// </summary>
        public static void TrackAppAction(TrackingCategories category, TrackingActions action)
        {
            App.GetApp.AppAnalytics.TrackAction(category.ToString(), action.ToString());
        }

        /// <summary>
        /// Counts one more load of the app in the "RunCounter" setting.
        /// </summary>
        public static void IncrementLoadCounter()
        {
            Settings.Write<int>("RunCounter", Settings.Read<int>("RunCounter", 0) + 1);
        }

        /// <summary>
        /// Counts one more finished tourney in the "TourneyCounter" setting.
        /// </summary>
        public static void IncrementTourneyCounter()
        {
            Settings.Write<int>("TourneyCounter", Settings.Read<int>("TourneyCounter", 0) + 1);
        }

        /// <summary>
        /// The app's assembly version, e.g. "1.0.0.0".
        /// </summary>
        public static string GetVersionNumber()
        {
            return new AssemblyName(Assembly.GetExecutingAssembly().FullName).Version.ToString();
        }
    }
}
