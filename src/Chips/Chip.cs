/*
 * Models one chip denomination in a poker chipset: its colour, its value, how many each player
 * starts with and how many the set holds, plus totals derived from those. Each setter raises
 * change notices for itself and for every derived total that reads its field, so bound views
 * refresh while the derived getters store nothing. The colour is kept as a numeric code and
 * resolved lazily to an entry from the application's colour list.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TourneyManager;
using TourneyManager.Common;
using System.Runtime.Serialization;

namespace TourneyManager.Chips
{
    public class Chip : DataChangedNotify  
    {

        private int numberOfPlayers;
        private uint chipColour;
        private decimal chipValue;
        private int numberPerPlayer;
        private MyColor _colourInfo;
        private int totalChipsInChipset;


        /// <summary>
        /// Left out of serialization; only ChipColour is stored, and this entry is rebuilt from it
        /// on first read.
        /// </summary>
        [IgnoreDataMember]
        public MyColor ColourInfo
        {
            get
            {
                // Looked up once and cached; SingleOrDefault gives null when no colour has the
                // code and throws if more than one does. A later change to ChipColour does not
                // clear the cache.
                if (_colourInfo == null)
                {
                    _colourInfo = (from c in App.GetApp.ColorUtils.AvailableColors
                                  where c.ColorCode == this.ChipColour
                                  select c).SingleOrDefault();
                }

                return _colourInfo;
            }
            set
            {
                // Also pushes the code into ChipColour, which raises its own notice only if the
                // code differs; a null value throws here when ColorCode is read.
                this._colourInfo = value;
                this.ChipColour = this._colourInfo.ColorCode;
                OnPropertyChanged("ColourInfo");
            }
        }

        public int NumberOfPlayers
        {
            get
            {
                return numberOfPlayers;
            }
            set
            {
                // Equal values raise nothing; a change notifies every total that multiplies by the
                // player count.
                if (numberOfPlayers != value)
                {
                    numberOfPlayers = value;
                    OnPropertyChanged("NumberOfPlayers");
                    OnPropertyChanged("TotalChipsInPlay");
                    OnPropertyChanged("TotalValueInPlay");
                    OnPropertyChanged("TotalChipsRemaining");
                    OnPropertyChanged("TotalValueRemaining");
                }
            }
        }

        [Required(ErrorMessage = "You must choose a Chip Colour")]
        [Display(Name = "Chip Colour", Description = "Pick a colour for this poker chip")]
        public uint ChipColour
        {
            get
            {
                return chipColour;
            }
            set
            {
                if (chipColour != value)
                {
                    chipColour = value;
                    OnPropertyChanged("ChipColour");
                }
            }
        }

        [Required(ErrorMessage = "You must enter a Chip Value")]
        public decimal ChipValue
        {
            get
            {
                return chipValue;
            }
            set
            {
                if (chipValue != value)
                {
                    chipValue = value;
                    OnPropertyChanged("ChipValue");
                    OnPropertyChanged("TotalValuePerPlayer");
                    OnPropertyChanged("TotalValueInPlay");
                    OnPropertyChanged("TotalValueInChipset");
                    OnPropertyChanged("TotalValueRemaining");
                }
            }
        }

        public int NumberPerPlayer
        {
            get
            {
                return numberPerPlayer;
            }
            set
            {
                if (numberPerPlayer != value)
                {
                    numberPerPlayer = value;
                    OnPropertyChanged("NumberPerPlayer");
                    OnPropertyChanged("TotalValuePerPlayer");
                    OnPropertyChanged("TotalChipsInPlay");
                    OnPropertyChanged("TotalValueInPlay");
                    OnPropertyChanged("TotalChipsRemaining");
                    OnPropertyChanged("TotalValueRemaining");
                }
            }
        }

        public int TotalChipsInChipset
        {
            get
            {
                return totalChipsInChipset;
            }
            set
            {
                if (totalChipsInChipset != value)
                {
                    totalChipsInChipset = value;
                    OnPropertyChanged("TotalChipsInChipset");
                    OnPropertyChanged("TotalValueInChipset");
                    OnPropertyChanged("TotalChipsRemaining");
                    OnPropertyChanged("TotalValueRemaining");
                }
            }
        }


        public decimal TotalValueInChipset
        {
            get
            {

                return this.chipValue * this.totalChipsInChipset;
            }
        }


        public decimal TotalValuePerPlayer
        {
            get
            {
                return this.chipValue * this.numberPerPlayer;
            }
        }

        public int TotalChipsInPlay
        {
            get
            {
                return this.numberPerPlayer * this.numberOfPlayers;
            }
        }

        public decimal TotalValueInPlay
        {
            get
            {
                return this.chipValue * this.numberPerPlayer * this.numberOfPlayers;
            }
        }

        public int TotalChipsRemaining
        {
            get
            {
                // Goes negative when the set holds fewer chips than are handed out: 300 in the
                // set, 20 per player and 10 players gives 300 - 200 = 100, while 16 players gives
                // 300 - 320 = -20.
                return this.TotalChipsInChipset - this.TotalChipsInPlay;
            }
        }

        public decimal TotalValueRemaining
        {
            get
            {
                // With a value of 5 and 100 chips remaining this gives 500; a negative count gives
                // a negative value.
                return this.chipValue * this.TotalChipsRemaining;
            }
        }

        /// <summary>
        /// Defaults to ten players; the other fields start at zero, so every total is zero until
        /// they are set.
        /// </summary>
        public Chip()
            : this(10)
        {
        }

        public Chip(int numberOfPlayers)
        {
            this.numberOfPlayers = numberOfPlayers;
        }

        /// <summary>
        /// does a shallow copy of the chip
        /// </summary>
        public Chip ShallowCopy()
        {
            // Field values are copied, so the copy shares the same cached colour entry instead of
            // holding its own.
            return (Chip)this.MemberwiseClone();
        }

    }
}
