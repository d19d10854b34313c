/*
 * Builds the rebuy status text for a tournament bound as the value. Off a rebuy level it says
 * rebuys are not allowed. On one, it says none are left once the total cap is reached, or else
 * fills the parameter as a format string with the rebuy chips and cost.
 */
using System;
using System.Windows.Data;
using TourneyManager.Common;
using TourneyManager.Common.Tourney;

namespace TourneyManager.Timer.Converter
{
    public class RebuysAllowedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Tournament tourney = (Tournament)value;
            if (tourney.BlindSet.CurrentBlind.IsRebuyLevel)
            {
                // The cap covers the whole field: 2 per player with 10 players allows 20, so a
                // RebuyCount of 20 gives "No Rebuys left".
                if (tourney.RebuyCount >= tourney.MaxRebuysPerPlayer * tourney.NumberOfPlayers)
                {
                    return "No Rebuys left";
                }

                if (parameter != null)
                {
                    string s = parameter.ToString();
                    if (!string.IsNullOrEmpty(s))
                    {
                        // In the format string, {0} receives the chip value and {1} the cost.
                        return string.Format(s, tourney.RebuyChipsValue.ConvertToCurrencyWithDecimalsIfExist(),
                            tourney.RebuyCost.ConvertToCurrencyWithDecimalsIfExist(false, true));
                    }
                }

            }
            else
            {
                return "Rebuys not allowed this level";
            }
            // Reached on a rebuy level with rebuys left but no usable parameter. It returns the
            // tournament's own ToString().
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way in practice: the value is handed back unchanged.
            return value;
        }


    }
}
