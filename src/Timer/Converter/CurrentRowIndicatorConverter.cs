/*
 * Turns a blind-level row into a brush for a XAML binding: red for the current level, gray for
 * levels before the current index in its parent blindset, black otherwise.
 */
using System;
using System.Windows.Data;
using TourneyManager.Timer;
using System.Windows.Media;

namespace TourneyManager.Timer.Converter
{
    public class CurrentRowIndicatorConverter : IValueConverter
    {        

        public object Convert(object value, Type targetType,
              object parameter, System.Globalization.CultureInfo culture)
        {
            Blind blind = (Blind)value;
            Blindset blindset = blind.ParentBlindset;

            if (blind.IsCurrent)
            {
               return new SolidColorBrush(Colors.Red);
            } 
            
            // IndexOf is -1 for a blind missing from the list, which is below any current index of
            // zero or more and so shows gray.
            if(blindset.Blinds.IndexOf(blind) < blindset.CurrentBlindIndex)
            {
                return new SolidColorBrush(Colors.Gray);
            }

            return new SolidColorBrush(Colors.Black);
          
        }

        public object ConvertBack(object value, Type targetType,
                object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
