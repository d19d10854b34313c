namespace TourneyManager.Chips
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A popup suggesting how many of each chip every player starts with, for a few stack values
    /// </summary>
    public partial class SuggestChipsetPopup : ChildWindow
    {
        /// <summary>
        /// The stack values per player that are offered.
        /// </summary>
        private static readonly decimal[] stackValues = { 1000, 2000, 5000, 10000 };

        /// <summary>
        /// The shares of the stack value, in percent, for the lowest, second and third chip.
        /// </summary>
        private static readonly int[] percents = { 60, 30, 10 };

        private Chipset selectedChipset;

        /// <summary>
        /// Raised after the chosen suggestion has been applied to the selected chipset.
        /// </summary>
        public event EventHandler OkClicked;

        /// <summary>
        /// Initializes a new instance of the SuggestChipsetPopup class.
        /// </summary>
        public SuggestChipsetPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the chipset the suggestions are made for and applied to.
        /// </summary>
        public Chipset SelectedChipset
        {
            get
            {
                return this.selectedChipset;
            }
            set
            {
                this.selectedChipset = value;

                List<ChipSuggestion> suggestions = new List<ChipSuggestion>();
                if (this.selectedChipset != null)
                {
                    foreach (decimal stackValue in stackValues)
                    {
                        suggestions.Add(this.CreateSuggestion(stackValue));
                    }
                }

                this.listSuggestions.ItemsSource = suggestions;
            }
        }

        /// <summary>
        /// Splits a stack value 60/30/10 across the chips in ascending value, as
        /// ChipCalculatorView.SuggestBlinds does. The copies keep the chipset's order; chips of
        /// value 0 and chips beyond the third get none.
        /// </summary>
        /// <param name="stackValue">The stack value per player</param>
        /// <returns>The suggestion, one chip copy per chip of the selected chipset</returns>
        private ChipSuggestion CreateSuggestion(decimal stackValue)
        {
            ChipSuggestion suggestion = new ChipSuggestion();

            foreach (Chip chip in this.selectedChipset.Chips)
            {
                Chip copy = chip.ShallowCopy();
                copy.NumberPerPlayer = 0;
                suggestion.Chips.Add(copy);
            }

            // OrderBy is stable, so chips of equal value keep their order.
            List<Chip> ascending = suggestion.Chips.Where(c => c.ChipValue > 0).OrderBy(c => c.ChipValue).ToList();
            for (int chipIndex = 0; chipIndex < ascending.Count && chipIndex < percents.Length; chipIndex++)
            {
                Chip chip = ascending[chipIndex];
                chip.NumberPerPlayer = Convert.ToInt32(Math.Floor(Convert.ToDouble((stackValue * percents[chipIndex] / 100) / chip.ChipValue)));
            }

            // Named by what the chips are worth, which flooring can leave below the stack value.
            suggestion.SuggestionName = Common.Utils.ConvertToCurrencyWithDecimalsIfExist(suggestion.Chips.Sum(c => c.TotalValuePerPlayer)) + " per player";

            return suggestion;
        }

        /// <summary>
        /// OK button pressed: the selected suggestion's counts go to the chipset's chips
        /// </summary>
        /// <param name="sender">The button</param>
        /// <param name="e">The event arguments</param>
        private void cmdOk_Click(object sender, RoutedEventArgs e)
        {
            ChipSuggestion suggestion = this.listSuggestions.SelectedItem as ChipSuggestion;
            if (suggestion == null || this.selectedChipset == null)
            {
                return;
            }

            // The copies were made in the chipset's order, so positions match.
            for (int i = 0; i < suggestion.Chips.Count && i < this.selectedChipset.Chips.Count; i++)
            {
                this.selectedChipset.Chips[i].NumberPerPlayer = suggestion.Chips[i].NumberPerPlayer;
            }

            if (this.OkClicked != null)
            {
                this.OkClicked(this, EventArgs.Empty);
            }

            this.DialogResult = true;
        }

        /// <summary>
        /// Cancel button pressed
        /// </summary>
        /// <param name="sender">The button</param>
        /// <param name="e">The event arguments</param>
        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
