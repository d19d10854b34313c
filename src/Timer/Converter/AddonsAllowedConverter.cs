/*
 * Binding converter that turns a Tournament into add-on status text: a refusal when the current
 * level is not an add-on level, a sold-out message once the limit is reached, and otherwise the
 * parameter used as a format string for the add-on chips value and the add-on cost.
 */
using System;
using System.Windows.Data;
using TourneyManager.Common;
using TourneyManager.Common.Tourney;

namespace TourneyManager.Timer.Converter
{
    public  class AddonsAllowedConverter : IValueConverter
    {
      


    #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Tournament t = (Tournament)value;

            if (t.BlindSet.CurrentBlind.IsAddonLevel)
            {
                // The limit is per-player add-ons times players, so 1 per player with 9 players
                // allows 9, and a count of 9 or more is sold out.
                if (t.AddonCount >= (t.MaxAddonsPerPlayer * t.NumberOfPlayers))
                    return "No Addons left";

                if (parameter != null)
                {
                    string sParam = parameter.ToString();

                    if (!string.IsNullOrEmpty(sParam))
                    {
                        // The format receives the chips value as {0} and the cost as {1}, both
                        // formatted as currency.
                        return string.Format(sParam, Utils.ConvertToCurrencyWithDecimalsIfExist(t.AddonChipsValue), Utils.ConvertToCurrencyWithDecimalsIfExist(t.AddonCost, false, true));
                    }
                }
            }
            else
            {
                return "Addons not allowed this level";
            }

            // Without a non-empty parameter, the tournament's own string is returned.
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        #endregion
    }
}
