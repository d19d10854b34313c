/*
 * Turns a bool into Visible or Collapsed for a binding, and back. A non-null parameter that parses
 * as true flips the result both ways. Any value that is not a bool counts as false.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace TourneyManager.Common.Converter
{
    public class BooleanToVisibilityValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isVisible = false;

            if (value is bool)
            {
                isVisible = (bool)value;
            }
            else if (value is bool?)
            {
                isVisible = ((bool?)value).GetValueOrDefault();
            }

            //This is a new implementation that allows us to reverse the visibility by passing in a paramerter
            if (parameter != null && bool.Parse((string)parameter))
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

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Visible maps to true, so Hidden and Collapsed both give false before the
            // optional flip.
            bool isVisible = (value is Visibility) && (((Visibility)value) == Visibility.Visible);
            if (parameter != null && bool.Parse(parameter.ToString()))
            {
                isVisible = !isVisible;
            }
            return isVisible;
        }


    }
}
