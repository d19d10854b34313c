using System.Collections.ObjectModel;
using TourneyManager.Common.Tourney;

namespace TourneyManager.Chips
{
    /// <summary>
    /// The chipsets offered for loading: the shipped ones, then the ones the user saved, then a
    /// last "More..." entry.
    /// </summary>
    public class ChipsetProfiles
    {
        public ObservableCollection<Chipset> Profiles { get; set; }

        /// <summary>
        /// Lists the shipped sets unread; each is read from its file when loaded.
        /// </summary>
        public ChipsetProfiles()
        {
            Profiles = new ObservableCollection<Chipset>();

            // The first entry is the default set.
            Profiles.Add(new Chipset()
            {
                ProfileName = "Standard 25-100-500",
                FileURI = "chips/assets/chipsets/ChipsetStandard.xml",
                IsShipped = true,
                IsLoaded = false
            });

            Profiles.Add(new Chipset()
            {
                ProfileName = "Home Game 5-25-100",
                FileURI = "chips/assets/chipsets/ChipsetHomeGame.xml",
                IsShipped = true,
                IsLoaded = false
            });

            // Not a set: picking it shows a message. Saved sets are inserted before it, so it
            // stays last. It ships with the app, so it offers no delete.
            Profiles.Add(new Chipset()
            {
                ProfileName = "More...",
                IsShipped = true
            });

            new XMLUtils().LoadChipsetsFromStorage(this);
        }

        /// <summary>
        /// The first shipped set, read from its file if it has not been yet.
        /// </summary>
        public Chipset GetDefaultChipset(Tournament tournament)
        {
            Chipset chipset = Profiles[0];
            if (!chipset.IsLoaded)
            {
                chipset.LoadFromFile(tournament);
            }

            return chipset;
        }
    }
}
