/*
 * Keeps an ordered list of poker blind levels with a cursor on the current level, and moves a
 * tournament clock from level to level. The CurrentBlindIndex setter is the central path: pushing
 * past the last level raises EndOfAllBlinds and calls End on the Tourney; otherwise it moves the
 * cursor, notifies the blinds and recomputes the first and last flags with their events. The
 * navigation methods move the cursor and then announce the derived values. The editing methods
 * insert or delete blinds, keep the same blind current, and refresh running times and level
 * numbers. Each Blind points back here through ParentBlindset, which is filled in lazily.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using TourneyManager.Common.SilverlightControls;
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using TourneyManager.Common.Tourney;
using System.Runtime.Serialization;

namespace TourneyManager.Timer
{
    public class Blindset : INotifyPropertyChanged
    {
        private int minutesPerBlind;
        private string profileName;
        /// <summary>
        /// Cached flags written only by CheckIsLastBlind and CheckIsFirstBlind, so their events
        /// fire on a change of state, not on every check.
        /// </summary>
        private bool isLastBlind;
        private bool isFirstBlind;
        private int currentBlindIndex;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// IsFirstBlindOfBlindset and IsLastBlindOfBlindset are raised only when the matching flag
        /// turns true. All events here pass null event args.
        /// </summary>
        public event EventHandler IsFirstBlindOfBlindset;
        public event EventHandler IsLastBlindOfBlindset;
        /// <summary>
        /// EndOfAllBlinds is raised when the index setter is asked to go past the final blind.
        /// BlindEnded is raised only by EndOfBlindGoToNextLevel, and only when that step did not
        /// reach the end.
        /// </summary>
        public event EventHandler EndOfAllBlinds;
        public event EventHandler BlindEnded;
        public event EventHandler PreviousBlind;
        public event EventHandler NextBlind;
        /// <summary>
        /// Raised by BlindsHaveChanged after each navigation step, before the property-change
        /// notifications for the derived values.
        /// </summary>
        public event EventHandler BlindsHaveChangedNextOrPrevious;
        private Tournament tourney;
        [IgnoreDataMember]
        public Tournament Tourney
        {
            get { return tourney; }
            set
            {
                if (this.tourney != value)
                {
                    this.tourney = value;
                    OnPropertyChanged("Tourney");
                }
            }
        }
        /// <summary>
        /// Replacing this collection leaves the new blinds unlinked until
        /// SetEachBlindToParentBlindset runs or the index setter changes the index.
        /// </summary>
        public ObservableCollection<Blind> Blinds { get; set; }
        [IgnoreDataMember]
        public bool IsEndOfAllBlinds { get; set; }
        [IgnoreDataMember]
        public Blind CurrentBlind
        {
            get
            {
                // Reading this getter can change state. An empty list gets a default blind of
                // 25/50 with no ante, and the cursor is reset to the first level. Trace:
                // AddNewBlind passes index -1, CreateNewBlind uses the defaults, and the blind is
                // inserted at 0.
                if (this.Blinds.Count == 0)
                {
                    this.AddNewBlind(false);
                    this.SetToFirstLevel();
                }
                return this.Blinds[this.CurrentBlindIndex];
            }
        }
        /// <summary>
        /// One-based, so index 0 shows as level 1.
        /// </summary>
        public int LevelNumber { get { return this.currentBlindIndex + 1; } }
        [IgnoreDataMember]
        public int CurrentBlindIndex
        {
            get
            {
                return this.currentBlindIndex;
            }
            set
            {
                // A value at or beyond Count on a non-empty list means play ran past the end. The
                // stored index is left alone, so CurrentBlind still returns the last blind. With 5
                // blinds, setting 5 ends the tournament and the index stays 4. An empty list skips
                // this, so the constructor can set 0.
                if (value >= this.Blinds.Count && this.Blinds.Count != 0)
                {
                    IsEndOfAllBlinds = true;
                    if (EndOfAllBlinds != null) { EndOfAllBlinds(this, null); }

                    Tourney.End();
                    return;
                }
                if (this.currentBlindIndex != value)
                {
                    // -1 becomes 0, so PreviousLevel on the first level, or deleting the current
                    // first blind, keeps level 1.
                    if (value == -1) { value = 0; }
                    this.currentBlindIndex = value;
                    this.OnPropertyChanged("CurrentBlindIndex");
                    // Every blind is told to refresh Self and IsCurrent so a bound grid can move
                    // its highlight. Any blind added without a parent is linked here.
                    foreach (Blind blind in this.Blinds)
                    {
                        blind.OnPropertyChanged("Self");
                        blind.OnPropertyChanged("IsCurrent");
                        if (blind.ParentBlindset == null)
                        {
                            blind.ParentBlindset = this;//way to handle creating new blind since there is no event handler for for when an item is added or removed
                        }
                    }
                }
                // These checks run even when the index did not change, so the flags also follow
                // changes in the blind count.
                this.CheckIsFirstBlind();
                this.CheckIsLastBlind();
            }
        }
        public bool IsFirstBlind { get { return this.isFirstBlind; } }
        public bool IsLastBlind { get { return this.isLastBlind; } }
        /// <summary>
        /// Plain pass-through to the collection. Assigning here does not set ParentBlindset or
        /// raise any notification.
        /// </summary>
        public Blind this[int blindIndex]
        {
            get
            {
                return this.Blinds[blindIndex];
            }
            set
            {
                this.Blinds[blindIndex] = value;
            }
        }
        public bool IsLastBlindOrIsNextBlindABreak
        {
            get
            {
                // True at the last level, when there is no next blind, or when the next level is a
                // break.
                if (this.IsLastBlind || this.UpcomingBlind == null || this.UpcomingBlind.IsBreak) { return true; }
                else { return false; }
            }
        }
        public Blind UpcomingBlind
        {
            get
            {
                // No next blind exists once index + 2 exceeds Count. With 3 blinds, index 2 gives
                // 4 > 3 and returns null. Index 1 gives 3 > 3, which is false, so it returns
                // Blinds[2].
                if (this.CurrentBlindIndex + 1 + 1 > this.Blinds.Count)
                {
                    return null;
                }
                return this.Blinds[this.CurrentBlindIndex + 1];
            }
        }
        [Display(Name = "Minutes per Blind", Description = "Enter the number of minutes per blind as well as the small and big blind for each round. Double-click on the grid to edit it.")]
        public int MinutesPerBlind
        {
            get
            {
                return this.minutesPerBlind;
            }
            set
            {
                if (this.minutesPerBlind != value)
                {
                    // The check runs only when the value differs. It throws before storing, so the
                    // old value stays.
                    if (value < 1)
                    {
                        throw new Exception("Must be at least 1 minute");
                    }
                    this.minutesPerBlind = value;
                    if (this.PropertyChanged != null)
                    {
                        // Copies the new minutes into the blinds and asks each to refresh its
                        // MinutesPerBlind display.
                        foreach (Blind blind in this.Blinds)
                        {
                            blind.MinutesPerBlind = this.minutesPerBlind;
                            blind.OnPropertyChanged("MinutesPerBlind");
                        }
                    }
                }
            }
        }
        [Required(ErrorMessage = "Please enter a name for these blinds")]
        [Display(Name = "Profile Name", Description = "The name of these blinds")]
        [IgnoreDataMember]
        [StringLength(30, ErrorMessage = "{1} characters max")]
        [RegularExpression(@"^([a-zA-Z0-9\s\._-]+)$", ErrorMessage = "Letters and numbers only")]
        public string ProfileName
        {
            get { return this.profileName; }
            set
            {
                // Checks the annotations above before storing: required, at most 30 characters,
                // and only letters, digits, whitespace, dot, underscore or hyphen.
                // ValidateProperty throws a ValidationException on failure, and the old name is
                // kept.
                var context = new ValidationContext(this, null, null) { MemberName = "ProfileName" };
                Validator.ValidateProperty(value, context);
                this.profileName = value;
            }
        }
        
        [IgnoreDataMember]
        public string FileName
        {
            // A profile named "Turbo" gives "Turbo.xml".
            get { return this.profileName + ".xml"; }
        }
        [IgnoreDataMember]
        public bool IsShipped { get; set; }
        [IgnoreDataMember]
        public bool IsLoaded { get; set; }
        [IgnoreDataMember]
        public string FileURI { get; set; }
        /// <summary>
        /// Passes 0, which the other constructor turns into the 20-minute default.
        /// </summary>
        public Blindset()
            : this(0)
        { 
            
        }
        public Blindset(int minutesPerBlind)
        {
            // Zero selects 20 minutes. The value goes straight to the field, so the property
            // setter's handling does not run.
            if (minutesPerBlind == 0) { minutesPerBlind = 20; }
            this.minutesPerBlind = minutesPerBlind;
            this.Blinds = new ObservableCollection<Blind>();
            // The list is empty here, so the end-of-blinds branch is skipped. The value already
            // equals the field, so only the flag checks run, leaving IsFirstBlind true and
            // IsLastBlind false.
            this.CurrentBlindIndex = 0;
            SetEachBlindToParentBlindset();
        }

        private void CheckIsFirstBlind()
        {
            if (this.currentBlindIndex == 0)
            {
                if (!this.IsFirstBlind)
                {
                    this.isFirstBlind = true;
                    this.OnPropertyChanged("IsFirstBlind");
                    if (this.IsFirstBlindOfBlindset != null)
                    {
                        this.IsFirstBlindOfBlindset(this, null);
                    }
                }
            }
            else
            {
                if (this.IsFirstBlind)
                {
                    this.isFirstBlind = false;
                    this.OnPropertyChanged("IsFirstBlind");
                }
            }
        }
        private void CheckIsLastBlind()
        {
            // With 4 blinds, index 3 is the last level. An empty list never matches, because 1
            // never equals 0.
            if (this.currentBlindIndex + 1 == this.Blinds.Count)
            {
                if (!this.IsLastBlind)
                {
                    this.isLastBlind = true;
                    this.OnPropertyChanged("IsLastBlind");
                    if (this.IsLastBlindOfBlindset != null)
                    {
                        this.IsLastBlindOfBlindset(this, null);
                    }
                }
            }
            else
            {
                if (this.IsLastBlind)
                {
                    this.isLastBlind = false;
                    this.OnPropertyChanged("IsLastBlind");
                }
            }
        }
        /// <summary>
        /// Called after every navigation step so that bound level, current-blind and upcoming-blind
        /// displays update together.
        /// </summary>
        private void BlindsHaveChanged()
        {
            if (this.BlindsHaveChangedNextOrPrevious != null) { this.BlindsHaveChangedNextOrPrevious(this, null); }
            this.OnPropertyChanged("LevelNumber");
            this.OnPropertyChanged("CurrentBlind");
            this.OnPropertyChanged("UpcomingBlind");
            this.OnPropertyChanged("IsLastBlindOrIsNextBlindABreak");
        }
        /// <summary>
        /// Create a new blind. If it is a break level, the blind amounts are zero, otherwise 
        /// the blind amounts will be doubled from the blind at the given index.
        /// </summary>
        private Blind CreateNewBlind(bool isBreak, int index)
        {
            Blind blind = new Blind(this.minutesPerBlind);
            if (isBreak)
            {
                blind.SmallBlind = 0;
                blind.BigBlind = 0;
                blind.Ante = 0;
            }
            else//not a break level, double the blind amounts from the blind at the given index
            {
                if (this.Blinds.Count != 0)
                {
                    // The new blind copies from the blind at index, and InsertNewBlind places it
                    // right after that one. Copying 100/200 with ante 25 gives 200/400 with ante
                    // 25. The ante is carried over, not doubled.
                    Blind previousBlind = this.Blinds[index];
                    blind.SmallBlind = previousBlind.SmallBlind * 2;
                    blind.BigBlind = previousBlind.BigBlind * 2;
                    blind.Ante = previousBlind.Ante;
                }
                else//this is the only blind in the blinds collection, use default blinds
                {
                    blind.SmallBlind = 25;
                    blind.BigBlind = blind.SmallBlind * 2;
                    blind.Ante = 0;
                }
            }
            blind.IsBreak = isBreak;
            blind.ParentBlindset = this;
            return blind;
        }
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The flags are recomputed first. Then every derived property is announced, even if its
        /// value did not change.
        /// </summary>
        private void BlindCountChangedUpdateUI()//while editing, call this any time blinds are added or deleted
        {
            this.CheckIsFirstBlind();
            this.CheckIsLastBlind();
            this.OnPropertyChanged("CurrentBlindIndex");
            this.OnPropertyChanged("IsFirstBlind");
            this.OnPropertyChanged("IsLastBlind");
            this.OnPropertyChanged("CurrentBlind");
            this.OnPropertyChanged("UpcomingBlind");
            this.OnPropertyChanged("LevelNumber");
            this.OnPropertyChanged("IsLastBlindOrIsNextBlindABreak");
            this.OnPropertyChanged("Blinds");
        }
        public void SetEachBlindToParentBlindset()
        {
            foreach (Blind blind in this.Blinds)
            {
                if (blind.ParentBlindset == null)
                {
                    blind.ParentBlindset = this;
                }
            }
        }
        /// <summary>
        /// Adds durations in list order up to and including currentBlind. Durations of 20, 20 and
        /// 15 minutes with the second blind give 40 minutes. A blind not in the list gives the
        /// total of all blinds.
        /// </summary>
        public TimeSpan GetAllTimeUpUntilThisLevel(Blind currentBlind)
        {
            TimeSpan timeUp = new TimeSpan(0, 0, 0);
            foreach (Blind blind in this.Blinds)
            {
                timeUp = timeUp.Add(blind.BlindDuration);
                if (currentBlind == blind) { break; }
            }
            return timeUp;
        }
        /// <summary>
        /// Moving to index 0 raises IsFirstBlindOfBlindset if the set was not already on the first
        /// level. The end flag is cleared only after the notifications.
        /// </summary>
        public void SetToFirstLevel()
        {
            this.CurrentBlindIndex = 0;
            this.BlindsHaveChanged();
            this.IsEndOfAllBlinds = false;
        }
        /// <summary>
        /// This increments the level. Call this each time a blind ends
        /// </summary>
        public void EndOfBlindGoToNextLevel()
        {
            // If this step passes the last blind, the setter ends the tournament and sets
            // IsEndOfAllBlinds, which then holds back BlindEnded.
            this.CurrentBlindIndex += 1;
            this.BlindsHaveChanged();
            if (BlindEnded != null && !IsEndOfAllBlinds) { BlindEnded(this, null); }
        }
        public void NextLevel()
        {
            this.CurrentBlindIndex += 1;
            this.BlindsHaveChanged();
            if (NextBlind != null) { NextBlind(this, null); }
        }
        public void PreviousLevel()
        {
            this.CurrentBlindIndex -= 1;
            this.BlindsHaveChanged();
            if (PreviousBlind != null) { PreviousBlind(this, null); }
        }
        /// <summary>
        /// MemberwiseClone copies the fields only, so the copy shares this Blinds collection, the
        /// Blind objects and the event subscribers.
        /// </summary>
        public Blindset ShallowCopy()
        {
            return (Blindset)this.MemberwiseClone();
        }
        public void LoadFromFile(Tournament tournament)
        {
            // Only shipped sets are read from FileURI through XMLUtils. Other sets are just linked
            // to their blinds and marked loaded.
            if (this.IsShipped)
            {
                XMLUtils.GetBlindsetFromXML(tournament, this, this.FileURI);
            }
            this.SetEachBlindToParentBlindset();
            this.IsLoaded = true;
        }
        public void InsertNewBlind(bool isBreak, int index)
        {
            // index names the blind to copy from, and the new blind goes after it. An index of -1
            // on an empty list inserts at 0 with the default amounts.
            Blind newBlind = CreateNewBlind(isBreak, index);
            this.Blinds.Insert(index + 1, newBlind);
            // Inserting at or before the current blind shifts the index on by one, so the same
            // blind stays current. A list that was empty had no current blind to keep.
            if (index + 1 <= this.CurrentBlindIndex && this.Blinds.Count > 1) { this.CurrentBlindIndex += 1; }
            // Blinds from the new one onward get new running totals and level numbers, because the
            // insertion shifted them.
            this.UpdateTotalBlindTimeFromThisBlindAndNotify(newBlind);
            BlindCountChangedUpdateUI();
        }
        public void UpdateTotalBlindTimeFromThisBlindAndNotify(Blind blind)
        {
            UpdateTotalBlindTimeFromThisBlindAndNotify(this.Blinds.IndexOf(blind));
        }

        private void UpdateTotalBlindTimeFromThisBlindAndNotify(int indexOfblind)
        {
            foreach (Blind blind in this.Blinds)
            {
                // Only blinds at or after the given position are refreshed, since earlier running
                // totals are unaffected.
                if (this.Blinds.IndexOf(blind) >= indexOfblind)
                {
                    blind.OnPropertyChanged("TotalTimeUpUntilAndIncludingThisBlindFormatted");
                    blind.OnPropertyChanged("LevelNumber");
                }
            }
        }
        public void AddNewBlind(bool isBreak)
        {
            // Count - 1 appends after the last blind, doubling its amounts.
            this.InsertNewBlind(isBreak, this.Blinds.Count - 1);
        }
        public void DeleteBlind(Blind blind)
        {
            // The final remaining blind is never deleted, so the list keeps at least one level
            // once it has any.
            if (this.Blinds.Count > 1)
            {
                int indexOfBlindToBeRemoved = this.Blinds.IndexOf(blind);
                this.Blinds.Remove(blind);
                // Deleting at or before the current blind steps the index back so the same blind
                // stays current. With the current index at 3, deleting index 1 gives 2. Deleting
                // the current blind makes the previous one current, or index 0 stays at 0 through
                // the setter's -1 rule.
                if (indexOfBlindToBeRemoved <= this.CurrentBlindIndex)
                {
                    this.CurrentBlindIndex -= 1;
                }
                this.UpdateTotalBlindTimeFromThisBlindAndNotify(indexOfBlindToBeRemoved);
                BlindCountChangedUpdateUI();
            }
        }
    }
}
