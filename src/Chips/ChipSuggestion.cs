/*
 * A named group of chips; the constructor starts the collection empty, so items can be added at
 * once.
 */
using System.Collections.ObjectModel;

namespace TourneyManager.Chips
{
    public class ChipSuggestion
    {
        public string SuggestionName { get; set; }

        public ObservableCollection<Chip> Chips { get; set; }

        public ChipSuggestion()
        {
            Chips = new ObservableCollection<Chip>();
        }
    }
}
