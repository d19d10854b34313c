/*
 * Value converter that turns a boxed double into a Thickness with the same width on all four
 * sides, for one-way bindings only.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace TourneyManager.Common.Converter
{
    /// <summary>
    /// Converts a number into a uniform thickness.
    /// </summary>
    public class ThicknessConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast needs a boxed double: 4.0 gives Thickness(4,4,4,4), while a boxed
            // int throws InvalidCastException.
            return new Thickness((double)value);
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
