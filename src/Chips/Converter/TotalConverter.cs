/*
 * Turns a Tournament into display text for data binding. When a non-empty format string comes in
 * as the converter parameter, its placeholders are filled with chip totals and currency values;
 * otherwise the result is the value's ToString.
 */
using System;
using System.Windows.Data;
using TourneyManager.Common.Tourney;

namespace TourneyManager.Chips.Converter
{
	public class TotalConverter : IValueConverter
    {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
            var tournament = (Tournament)value;

			if (parameter != null)//Format
			{
				string format = parameter.ToString();
				if (!string.IsNullOrEmpty(format))
				{
					// Placeholder order: {0} chips in play, {1} chips per player, {2} value in
					// play excluding rebuys and addons, {3} value per player.
					return string.Format(format, tournament.TotalTotalChipsInPlay, 
                    tournament.TotalTotalChipsPerPlayer, 
                    TourneyManager.Common.Utils.ConvertToCurrencyWithDecimalsIfExist(tournament.TotalTotalValueInPlayExcludingRebuysAndAddons), 
                    TourneyManager.Common.Utils.ConvertToCurrencyWithDecimalsIfExist(tournament.TotalTotalValuePerPlayer));
				}
			}

			return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
