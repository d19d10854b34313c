/*
 * Models a poker tournament for data-bound views: its settings (name, buy-in, player counts, rebuy
 * and addon rules, chip and blind sets), its chip, value and money totals, and a blind-level
 * countdown. All instants are held in UTC. Elapsed and remaining times are computed on each read
 * from stored start and pause instants rather than kept as running counters. A DispatcherTimer
 * ticking every 200 ms drives the countdown; each tick raises change notifications so bound
 * displays refresh, fires the one-minute and ten-second warnings, and asks the blind set to move
 * to the next level when time runs out. InitializeNewTournament must run before the clock or
 * totals are read, since it supplies the blind and chip sets they depend on; StartStopTimerBlind
 * then toggles between running and paused, and End stops everything.
 */
using System;
using System.Windows.Threading;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using TourneyManager.Common.Utilities;
using TourneyManager.Chips;
using System.Linq;
using TourneyManager.Timer;

namespace TourneyManager.Common.Tourney
{
    /// <summary>
    /// Setters raise change notifications through the inherited OnPropertyChanged, also naming the
    /// derived read-only properties whose values depend on the changed field, so views bound to
    /// totals and clocks stay current.
    /// </summary>
    public class Tournament : DataChangedNotify
    {
        #region Private Fields

        /// <summary>
        /// Tick period in milliseconds. Ticks only do work when the whole second of time left
        /// changes, so five ticks per second keep the displayed second close to real time.
        /// </summary>
        const int timerInterval = 200;

        // tourney
        int numberOfPlayers;
        /// <summary>
        /// Kept between 1 and numberOfPlayers by its property setter.
        /// </summary>
        int numberOfPlayersStillInTourney;
        Blindset blindset;
        Chipset chipset; 
        TournamentStatus tourneyStatus;
        bool isStarted;        
        /// <summary>
        /// UTC instant the tourney as a whole started; null until the first StartStopTimerBlind
        /// call after initialization.
        /// </summary>
        DateTime? timeStarted = null;        
        /// <summary>
        /// UTC instant the current blind level began counting; null means the level has not started
        /// and its full duration remains.
        /// </summary>
        DateTime? blindTimeStarted = null;
        /// <summary>
        /// UTC instant of the most recent pause. Resuming does not clear it; only ResetBlindTimers
        /// does.
        /// </summary>
        DateTime? timePaused = null;
        string tournamentName;

        // events
        public event EventHandler TimerStarted;
        public event EventHandler TimerPaused;
        public event EventHandler TimerTick;
        public event EventHandler TournamentInitialized;
        public event EventHandler TournamentEnded;
        public event EventHandler TournamentStarted;
        public event EventHandler BlindOneMinuteLeft;
        public event EventHandler BlindTenSecondsLeft;

        // timer
        DispatcherTimer timerBlind;        
        /// <summary>
        /// Whole seconds left in the blind as seen by the last tick that did work; Timer_Tick
        /// compares against it so it acts once per second. Null makes the next tick act at once.
        /// </summary>
        int? tickSecond = null;        
        TimeSpan totalTimePaused;
        /// <summary>
        /// Paused time accumulated since the current level started; TimeLeftInCurrentBlind
        /// subtracts it so pauses do not use up the level.
        /// </summary>
        TimeSpan totalTimePausedForCurrentBlind;

        // tourney status message
        string tourneyMessage;
        bool showTourneyMessage;        

        // rebuys and addons
        decimal buyIn;
        bool allowRebuys;
        bool allowAddons;
        int rebuyCount;
        int addonCount;
        /// <summary>
        /// Chip value a player receives per rebuy; TotalTotalValueInPlay multiplies it by
        /// RebuyCount.
        /// </summary>
        decimal rebuyChipsValue;
        decimal addonChipsValue;
        int maxRebuysPerPlayer;
        int maxAddonsPerPlayer;
        decimal addonCost;
        decimal rebuyCost;

        #endregion

        #region Protected Methods

        /// <summary>
        /// The event raisers do nothing when no handler is attached, and being virtual lets a
        /// subclass intercept the event.
        /// </summary>
        protected virtual void OnTimerTick(EventArgs e)
        {
            if (TimerTick != null)
            {
                TimerTick(this, e);
            }
        }

        protected virtual void OnTimerStarted(EventArgs e)
        {
            if (TimerStarted != null)
            {
                TimerStarted(this, e);
            }
        }

        protected virtual void OnTimerPaused(EventArgs args)
        {
            if (TimerPaused != null)
            {
                TimerPaused(this, args);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The equality check compares the incoming value, while the stored value passes through
        /// TruncateMilliseconds; TotalTimeRunningFormatted is notified too because it is computed
        /// from this start.
        /// </summary>
        public DateTime? TimeStarted
        {
            get { return timeStarted; }
            set
            {
                if (timeStarted != value)
                {
                    timeStarted = value.TruncateMilliseconds();                    
                    OnPropertyChanged("TimeStarted");
                    OnPropertyChanged("TimeStartedLocal");
                    OnPropertyChanged("TotalTimeRunningFormatted");
                }
            }
        }

        /// <summary>
        /// UTC start converted to local time for display; null passes straight through.
        /// </summary>
        public DateTime? TimeStartedLocal
        {
            get
            {
                if (timeStarted != null)
                {
                    return ((DateTime)timeStarted).ToLocalTime();
                }

                return timeStarted;
            }            
        }

        /// <summary>
        /// Setting this also refreshes the blind clock properties through UpdateUITimers, which
        /// read TimeLeftInCurrentBlind and so need BlindSet assigned.
        /// </summary>
        public DateTime? BlindTimeStarted
        {
            get { return blindTimeStarted; }
            set
            {
                if (blindTimeStarted != value)
                {
                    blindTimeStarted = value.TruncateMilliseconds();
                    OnPropertyChanged("BlindTimeStarted");
                    UpdateUITimers();
                }
            }
        }

        /// <summary>
        /// This is the time elapsed since the tourney started. 
        /// </summary>
        public TimeSpan TotalTimeRunning
        {
            get
            {
                if (this.TimeStarted != null)
                {
                    // Wall-clock time since the start; blind timer pauses are not subtracted.
                    // Before the start it is zero.
                    return DateTime.UtcNow.Subtract((DateTime)TimeStarted);
                }

                return new TimeSpan();
            }
        }

        /// <summary>
        /// This is the total time the tourney has been running since it was started.
        /// Tourney always runs even multiple blinds, just the blind timer can be paused and disabled.
        /// </summary>
        public string TotalTimeRunningFormatted
        {
            get { return Utils.FormatTime(TotalTimeRunning); }
        }

        public DateTime? TimePaused
        {
            get { return timePaused; }
            set
            {
                if (timePaused != value)
                {   
                    timePaused = value.TruncateMilliseconds();                    
                }
            }
        }

        /// <summary>
        /// Zero until a pause has been recorded for the current level; ResetBlindTimers clears both
        /// the pause instant and this total.
        /// </summary>
        public TimeSpan TotalTimePausedForCurrentBlind
        {
            get
            {
                if (TimePaused.HasValue)
                {
                    return totalTimePausedForCurrentBlind;
                }
                else
                {
                    return new TimeSpan();
                }
            }
        }

        /// <summary>
        /// This is the time left in the current blind. When the blind is over we move to the next blind level
        /// </summary>
        public TimeSpan TimeLeftInCurrentBlind
        {
            get
            {
                if (BlindTimeStarted != null)
                {                                                            
                    // Time left is the level start plus its duration, minus now with paused time
                    // taken off. A 15-minute level started at 10:00:00 with 2 minutes paused, read
                    // at 10:05:00, gives an effective now of 10:03:00, so 10:15:00 minus 10:03:00
                    // leaves 12 minutes. The paused total only grows when StartTimer resumes, so
                    // during a pause this value keeps falling until the resume adds the span back.
                    // It goes negative once a level overruns.
                    return ((DateTime)BlindTimeStarted).Add(blindset.CurrentBlind.BlindDuration).Subtract(DateTime.UtcNow.TruncateMilliseconds().Value.Subtract(this.TotalTimePausedForCurrentBlind));
                }
                else
                {
                    // The level has not started, so its full duration remains; this still needs a
                    // blind set with a current blind.
                    return blindset.CurrentBlind.BlindDuration;
                }
            }
        }

        public string TimeLeftInCurrentBlindFormatted
        {
            get { return Utils.FormatTime(TimeLeftInCurrentBlind); }
        }

        public TimeSpan TimeRunningForCurrentBlind
        {
            get
            {
                if (BlindTimeStarted != null)
                {
                    // Elapsed time is the duration minus the time left, so it inherits the pause
                    // handling of TimeLeftInCurrentBlind.
                    return blindset.CurrentBlind.BlindDuration.Subtract(TimeLeftInCurrentBlind);
                }
                else
                {
                    return new TimeSpan();
                }
            }
        }

        public string TimeRunningForCurrentBlindFormatted
        {
            get
            {
                return Utils.FormatTime(TimeRunningForCurrentBlind);
            }
        }

        public string TimeTillNextBreakFormatted
        {
            // Format items 1 and 2 pick Minutes and Seconds, so this shows the time run in the
            // current blind as mm:ss.
            get { return string.Format("{1:D2}:{2:D2}", TimeRunningForCurrentBlind.Hours, TimeRunningForCurrentBlind.Minutes, TimeRunningForCurrentBlind.Seconds); }            
        }        

        /// <summary>
        /// Returns the object itself. Raising a change notice for Self makes bindings to the whole
        /// tournament re-evaluate, which setters use when several derived values change at once.
        /// </summary>
        public object Self
        {
            get
            {
                return this;
            }
        }

        public Theme CurrentTheme { get; set; }

        [Display(Name = "Tourney Name", Description="Give this poker tournament a descriptive name to identify it")]
        [StringLength(50, ErrorMessage="{1} characters max")]
        [Required(ErrorMessage="Enter a name for this poker tourney (e.g. 'My Poker Tourney')")]
        public string TournamentName
        {
            get { return tournamentName; }
            set
            {
                if (tournamentName != value)
                {
                    // Checks the value against this property's data annotations before storing it;
                    // an invalid name makes Validator throw a ValidationException and leaves the
                    // old name in place.
                    Validator.ValidateProperty(value, new ValidationContext(this, null, null) { MemberName = "TournamentName" });
                    tournamentName = value;
                    OnPropertyChanged("TournamentName", value);
                }
            }
        }

        [Display(Name="Number of Players", Description="How many players/entrants are there in total in this tournament?")]
        public int NumberOfPlayers
        {
            get { return numberOfPlayers; }
            set
            {
                if (numberOfPlayers != value)
                {
                    // Values below 1 throw before any state changes, which also keeps the
                    // per-player divisions below from dividing by zero once this has been set.
                    if (value < 1)
                    {
                        throw new Exception("There must be at least 1 player");
                    }

                    numberOfPlayers = value;
                    
                    // update the chipset
                    if (ChipSet != null)
                    {
                        // Each chip keeps its own player count, so the new count is pushed to
                        // every chip in the set.
                        foreach (Chip chip in this.ChipSet.Chips)
                        {
                            chip.NumberOfPlayers = this.numberOfPlayers;
                        }
                    }

                    // Before the start everyone entered is still in. After it, the remaining count
                    // is left alone so knockouts are kept.
                    if (!this.IsStarted)
                    {
                        this.NumberOfPlayersStillInTourney = numberOfPlayers;
                    }
                    
                    OnPropertyChanged("NumberOfPlayers");
                    // Chip and value totals all scale with the player count, so their
                    // notifications are raised.
                    AttachOnPropertyChangeEventsForChipsAndValue();
                }
            }
        }

        [Display(Name = "Number of Players still in Tourney", Description="How many players/entrants are there still in the tournament?")]
        public int NumberOfPlayersStillInTourney
        {
            get { return numberOfPlayersStillInTourney; }
            set
            {
                if (numberOfPlayersStillInTourney != value)
                {
                    // Values above the entrant count are clamped, while values below 1 throw. With
                    // 10 entrants, setting 12 stores 10 and setting 0 throws.
                    if (value > NumberOfPlayers)
                    {
                        value = NumberOfPlayers;
                    }

                    if (value < 1)
                    {
                        throw new Exception("There must be at least 1 player");
                    }

                    numberOfPlayersStillInTourney = value;
                    OnPropertyChanged("NumberOfPlayersStillInTourney");
                    OnPropertyChanged("Self");
                    // The per-player-in-tourney figures divide by this count, so they are notified
                    // as well.
                    OnPropertyChanged("TotalTotalValuePerPlayerInTourney");
                    OnPropertyChanged("TotalTotalChipsPerPlayerInTourney");
                }
            }
        }

        /// <summary>
        /// This is the tourney message that is displayed to users. E.g. Tourney Paused, Take a 5 minute break
        /// etc
        /// </summary>
        public string TourneyMessage
        {
            get { return tourneyMessage; }
            set
            {
                if (tourneyMessage != value)
                {
                    tourneyMessage = value;                    
                    OnPropertyChanged("TourneyMessage", value);
                }
            }
        }

        public bool ShowTourneyMessage
        {
            get { return showTourneyMessage; }
            set
            {
                if (showTourneyMessage != value)
                {
                    showTourneyMessage = value;
                    OnPropertyChanged("ShowTourneyMessage");
                }
            }
        }

        /// <summary>
        /// This is the total number of chips in play
        /// </summary>
        public int TotalTotalChipsInPlay
        {
            get
            {
                // Each chip type adds its per-player count times the number of entrants; rebuy and
                // addon chips are not counted.
                return chipset.Chips.Sum(x => x.NumberPerPlayer * this.NumberOfPlayers);
            }
        }

        public int TotalTotalChipsPerPlayer
        {
            get
            {
                // The total is built as per-player counts times NumberOfPlayers, so this gives
                // back the sum of per-player counts. For example, 50 of one chip and 20 of another
                // per player give 70.
                return this.TotalTotalChipsInPlay / this.NumberOfPlayers;
            }
        }

        public int TotalTotalChipsPerPlayerInTourney
        {
            get
            {
                // Starting chips shared among players still in, so the average stack grows as
                // players go out. For example, 10000 chips with 4 players left gives 2500.
                return this.TotalTotalChipsInPlay / this.NumberOfPlayersStillInTourney;
            }
        }

        public decimal TotalTotalValueInPlay
        {
            get
            {
                // Starting value plus the value added by every addon and rebuy. For example, 10
                // players with 1500 each, 2 rebuys at 1500 and 1 addon at 1000 give 15000 + 3000 +
                // 1000 = 19000.
                return this.TotalTotalValueInPlayExcludingRebuysAndAddons + this.AddonCount * this.AddonChipsValue + this.RebuyCount * this.RebuyChipsValue;
            }
        }

        public decimal TotalTotalValueInPlayExcludingRebuysAndAddons
        {
            get
            {
                // Sum over chip types of chip value times chips per player times entrants.
                return this.chipset.Chips.Sum(x => x.ChipValue * x.NumberPerPlayer * this.NumberOfPlayers);
            }
        }


        public decimal TotalTotalValuePerPlayerInTourney
        {
            get
            {
                // Value including rebuys and addons, shared among players still in.
                return this.TotalTotalValueInPlay / this.NumberOfPlayersStillInTourney;
            }
        }

        public decimal TotalTotalValuePerPlayer
        {
            get
            {
                // Starting value per entrant, excluding rebuys and addons;
                // SetTourneyDefaultsOrLoadLastUsed copies it into the rebuy and addon chip values.
                return this.TotalTotalValueInPlayExcludingRebuysAndAddons / this.NumberOfPlayers;
            }
        }

        [Required(ErrorMessage="What is the buy in?")]
        [Display(Name="Buy In", Description="How much does each person pay to enter/play in this tournament?")]
        public decimal BuyIn
        {
            get
            {
                return this.buyIn;
            }
            set
            {
                if (this.buyIn != value)
                {
                    this.buyIn = value;
                    // TotalBuyInsRebuysAddons is computed from BuyIn, so it is notified as well.
                    OnPropertyChanged("TotalBuyInsRebuysAddons");
                    OnPropertyChanged("BuyIn", value);
                }
            }
        }
        
        public ChipsetProfiles Chipsetprofiles { get; set; }
        public BlindsetProfiles Blindsetprofiles { get; set; }
        
        public Blindset BlindSet
        {
            get { return blindset; }
            set
            {
                if (blindset != value)
                {
                    blindset = value;
                    OnPropertyChanged("BlindSet");
                    // The current blind is read from the blind set, so replacing the set changes
                    // it too.
                    OnPropertyChanged("CurrentBlind");                    
                }
            }
        }

        public Chipset ChipSet
        {
            get { return chipset; }
            set
            {
                if (chipset != value)
                {
                    chipset = value;
                    OnPropertyChanged("ChipSet");
                    // The derived totals all read the chip set, so their notifications are raised.
                    AttachOnPropertyChangeEventsForChipsAndValue();
                }
            }
        }
        
        /// <summary>
        /// True while the blind countdown runs. Timer_Tick skips countdown work when it is false,
        /// and StartStopTimerBlind uses it to choose between pausing and starting.
        /// </summary>
        public bool IsTimerBlindRunning { get; set; }

        public TournamentStatus TourneyStatus
        {
            get { return tourneyStatus; }
            set
            {
                if (tourneyStatus != value)
                {
                    tourneyStatus = value;
                    OnPropertyChanged("TourneyStatus");
                }
            }
        }

        /// <summary>
        /// Set on the first start by StartStopTimerBlind and cleared by InitializeNewTournament and
        /// End. While it is true, changing NumberOfPlayers no longer resets the remaining count.
        /// </summary>
        public bool IsStarted
        {
            get { return isStarted; }
            set
            {
                if (isStarted != value)
                {
                    isStarted = value;
                    OnPropertyChanged("IsStarted");       
                }
            }
        }

        public decimal TotalBuyIns
        {
            get
            {
                return BuyIn * NumberOfPlayers;
            }
        }       

        public decimal TotalBuyInsRebuysAddons
        {
            get
            {
                // Money collected: buy-ins plus each rebuy and addon at its cost. For example, 10
                // × 20 + 2 × 20 + 1 × 20 = 260.
                return this.TotalBuyIns + this.RebuyCount * this.RebuyCost + this.AddonCount * this.AddonCost;
            }
        }

        public bool AllowRebuys
        {
            get { return this.allowRebuys; }
            set
            {
                if (this.allowRebuys != value)
                {
                    this.allowRebuys = value;
                    OnPropertyChanged("Self");
                    OnPropertyChanged("AllowRebuys");

                }
            }
        }

        public bool AllowAddons
        {
            get { return this.allowAddons; }
            set
            {
                if (this.allowAddons != value)
                {
                    this.allowAddons = value;
                    OnPropertyChanged("Self");
                    OnPropertyChanged("AllowAddons");
                }
            }
        }

        [Display(Name = "Rebuy Cost", Description="How much does each person pay to rebuy chips back into the tourney if they are knocked out?")]
        [Required(ErrorMessage="What does it cost to rebuy chips?")]
        public decimal RebuyCost
        {
            get { return rebuyCost; }
            set
            {
                if (rebuyCost != value)
                {
                    rebuyCost = value;
                    OnPropertyChanged("Self");
                    OnPropertyChanged("RebuyCost", value);
                }
            }
        }

        [Display(Name = "Addon Cost", Description="How much does each person pay to addon chips?")]
        [Required(ErrorMessage="What does it cost to addon chips?")]
        public decimal AddonCost
        {
            get { return addonCost; }
            set
            {
                if (addonCost != value)
                {
                    addonCost = value;
                    OnPropertyChanged("Self");
                    OnPropertyChanged("AddonCost", value);
                }
            }
        }

        public int RebuyCount
        {
            get { return this.rebuyCount; }
            set
            {
                // Negative values are ignored without error, so DeleteRebuy at zero leaves the
                // count at zero.
                if (value >= 0)
                {
                    if (this.rebuyCount != value)
                    {
                        this.rebuyCount = value;
                        OnPropertyChanged("RebuyCount");
                        // Total value and money totals depend on the count, so their notifications
                        // are raised.
                        AttachOnPropertyChangeEventsForChipsAndValue();
                    }
                }
            }
        }

        public int AddonCount
        {
            get { return this.addonCount; }
            set
            {
                // Negative values are ignored, so DeleteAddOn at zero leaves the count at zero.
                if (value >= 0)
                {
                    if (this.addonCount != value)
                    {
                        this.addonCount = value;
                        OnPropertyChanged("AddonCount");
                        AttachOnPropertyChangeEventsForChipsAndValue();
                    }
                }
            }
        }

        [Required(ErrorMessage="How many addons is each player allowed?")]
        [Display(Name = "Max Addons per Player", Description="This is the maximum number of times each player may addon (when allowed)")]
        public int MaxAddonsPerPlayer
        {
            get { return this.maxAddonsPerPlayer; }
            set
            {
                if (this.maxAddonsPerPlayer != value)
                {
                    this.maxAddonsPerPlayer = value;
                    OnPropertyChanged("MaxAddonsPerPlayer", value);
                }
            }
        }

        [Display(Name = "Max Rebuys per Player", Description="This is the maximum number of times each player may rebuy back in when knocked out the tournament (when allowed)")]
        [Required(ErrorMessage="How many rebuys is each player allowed?")]
        public int MaxRebuysPerPlayer
        {
            get { return this.maxRebuysPerPlayer; }
            set
            {
                if (this.maxRebuysPerPlayer != value)
                {
                    this.maxRebuysPerPlayer = value;
                    OnPropertyChanged("MaxRebuysPerPlayer", value);
                }
            }
        }

        [Display(Name = "Rebuy Chips Value", Description="The total value of the chips each player receives if they rebuy. This is often the same as the starting chipstack value")]
        [Required(ErrorMessage="What is the value of the chips when you rebuy?")]
        public decimal RebuyChipsValue
        {
            get { return this.rebuyChipsValue; }
            set
            {
                if (this.rebuyChipsValue != value)
                {
                    this.rebuyChipsValue = value;
                    OnPropertyChanged("Self");
                    OnPropertyChanged("RebuyChipsValue", value);
                }
            }
        }

        [Display(Name = "Addon Chips Value", Description="The total value of the chips each player receives if they addon. This is often the same as the starting chipstack value")]
        [Required(ErrorMessage="What is the value of the chips when you addon?")]
        public decimal AddonChipsValue
        {
            get { return this.addonChipsValue; }
            set
            {
                if (this.addonChipsValue != value)
                {
                    this.addonChipsValue = value;
                    OnPropertyChanged("Self");
                    OnPropertyChanged("AddonChipsValue", value);
                }
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Blind and chip sets are not created here; InitializeNewTournament supplies defaults when
        /// their profiles are missing.
        /// </summary>
        public Tournament()
        {
            CurrentTheme = new Theme();
        }
        #endregion

        #region Private Methods
        
        /// <summary>
        /// Returns the current level to its not-started state: no start, no pause, zero paused
        /// time, and a null tickSecond so the next tick acts at once. Clearing BlindTimeStarted
        /// raises the clock notifications, and those read the blind set.
        /// </summary>
        private void ResetBlindTimers()
        {
            BlindTimeStarted = null;   
            TimePaused = null;            
            tickSecond = null;
            totalTimePausedForCurrentBlind = new TimeSpan();            
        }

        private void InitializeTimers()
        {
            // Created once and reused, so the Tick handler is attached only once.
            if (timerBlind == null)
            {
                timerBlind = new DispatcherTimer();
                timerBlind.Interval = new TimeSpan(0, 0, 0, 0, timerInterval);
                timerBlind.Tick += Timer_Tick;
            }
        }

        /// <summary>
        /// Stopping the dispatcher timer halts ticks entirely, while PauseTimer leaves them
        /// running.
        /// </summary>
        private void StopTimer()
        {
            IsTimerBlindRunning = false;
            if (timerBlind != null)
            {
                if (timerBlind.IsEnabled)
                {
                    timerBlind.Stop();
                }
            }
        }

        /// <summary>
        /// The dispatcher timer keeps ticking during a pause. With IsTimerBlindRunning false, each
        /// tick only refreshes the total running time. StartTimer uses the pause instant to measure
        /// how long the pause lasted.
        /// </summary>
        private void PauseTimer()
        {
            this.TourneyStatus = TournamentStatus.Paused;
            TimePaused = DateTime.UtcNow;
            IsTimerBlindRunning = false;
            OnTimerPaused(new EventArgs());
        }

        private void StartTimer()
        {
            InitializeTimers();
            IsTimerBlindRunning = true;
            timerBlind.Start();           

            // On resume, the span since the last pause is added to this level's paused total so
            // the time left picks up where it stopped. For example, pausing at 10:05:00 and
            // resuming at 10:07:00 adds 2 minutes.
            if (TimePaused != null)
            {
                totalTimePausedForCurrentBlind = totalTimePausedForCurrentBlind.Add(DateTime.UtcNow.TruncateMilliseconds().Value.Subtract((DateTime)TimePaused));
                this.totalTimePaused += totalTimePausedForCurrentBlind;                
            }

            // Only the first start of a level sets its start time; a resume keeps the original so
            // elapsed time stays continuous.
            if (this.BlindTimeStarted == null)
            {
                BlindTimeStarted = DateTime.UtcNow;
            }
            
            this.TourneyStatus = TournamentStatus.Running;
            OnTimerStarted(new EventArgs());

            // track
            Utils.TrackAppAction(SilverlightGoogleAnalytics.Enums.TrackingCategories.Timer, SilverlightGoogleAnalytics.Enums.TrackingActions.TourneyStarted);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Assignment order matters: RebuyCost and AddonCost copy BuyIn, so BuyIn is set first, and
        /// NumberOfPlayers is set before TotalTotalValuePerPlayer divides by it. With no chip set
        /// yet, fixed values of 2000 and 1000 are used instead.
        /// </summary>
        public void SetTourneyDefaultsOrLoadLastUsed()
        {
            this.TournamentName = "My Poker Tourney";
            this.BuyIn = 20;
            AllowRebuys = false;
            AllowAddons = false;
            MaxRebuysPerPlayer = 2;
            MaxAddonsPerPlayer = 1;
            RebuyCost = this.BuyIn;
            AddonCost = this.BuyIn;
            this.NumberOfPlayers = 10;
            RebuyChipsValue = this.chipset == null ? 2000 : this.TotalTotalValuePerPlayer;
            AddonChipsValue = this.chipset == null ? 1000 : this.TotalTotalValuePerPlayer;
        }

        /// <summary>
        /// This should be called when we start a new tournament
        /// </summary>
        public void InitializeNewTournament()
        {
            // Resets the players still in to the full entrant count.
            NumberOfPlayersStillInTourney = NumberOfPlayers;            
            this.RebuyCount = 0;
            this.AddonCount = 0;

            // double check the timer is dead ... all dead
            if (timerBlind != null)
            {
                // Stopping here keeps ticks from an earlier run from driving the new countdown.
                if (timerBlind.IsEnabled)
                {
                    timerBlind.Stop();                    
                }
            }           

            TourneyStatus = TournamentStatus.NotStarted;
            IsStarted = false;
            IsTimerBlindRunning = false;


            // chips
            if (Chipsetprofiles == null)
            {
                // Profiles and a default set are created only when no profiles exist; an already
                // assigned chip set is kept and just linked back to this tournament below.
                Chipsetprofiles = new ChipsetProfiles();
                ChipSet = Chipsetprofiles.GetDefaultChipset(this);
            }
            ChipSet.Tourney = this;

            // blinds
            if (Blindsetprofiles == null)
            {
                Blindsetprofiles = new BlindsetProfiles();
                BlindSet = Blindsetprofiles.GetDefaultBlindset(this);
            }
            BlindSet.Tourney = this;
            // The first level must be selected before subscribing, because the handler attaches to
            // whichever blind is current at that moment.
            BlindSet.SetToFirstLevel();
            // Removing before adding keeps repeated initialization from attaching the handler
            // twice to the same blind.
            BlindSet.CurrentBlind.PropertyChanged -= Tournament_CurrentBlindPropertyChanged;
            BlindSet.CurrentBlind.PropertyChanged += Tournament_CurrentBlindPropertyChanged;

            // These run after the blind set is in place, since clearing BlindTimeStarted refreshes
            // clock properties that read the current blind.
            ResetTourneyTimer();
            ResetBlindTimers();

            if (TournamentInitialized != null)
            {
                TournamentInitialized(this, null);
            }
        }

        private void ResetTourneyTimer()
        {
            TimeStarted = null;            
        }

        /// <summary>
        /// Resets the level clock only when some of the level has elapsed, that is, when the time
        /// left differs from the full duration.
        /// </summary>
        public void RestartBlind()
        {
            if (TimeLeftInCurrentBlind != blindset.CurrentBlind.BlindDuration)
            {
                ResetBlindTimers();
            }
        }

        /// <summary>
        /// Resets the level clock unless the blind set reports that all blinds are over.
        /// </summary>
        public void ResetClockIfNewBlindLessThanCurrentTimeOrNewBlinds()
        {
            if (!blindset.IsEndOfAllBlinds)
            {
                ResetBlindTimers();
            }
        }

        /// <summary>
        /// Only raises change notifications for the derived chip, value and money totals and for
        /// Self, so bound views re-read them. Call it after changing anything those totals read.
        /// </summary>
        public void AttachOnPropertyChangeEventsForChipsAndValue()
        {
            OnPropertyChanged("TotalTotalValueInPlay");
            OnPropertyChanged("TotalTotalValueInPlayExcludingRebuysAndAddons");
            OnPropertyChanged("TotalTotalValuePerPlayer");
            OnPropertyChanged("TotalTotalValuePerPlayerInTourney");
            OnPropertyChanged("TotalTotalChipsInPlay");
            OnPropertyChanged("TotalTotalChipsPerPlayer");
            OnPropertyChanged("TotalTotalChipsPerPlayerInTourney");
            OnPropertyChanged("TotalChipsRemaining");
            OnPropertyChanged("TotalValueRemaining");
            OnPropertyChanged("TotalBuyInsRebuysAddons");
            OnPropertyChanged("Self");
        }

        /// <summary>
        /// Any change on the current blind makes whole-object bindings refresh through Self.
        /// </summary>
        void Tournament_CurrentBlindPropertyChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("Self");
        }

        public void End()
        {
            // The timer stops before the status and event change, and the counter in Utils is
            // incremented on every End call.
            StopTimer();
            IsStarted = false;
            TourneyStatus = TournamentStatus.Ended;

            if (TournamentEnded != null)
            {
                TournamentEnded(this, null);
            }

            Utils.IncrementTourneyCounter();
        }

        /// <summary>
        /// Toggles the blind clock. The first start also starts the tourney as a whole: it sets
        /// IsStarted, stamps TimeStarted and raises TournamentStarted. This happens once, until End
        /// or InitializeNewTournament clears IsStarted.
        /// </summary>
        public void StartStopTimerBlind()
        {
            // timer already running, so pause it
            if (IsTimerBlindRunning)
            {
                PauseTimer();
            }
            else
            {
                StartTimer();

                // start the actual tourney if it hasn't been started yet
                if (!this.IsStarted)
                {
                    // The remaining count is reset to all entrants as play begins.
                    this.NumberOfPlayersStillInTourney = this.NumberOfPlayers;
                    this.IsStarted = true;                    
                    this.TimeStarted = DateTime.UtcNow;
                    this.TourneyStatus = TournamentStatus.Running;

                    if (TournamentStarted != null)
                    {
                        TournamentStarted(this, null);
                    }

                }
            }
        }

        public void AddActivePlayerToTourney()
        {
            // Goes through the setter, so at the full entrant count the value is clamped and
            // nothing changes.
            this.NumberOfPlayersStillInTourney += 1; 
        }

        public void KnockOutPlayer()
        {

            // Ends the tourney when one player is left. If only one player remains already, the
            // setter receives 0 and throws.
            this.NumberOfPlayersStillInTourney -= 1;
            if (NumberOfPlayersStillInTourney == 1)
            {
                End();
            }
        }

        public void AddRebuy()
        {
            this.RebuyCount += 1;
        }
               
        /// <summary>
        /// Goes through the RebuyCount setter, which ignores the result when it would go below
        /// zero.
        /// </summary>
        public void DeleteRebuy()
        {
            this.RebuyCount -= 1;
        }
      
        public void AddAddon()
        {
            this.AddonCount += 1;
        }
     
        public void DeleteAddOn()
        {
            this.AddonCount -= 1;
        }

        #endregion

        #region Events

        void Timer_Tick(object sender, EventArgs e)
        {
            // if we are on a new tick, fire the TimerTick event
            if (tickSecond == null || (int)Math.Floor(this.TimeLeftInCurrentBlind.TotalSeconds) != tickSecond)
            {
                // Acts only when the floored seconds left change, so the work below runs about
                // once per second. For example, readings of 59.8 and 59.6 both floor to 59, so
                // only the first of those ticks acts.
                tickSecond = (int)Math.Floor(this.TimeLeftInCurrentBlind.TotalSeconds);

                OnPropertyChanged("TotalTimeRunningFormatted");                               

                if (IsTimerBlindRunning)
                {
                    // Covers a tick that arrives while running but before a level start time has
                    // been recorded.
                    if (this.BlindTimeStarted == null)
                    {
                        BlindTimeStarted = DateTime.UtcNow;
                    }

                    UpdateUITimers();

                    // Because this block runs once per whole-second change, each warning fires as
                    // the countdown enters 60 and 10 seconds.
                    if (Math.Floor(this.TimeLeftInCurrentBlind.TotalSeconds) == 60)
                    {
                        if (BlindOneMinuteLeft != null)
                        {
                            BlindOneMinuteLeft(this, null);
                        }
                    }
                    
                    if (Math.Floor(this.TimeLeftInCurrentBlind.TotalSeconds) == 10)
                    {
                        if (BlindTenSecondsLeft != null)
                        {
                            BlindTenSecondsLeft(this, null);
                        }
                    }

                    // next blind level
                    if (Math.Floor(this.TimeLeftInCurrentBlind.TotalSeconds) <= 0)
                    {
                        // Zero or below means the level's time is used up, so the blind set is
                        // asked to move on.
                        blindset.EndOfBlindGoToNextLevel();
                    }                    
                }
            }            
        }

        /// <summary>
        /// Notifies the blind clock properties; bound views re-read them and each read computes a
        /// fresh value from the stored instants.
        /// </summary>
        private void UpdateUITimers()
        {
            OnPropertyChanged("TimeRunningForCurrentBlind");
            OnPropertyChanged("TimeRunningForCurrentBlindFormatted");
            OnPropertyChanged("TimeLeftInCurrentBlindFormatted");
            OnPropertyChanged("TimeLeftInCurrentBlind");
        }
        #endregion


    }
}
