namespace TourneyManager.Timer
{
    using System;
    using System.Runtime.Serialization;
    using System.ComponentModel.DataAnnotations;

    #region Attributes

    /// <summary>
    /// An individual Blind
    /// </summary>
    [DataContract]
    public class Blind : Common.DataChangedNotify
#pragma warning restore 1591
    {
        /// <summary>
        /// Blind object as for binding purposes.
        /// </summary>
        public object Self { get { return this; } }
        
        /// <summary>
        /// The Total Duration of the Blind Set until and including this blind
        /// </summary>
        public string TotalTimeUpUntilAndIncludingThisBlindFormatted 
        {
            // ParentBlindset must be set before this is read; unlike the MinutesPerBlind setter,
            // this getter has no null check.
            get
            {
                // The total includes this blind's own duration as well as every level before it.
                return Common.Utils.FormatTime(ParentBlindset.GetAllTimeUpUntilThisLevel(this), false);
            }
        }

        /// <summary>
        /// Whether or not this blind is the current blind of the parent
        /// </summary>
        public bool IsCurrent { get { return ParentBlindset.CurrentBlindIndex == ParentBlindset.Blinds.IndexOf(this); } }

        /// <summary>
        /// The level number of this blind
        /// </summary>
        public int LevelNumber { get { return ParentBlindset.Blinds.IndexOf(this)+1; } }

        #region Serialized Data Members

        /// <summary>
        /// The blindset this blind belongs to
        /// </summary>
        [IgnoreDataMember]
        public Blindset ParentBlindset { get { return parentblindset; } set { parentblindset = value; } }

        /// <summary>
        /// Duration of this blind, backed by MinutesPerBlind
        /// This is used in the blind template
        /// </summary>
        public TimeSpan BlindDuration { get { return new TimeSpan(0, this.minutesPerBlind, 0); } }

        /// <summary>
        /// Number of minutes that this blind level will be, must be serialized
        /// </summary>
        [DataMember]
        public int MinutesPerBlind { get { return this.minutesPerBlind; } set { if (this.minutesPerBlind != value) { this.minutesPerBlind = value; this.OnPropertyChanged("MinutesPerBlind"); 
            // The parent is still null when the constructor sets the duration, and during
            // deserialization, because ParentBlindset is not serialized and the serializer does
            // not run constructors.
            if (parentblindset != null) { 
                // The field is assigned before this call, so the parent reads the new duration
                // when it recalculates the totals.
                parentblindset.UpdateTotalBlindTimeFromThisBlindAndNotify(this); } } } }

        /// <summary>
        /// How big the small blind is
        /// </summary>
        [DataMember]
        [Required(ErrorMessage = "You must enter a value for this small blind")]
        public decimal SmallBlind { get { return this.smallBlind; } 
            // Any change to the small blind resets the big blind to double it, for example 25
            // gives 50. A different big blind must be set after the small blind. Re-entering the
            // same small blind leaves the big blind as it is, and so does restoring a saved blind,
            // whose BigBlind the serializer sets first (members are read in alphabetical order).
            set { if (this.smallBlind != value) { this.smallBlind = value; if (!this.isDeserializing) { this.bigBlind = smallBlind * 2; } 
                    // The big blind field is written directly rather than through its property, so
                    // its change is announced here.
                    this.OnPropertyChanged("SmallBlind"); this.OnPropertyChanged("BigBlind"); } } }

        /// <summary>
        /// How big the big blind is
        /// </summary>
        [Required(ErrorMessage = "You must enter a value for this big blind")]
        [DataMember]
        public decimal BigBlind 
        {
            get { return this.bigBlind; }
            // Changing the big blind never alters the small blind, and no notification is raised
            // when the value is unchanged.
            set { if (this.bigBlind != value) { this.bigBlind = value; this.OnPropertyChanged("BigBlind"); } } 
        }

        /// <summary>
        /// How big the ante is
        /// </summary>
        [Required(ErrorMessage = "You must enter an ante for this round")]
        [DataMember]
        public decimal Ante 
        { 
            get { return this.ante; } 
            set { if (this.ante != value) { this.ante = value; this.OnPropertyChanged("Ante"); } }
        }

        /// <summary>
        /// Whether or not this blind is a break
        /// </summary>
        [DataMember]
        public bool IsBreak { get { return this.isBreak; } set { if (this.isBreak != value) { this.isBreak = value; this.OnPropertyChanged("IsBreak"); } } }

        /// <summary>
        /// Whether or not the tournament is open for rebuys at this level
        /// </summary>
        [DataMember]
        public bool IsRebuyLevel { get { return this.isRebuyLevel; } set { if (this.isRebuyLevel != value) { this.isRebuyLevel = value; this.OnPropertyChanged("IsRebuyLevel"); } } }

        /// <summary>
        /// Whether or not the tournament is open for addons at this level
        /// </summary>
        [DataMember]
        public bool IsAddonLevel { get { return this.isAddonLevel; } set { if (this.isAddonLevel != value) { this.isAddonLevel = value; this.OnPropertyChanged("IsAddonLevel"); } } }

        #endregion
        #endregion
        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public Blind() : this(5) { }
        
        /// <summary>
        /// Create a new blind based on the number of minutes a blind takes
        /// </summary>
        /// <param name="minutesPerBlind">Number of minutes this blind level lasts</param>
        public Blind(int minutesPerBlind)
        {
            // Goes through the property so the change is announced. No parent exists yet, so no
            // totals are updated. Because the field starts at 0, Blind(0) raises no notification.
            this.MinutesPerBlind = minutesPerBlind;
        }

        /// <summary>
        /// Marks the time the serializer restores the data members.
        /// </summary>
        [OnDeserializing]
        public void OnDeserializing(StreamingContext context) { this.isDeserializing = true; }

        [OnDeserialized]
        public void OnDeserialized(StreamingContext context) { this.isDeserializing = false; }

        #endregion
        #region Private Variables

        /// <summary>
        /// Holds the value for the MinutesPerBlind property
        /// </summary>
        private int minutesPerBlind;
        /// <summary>
        /// Holds the value for the SmallBlind property
        /// </summary>
        private decimal smallBlind;
        /// <summary>
        /// Holds the value for the BigBlind property
        /// </summary>
        private decimal bigBlind;
        /// <summary>
        /// Holds the value for the Ante property
        /// </summary>
        private decimal ante;
        /// <summary>
        /// Holds the value for the IsBreak property
        /// </summary>
        private bool isBreak;
        /// <summary>
        /// Holds the value for the IsRebuyLevel property
        /// </summary>
        private bool isRebuyLevel;
        /// <summary>
        /// Holds the value for the IsAddonLevel property
        /// </summary>
        private bool isAddonLevel;
        /// <summary>
        /// Holds the parent of this blind.
        /// </summary>
        private Blindset parentblindset;
        /// <summary>
        /// True while the serializer restores this blind.
        /// </summary>
        private bool isDeserializing;

        #endregion
    }
}
