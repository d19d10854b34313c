/*
 * Turns a Tournament into a Visibility for bindings, showing or collapsing an element by whether
 * any player has been knocked out, with the binding parameter choosing the direction; ConvertBack
 * hands the value back unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Effects;
using TourneyManager.Common;
using TourneyManager.Common.Tourney;

namespace TourneyManager.Timer.Converter
{
    public class PlayersToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With parameter "False" the element shows once any player is out, and "True" reverses
            // this.
            Tournament t = (Tournament)value;
            // E.g. 10 entered and 9 still in gives true.
            bool isVisible = (t.NumberOfPlayersStillInTourney < t.NumberOfPlayers);
            // Boolean.Parse ignores case; null or any other text throws.
            bool invert = Boolean.Parse((string)parameter);
            if (invert)
            {
                isVisible = !isVisible;
            }

            if (isVisible)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
