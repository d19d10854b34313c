/*
 * Binding converters: one maps the remaining time to a text brush, the other maps a Tournament to
 * the visibility of add-on controls; neither supports a real two-way conversion.
 */
using System;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Data;
using TourneyManager.Common.Tourney;

namespace TourneyManager.Timer.Converter
{
    public class TimerColorConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // 10 Seconds left -> DARK GREY
            // 60 Seconds left -> LIGHT GREY
            // More than 60 seconds left -> white
            TimeSpan totalTime = (TimeSpan)value;
            // Seconds are floored before comparing, so 10.9 s counts as 10 and gives dark gray,
            // 60.5 s gives light gray, and 61 s gives white. A value that is not a TimeSpan makes
            // the cast throw.
            if (Math.Floor(totalTime.TotalSeconds) <= 10)
            {
                return new SolidColorBrush(Colors.DarkGray);
            }
            else
            {
                if (Math.Floor(totalTime.TotalSeconds) <= 60)
                {
                    return new SolidColorBrush(Colors.LightGray);
                }
                else
                {
                    return new SolidColorBrush(Colors.White);
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    public class AddonsToVisibilityConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Tournament tourney = (Tournament)value;

            // Example: with 1 add-on per player and 8 players, the control shows on an add-on
            // level while AddonCount is below 8 and collapses at 8.
            bool enableControl = (tourney.AllowAddons &&
                                  tourney.BlindSet.CurrentBlind.IsAddonLevel &&
                                  tourney.AddonCount < (tourney.MaxAddonsPerPlayer * tourney.NumberOfPlayers));
            if (enableControl)
            {
                return System.Windows.Visibility.Visible;
            }
            else
            {
                return System.Windows.Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the input unchanged.
            return value;
        }
    }

  
}
