using System.Collections.ObjectModel;
using TourneyManager.Common.Tourney;

namespace TourneyManager.Timer
{
    /// <summary>
    /// The blindsets offered for loading: the shipped ones, then the ones the user saved, then a
    /// last "More..." entry.
    /// </summary>
    public class BlindsetProfiles
    {
        public ObservableCollection<Blindset> Profiles { get; set; }

        /// <summary>
        /// Lists the shipped sets unread; each is read from its file when first loaded.
        /// </summary>
        public BlindsetProfiles()
        {
            Profiles = new ObservableCollection<Blindset>();

            // The first entry is the default set.
            Profiles.Add(new Blindset()
            {
                ProfileName = "Standard 20 Minutes",
                FileURI = "timer/assets/Blindsets/BlindsetStandard20.xml",
                IsShipped = true,
                IsLoaded = false
            });

            Profiles.Add(new Blindset()
            {
                ProfileName = "Fast 15 Minutes",
                FileURI = "timer/assets/Blindsets/BlindsetFast15.xml",
                IsShipped = true,
                IsLoaded = false
            });

            // Not a set: picking it shows a message. Saved sets are inserted before it, so it
            // stays last.
            Profiles.Add(new Blindset()
            {
                ProfileName = "More..."
            });

            new XMLUtils().LoadBlindsetsFromStorage(this);
        }

        /// <summary>
        /// The first shipped set, read from its file if it has not been yet.
        /// </summary>
        public Blindset GetDefaultBlindset(Tournament tournament)
        {
            Blindset blindset = Profiles[0];
            if (!blindset.IsLoaded)
            {
                blindset.LoadFromFile(tournament);
            }

            return blindset;
        }
    }
}
