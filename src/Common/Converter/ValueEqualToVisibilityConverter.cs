/*
 * Binding converter that hides an element when the bound value, read as an integer, equals the
 * integer given as the converter parameter; it converts one way only.
 */
using System.Windows.Data;
using System.Windows;
using System;

namespace TourneyManager.Common.Converter
{
    /// <summary>
    /// If value is equal to parameter returns collapsed, otherwise visible
    /// </summary>
    public class ValueEqualToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // Both value and parameter are compared through their string forms, so a value of
                // 3 with parameter "3" gives Collapsed; the parameter must be set and numeric.
                int iParameter = int.Parse(parameter.ToString());
                return int.Parse(value.ToString()) == iParameter ? Visibility.Collapsed : Visibility.Visible;
            }

            // A null value never matches, so the element stays visible.
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
