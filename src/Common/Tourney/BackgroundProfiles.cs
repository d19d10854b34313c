/*
 * Builds a fixed in-memory list of background images for the timer screen as soon as it is
 * constructed, each with a numeric ID, a display name and a relative image path, all flagged as
 * shipped and loaded. Callers can take the first entry as a default, look one up by ID, or ask for
 * a random one. The random pick draws a number sized by the entry count and then treats it as an
 * ID, so it depends on the IDs covering exactly 0 to Count - 1. The collection is public and
 * settable, so callers can replace or change it after construction.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace TourneyManager.Common.Tourney
{
    /// <summary>
    /// wraps up the functionality associated with background profiles, and allows 
    /// us to choose the background of the timer interface
    /// </summary>
    public class BackgroundProfiles 
    {
        /// <summary>
        /// Observable so a bound picker sees additions and removals; replacing the whole collection
        /// raises no notice, as this class has no change notification of its own.
        /// </summary>
        public ObservableCollection<BackgroundProfile> Backgroundprofiles { get; set; }

        /// <summary>
        /// default contructor loads the shipped profiles up
        /// </summary>
        public BackgroundProfiles()
        {
            // The list is filled before the constructor returns, so the lookup methods can be
            // called straight after creation.
            LoadShippedProfiles();
        }

        /// <summary>
        /// private method to load the profiles that have shipped with the application
        /// </summary>
        private void LoadShippedProfiles()
        {
            // A fresh collection on each call, so any earlier contents, and any binding to the old
            // instance, are left behind.
            Backgroundprofiles = new ObservableCollection<BackgroundProfile>();

            // Added first, so this is the entry GetDefaultThemeProfile returns.
            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 0,
                ProfileName = "Alien Poker Game",
                FileURI = "../images/backgrounds/AlienPoker.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            // For the first fifteen entries the list position equals ProfileID, so position-based
            // and ID-based lookups agree up to ID 14.
            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 1,
                ProfileName = "Cards of Clay",
                FileURI = "../images/backgrounds/ClayCards.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            // Display names need not match file names, so find an entry's image by its FileURI
            // rather than guessing from ProfileName.
            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 2,
                ProfileName = "Dead Mans Hand",
                FileURI = "../images/backgrounds/DeadMansHand.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 3,
                ProfileName = "Dogs Playing Poker",
                FileURI = "../images/backgrounds/DogsPlayingPoker.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 4,
                ProfileName = "Old Style Eva",
                FileURI = "../images/backgrounds/EvaPoker.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 5,
                ProfileName = "Poker Chips",
                FileURI = "../images/backgrounds/PokerChips.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 6,
                ProfileName = "Boys Night",
                FileURI = "../images/backgrounds/BunnyGirls.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 7,
                ProfileName = "Girls Night",
                FileURI = "../images/backgrounds/GirlsNight.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 8,
                ProfileName = "Grassy Keyboard",
                FileURI = "../images/backgrounds/GrassKeyboard.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 9,
                ProfileName = "Twirly Green",
                FileURI = "../images/backgrounds/GreenPoker.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 10,
                ProfileName = "Hanging Cards out to Dry",
                FileURI = "../images/backgrounds/HangingCards.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 11,
                ProfileName = "Heart of a Jack",
                FileURI = "../images/backgrounds/JackHeart.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 12,
                ProfileName = "Jacks the Man",
                FileURI = "../images/backgrounds/JackPhoto.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 13,
                ProfileName = "Field of Dreams",
                FileURI = "../images/backgrounds/LonghornField.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            // ID 14 is the last entry whose position and ID match; the next entry breaks the
            // sequence.
            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 14,
                ProfileName = "Optical Illusion",
                FileURI = "../images/backgrounds/OpticalIllusion.jpg",
                IsShipped = true,
                IsLoaded = true
            });


            // Sits at position 15 but carries ID 25, so every later entry's position is one more
            // than its ID: Poker Babe, ID 15, is at position 16.
            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 25,
                ProfileName = "Optical Illusion Dots",
                FileURI = "../images/backgrounds/OpticalIllusionDots.jpg",
                IsShipped = true,
                IsLoaded = true
            });


            // IDs resume at 15 here and run to 24, which with 25 above gives 26 entries holding
            // each ID from 0 to 25 exactly once.
            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 15,
                ProfileName = "Poker Babe",
                FileURI = "../images/backgrounds/PokerBabe.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 16,
                ProfileName = "Poker Cards",
                FileURI = "../images/backgrounds/PokerCards.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 17,
                ProfileName = "Western",
                FileURI = "../images/backgrounds/PokerGun.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 18,
                ProfileName = "Poker Professional",
                FileURI = "../images/backgrounds/PokerPro.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            // Names are shown as written; IDs, not names, are what GetBackgroundProfile matches
            // on, so a name can change without affecting lookups.
            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 19,
                ProfileName = "Wierd Blue Thing",
                FileURI = "../images/backgrounds/Wierd.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 20,
                ProfileName = "Parchment",
                FileURI = "../images/backgrounds/PokerParchment.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 21,
                ProfileName = "Suite Dreams",
                FileURI = "../images/backgrounds/SuiteSmall.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 22,
                ProfileName = "Bamboo",
                FileURI = "../images/backgrounds/Bamboo.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 23,
                ProfileName = "Bricks",
                FileURI = "../images/backgrounds/Bricks.jpg",
                IsShipped = true,
                IsLoaded = true
            });

            // Last entry, at position 25 with ID 24; the collection now holds 26 profiles.
            Backgroundprofiles.Add(new BackgroundProfile()
            {
                ProfileID = 24,
                ProfileName = "Green Felt",
                FileURI = "../images/backgrounds/GreenFeltClub.jpg",
                IsShipped = true,
                IsLoaded = true
            });
           
        }

        /// <summary>
        /// private method to laod the profiles that have been created by the user
        /// </summary>
        private void LoadUserProfiles()
        {
            
        }

        /// <summary>
        /// get a default and safe profile : this is the first profile in the cillection we just return it
        /// </summary>
        public BackgroundProfile GetDefaultThemeProfile()
        {
            // Indexes by position, not by ID; with the list built above this is ID 0. An empty
            // collection throws ArgumentOutOfRangeException.
            return Backgroundprofiles[0];
        }

        /// <summary>
        /// this method returns a random profile from the profiles we have loaded
        /// </summary>
        public BackgroundProfile GetBackgroundProfile()
        {
            //let's just choose a random number depending on the number of background images we have

            int rnd = new Random().Next(0, Backgroundprofiles.Count);
            // The upper bound of Next is exclusive, so with 26 entries rnd is 0 to 25; it is
            // passed as an ID, not a position, and each of those IDs exists in the list built
            // above. With an empty collection Next returns 0 and the lookup by ID then throws.
            return GetBackgroundProfile(rnd);
        }

        /// <summary>
        /// get the background profile based on a profile ID
        /// </summary>
        public BackgroundProfile GetBackgroundProfile(int profileID)
        {
            // Linear search over the whole list; First throws InvalidOperationException when no
            // profile has the ID, and if IDs were duplicated the earliest in list order would win.
            return Backgroundprofiles.First(item => item.ProfileID == profileID);
        }
    }
}
