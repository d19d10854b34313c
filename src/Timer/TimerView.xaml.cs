/*
 * Drives the tournament clock page. The constructor takes the shared Tournament from the app,
 * subscribes to its events, starts a new tournament and then sets up screen state and bindings.
 * After that the page mostly reacts: tournament and blind-set events play sounds, post messages
 * and switch controls between running and paused looks, while buttons, menus and the Tab key send
 * commands back to the tournament. Every sound call passes in soundMediaElement and stores the
 * element it gets back, so one field carries the player between handlers. Tournament handlers are
 * bound once, and blind-set handlers are rebound on each TournamentInitialized.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using TourneyManager.Common;
using TourneyManager.Common.Tourney;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace TourneyManager.Timer
{
    public partial class TimerView : Page
    {
        #region Private Members
        private Tournament tournament;
        private MediaElement soundMediaElement;
        private ProgressBar progressBarTimeLeft;
        #endregion

        #region Public Methods

        private void menuSoundMute_Click(object sender, EventArgs e)
        {
            // Flips the app-wide sound flag; this page keeps no copy of it.
            App.GetApp.SoundOn = !App.GetApp.SoundOn;
        }
        private void menuInstall_Click(object sender, EventArgs e)
        {
            //Check if it's possible to install 
            if (Application.Current.InstallState != InstallState.Installed)
            {
                //Install the app
                bool installSuccessful = Application.Current.Install();

                // The menu item is only collapsed when Install reports success; if it returns
                // false the item stays, so installing can be tried again.
                if (installSuccessful)
                {
                    //Hide the install menu    
                    menuInstall.Visibility = Visibility.Collapsed;

                }
            }
        }
        /// <summary>
        /// Runs once from InitializeScreen and then on every FullScreenChanged, so the image,
        /// tooltip and header describe the mode a click would switch to.
        /// </summary>
        private void ChangeFullScreenMenuImage()
        {
            if (Application.Current.Host.Content.IsFullScreen)
            {
                imgFullScreen.Source = new BitmapImage(new Uri(@"../images/NormalScreen.png", UriKind.Relative));
                ToolTipService.SetToolTip(menuFullScreen, "Shrink to normal screen mode");

                menuFullScreen.Header = "Exit Fullscreen";
            }
            else
            {
                imgFullScreen.Source = new BitmapImage(new Uri(@"../images/Fullscreen.png", UriKind.Relative));
                ToolTipService.SetToolTip(menuFullScreen, "Resize to fullscreen mode");
                menuFullScreen.Header = "Resize to Fullscreen";
            }

        }
        private void SetMenuVisibility()
        {
        }
        private void menuFullScreen_Click(object sender, EventArgs e)
        {
            // Any resulting full-screen change reaches ChangeFullScreenMenuImage through the
            // FullScreenChanged subscription, so the menu isn't updated here.
            UIHelper.ResizeScreen();
        }
        private void menuShowMenu_Click(object sender, RoutedEventArgs e)
        {
            UIHelper.ToggleVisiblity(menuMain);
            SetMenuVisibility();
        }
        private void menuHideMenu_Click(object sender, EventArgs e)
        {
            UIHelper.ToggleVisiblity(menuMain);
            SetMenuVisibility();
            UIHelper.ShowAppMessage(SystemMessageType.Tip, "You can show the menu again by Right-clicking your mouse");
        }
        private void cmdFullScreen_Click(object sender, EventArgs e)
        {
            UIHelper.ResizeScreen();
        }

        private void menuCheckAppUpdates_Click(object sender, EventArgs e)
        {
            // Stores the checked state under the same key that InitializeScreen reads, where a
            // missing value defaults to true.
            Settings.Write("CheckForUpdatesOnStart", menuCheckAppUpdates.IsChecked);
        }
        public TimerView()
        {
            InitializeComponent();
            // Order matters: InitializeBlindset sets tournament, which InitializeScreen needs when
            // it calls InitializeUIForNewTournament and BindUI. Both run after InitializeComponent
            // because they touch named controls.
            this.InitializeBlindset();
            this.InitializeScreen();
        
            // Outside full-screen mode a popup is shown at startup; in full-screen mode nothing is
            // shown.
            if (!Application.Current.Host.Content.IsFullScreen)
            {
                FullScreenPopup fullScreenPopup = new FullScreenPopup();
                fullScreenPopup.Show();
            }
        }

        private void Tournament_TournamentInitialized(object sender, EventArgs e)
        {
            // Resets the controls and bindings, then hooks the current blind set's events.
            InitializeUIForNewTournament();
            BindBlindsetEventHandlers();
        }
        private void Tournament_TimerStarted(object sender, EventArgs e)
        {
            SoundUtils utils = new SoundUtils();
            soundMediaElement = utils.PlaySound(SoundFX.TimerStarted, soundMediaElement);
            ShowTimerIsRunning();
        }
        private void Tournament_TimerPaused(object from, EventArgs args)
        {
            SoundUtils utils = new SoundUtils();
            soundMediaElement = utils.PlaySound(SoundFX.TimerPaused, soundMediaElement);
            // For level 3 the sign reads "Level 3 Paused".
            ShowTimerIsPaused(string.Format("Level {0} Paused", tournament.BlindSet.LevelNumber.ToString()));
        }
        private void Tournament_TournamentStarted(object sender, EventArgs e)
        {
            // The end button only appears once the tournament has started;
            // InitializeUIForNewTournament hides it again.
            cmdEndTournament.Visibility = Visibility.Visible;
            StringBuilder message = new StringBuilder();
            message.Append("Tourney started");
            // The chip summary needs chips allowed by the theme, a chip set and at least one chip.
            // The checks short-circuit, so a null ChipSet is never dereferenced; otherwise the
            // plain good-luck text is used.
            if (tournament.CurrentTheme.AllowChips && tournament.ChipSet != null && tournament.ChipSet.Chips.Count > 0)
            {
                message.Append("! You should have ");
                message.Append(Utils.ConvertToCurrencyWithDecimalsIfExist(tournament.TotalTotalValuePerPlayer, false, false));
                message.Append(" of starting chips (");
                // chipsListed counts printed entries, so commas go only between them and chips
                // with zero per player are left out. With 20 red and 10 blue the tail is "(20 x
                // Red, 10 x Blue)"; if every chip has zero per player the parentheses are empty.
                int chipsListed = 0;
                foreach (TourneyManager.Chips.Chip chip in tournament.ChipSet.Chips)
                {
                    if (chip.NumberPerPlayer > 0)
                    {
                        if (chipsListed > 0)
                        {
                            message.Append(", ");
                        }
                        message.Append(chip.NumberPerPlayer);
                        message.Append(" x ");
                        message.Append(chip.ColourInfo.ColorName);
                        chipsListed++;
                    }
                }
                message.Append(")");
            }
            else
            {
                message.Append("... good luck on the tables!");
            }
            UIHelper.ShowAppMessage(SystemMessageType.Tourney, message.ToString());
        }
        private void TournamentBlindset_BlindsHaveChangedNextOrPrevious(object sender, EventArgs e)
        {
            // The change animation only plays while the clock runs. The clock reset and
            // progress-bar update happen whatever the status.
            if (tournament.TourneyStatus == TournamentStatus.Running)
            {
                StoryBoardBlindsChanged.Begin();
            }
            tournament.ResetClockIfNewBlindLessThanCurrentTimeOrNewBlinds();
            UpdateProgressBarForNewDurations();
        }
        private void TournamentBlindset_IsLastBlind(object sender, EventArgs e)
        {
            UIHelper.ShowAppMessage(SystemMessageType.Tourney, "These are the last blinds in this tournament...");
        }
        private void BlindOneMinuteLeft(object sender, EventArgs e)
        {
            SoundUtils utils = new SoundUtils();
            soundMediaElement = utils.PlaySound(SoundFX.OneMinuteBlindWarning, soundMediaElement);
            // The same warning sound plays either way. Only the text differs, mentioning the
            // restart during a break and the blinds otherwise.
            if (tournament.BlindSet.CurrentBlind.IsBreak)
            {
                UIHelper.ShowAppMessage(SystemMessageType.Timer, "One minute until tourney restarts...");
            }
            else
            {
                UIHelper.ShowAppMessage(SystemMessageType.Timer, "One minute of the current blinds left...");
            }
        }
        private void BlindTenSecondsLeft(object sender, EventArgs e)
        {
            SoundUtils utils = new SoundUtils();
            soundMediaElement = utils.PlaySound(SoundFX.TenSecondBlindWarning, soundMediaElement);
            if (tournament.BlindSet.CurrentBlind.IsBreak)
            {
                UIHelper.ShowAppMessage(SystemMessageType.Timer, "10 seconds until tourney restarts...", false, true);
            }
            else
            {
                UIHelper.ShowAppMessage(SystemMessageType.Timer, "10 seconds of the current blinds left...", false, true);
            }
        }
        private void Tournament_BlindEnded(object sender, EventArgs e)
        {
            SoundUtils utils = new SoundUtils();
            soundMediaElement = utils.PlaySound(SoundFX.NextLevel, soundMediaElement);
            // The message follows CurrentBlind when the event arrives: break text if it is a
            // break, otherwise its small and big blinds, for example "Blinds have gone up to 100
            // and 200...".
            if (tournament.BlindSet.CurrentBlind.IsBreak)
            {
                UIHelper.ShowAppMessage(SystemMessageType.Tourney,
                    string.Format("Time for a break...", tournament.BlindSet.CurrentBlind.SmallBlind.ToString(), tournament.BlindSet.CurrentBlind.BigBlind.ToString()));

            }
            else
            {
                UIHelper.ShowAppMessage(SystemMessageType.Tourney,
                    string.Format("Blinds have gone up to {0} and {1}...", tournament.BlindSet.CurrentBlind.SmallBlind.ToString(), tournament.BlindSet.CurrentBlind.BigBlind.ToString()));
            }
        }
        private void Tournament_TournamentEnded(object sender, EventArgs e)
        {
            SoundUtils utils = new SoundUtils();
            soundMediaElement = utils.PlaySound(SoundFX.TournamentEnded, soundMediaElement);
            // The remote and start button are hidden. ShowTimerIsPaused then hides the
            // restart-blind button whenever the status is Ended.
            windowRemote.Visibility = Visibility.Collapsed;
            UIHelper.ShowAppMessage(SystemMessageType.Tourney, "Game over...");
            cmdStartTimer.Visibility = Visibility.Collapsed;
            ShowTimerIsPaused("Game Over");
        }


        #endregion
        #region Event Handlers

        private void TimerView_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the right-click handled stops the plug-in's default context menu from
            // appearing over the page.
            e.Handled = true;
        }
        private void TimerView_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                    // Tab starts or pauses the timer. Marking it handled keeps focus from moving
                    // to the next control.
                    e.Handled = true;
                    tournament.StartStopTimerBlind();
                    break;
            }
        }
        #endregion
        #region Inherited Overrides

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        #endregion
        #region UI Handlers

        private void cmdStartTimer_Click(object sender, RoutedEventArgs e)
        {
            tournament.StartStopTimerBlind();
        }
        private void cmdEndTournament_Click(object sender, RoutedEventArgs e)
        {
            var result = UIHelper.MessageBoxAsk("Are you sure you want to end the tournament? This will reset the blinds and timers", "End this Tournament");
            // Only an OK answer ends the tournament; any other answer leaves it as it is.
            if (result == MessageBoxResult.OK)
            {
                tournament.End();
            }
        }
        private void cmdRestartTournament_Click(object sender, RoutedEventArgs e)
        {
            // The page's controls are reset by Tournament_TournamentInitialized, not here.
            tournament.InitializeNewTournament();
        }
        private void cmdPreviousBlind_Click(object sender, RoutedEventArgs e)
        {
            tournament.BlindSet.PreviousLevel();
        }
        private void cmdNextBlind_Click(object sender, RoutedEventArgs e)
        {
            tournament.BlindSet.NextLevel();
        }


        private void cmdRestartCurrentBlind_Click(object sender, RoutedEventArgs e)
        {
            tournament.RestartBlind();
            // Hidden until the next pause, when ShowTimerIsPaused shows it again if time has run
            // in the current blind.
            cmdRestartCurrentBlind.Visibility = Visibility.Collapsed;
        }
        #endregion
        #region Private Methods

        private void InitializeScreen()
        {
            this.MouseRightButtonDown += new MouseButtonEventHandler(TimerView_MouseRightButtonDown);
            // Subscribed here so the full-screen menu item follows changes made by any means, then
            // called once for the current mode.
            Application.Current.Host.Content.FullScreenChanged += (s, e) => ChangeFullScreenMenuImage();
            ChangeFullScreenMenuImage();
            menuCheckAppUpdates.IsChecked = Settings.Read<bool>("CheckForUpdatesOnStart", true);
            InitializeUIForNewTournament();
            this.KeyDown += new KeyEventHandler(TimerView_KeyDown);
        }
        private void InitializeUIForNewTournament()
        {
            // Puts the controls back in the waiting state. cmdRestartCurrentBlind is collapsed
            // first, but ShowTimerIsPaused may show it again if the current blind has already run
            // time.
            windowRemote.Visibility = Visibility.Visible;
            this.cmdEndTournament.Visibility = Visibility.Collapsed;
            this.cmdRestartCurrentBlind.Visibility = Visibility.Collapsed;
            ShowTimerIsPaused("Waiting to Start...");
            this.cmdStartTimer.Visibility = Visibility.Visible;
            // BindUI runs last so the newly initialized tournament's chip list and durations are
            // shown.
            this.BindUI();
        }
        private void BindTournamentEventHandlers()
        {
            // Tournament-level events are bound only here, once from the constructor. Blind-set
            // events are bound separately because the TournamentInitialized handler rebinds them.
            this.tournament.TimerStarted += new EventHandler(Tournament_TimerStarted);
            this.tournament.TimerPaused += new EventHandler(Tournament_TimerPaused);
            this.tournament.TournamentInitialized += new EventHandler(Tournament_TournamentInitialized);
            this.tournament.TournamentStarted += new EventHandler(Tournament_TournamentStarted);
            this.tournament.BlindOneMinuteLeft += new EventHandler(this.BlindOneMinuteLeft);
            this.tournament.BlindTenSecondsLeft += new EventHandler(this.BlindTenSecondsLeft);
            this.tournament.TournamentEnded += new EventHandler(Tournament_TournamentEnded);
        }
        private void BindBlindsetEventHandlers()
        {
            // This runs on every TournamentInitialized, mostly for a blind set already hooked, so
            // each handler is unhooked first and runs once.
            this.tournament.BlindSet.BlindEnded -= new EventHandler(Tournament_BlindEnded);
            this.tournament.BlindSet.IsLastBlindOfBlindset -= new EventHandler(TournamentBlindset_IsLastBlind);
            this.tournament.BlindSet.BlindsHaveChangedNextOrPrevious -= new EventHandler(TournamentBlindset_BlindsHaveChangedNextOrPrevious);
            this.tournament.BlindSet.BlindEnded += new EventHandler(Tournament_BlindEnded);
            this.tournament.BlindSet.IsLastBlindOfBlindset += new EventHandler(TournamentBlindset_IsLastBlind);
            this.tournament.BlindSet.BlindsHaveChangedNextOrPrevious += new EventHandler(TournamentBlindset_BlindsHaveChangedNextOrPrevious);
        }
        private void InitializeBlindset()
        {
            // Handlers are attached before InitializeNewTournament so events it raises already
            // reach this page.
            this.tournament = App.GetApp.Tournament;
            this.BindTournamentEventHandlers();
            this.tournament.InitializeNewTournament();
        }
        private void BindUI()
        {
            // Bindings inside LayoutRoot read from the tournament. The chip list needs a non-null
            // ChipSet, since it is dereferenced here.
            this.LayoutRoot.DataContext = this.tournament;
            this.boxChips.listChips.ItemsSource = this.tournament.ChipSet.ChipsSorted;

            UpdateProgressBarForNewDurations();
        }
        private void UpdateProgressBarForNewDurations()
        {
            // TimerUtils receives the placeholder and the previous bar and returns the bar to
            // keep. Storing it lets the next call work from that one.
            this.progressBarTimeLeft = TimerUtils.UpdateProgressBarForNewDurations(this.progressBarPlaceHolder, this.progressBarTimeLeft, this.tournament);
        }

        private void ShowTimerIsPaused(string pausedMessage)
        {
            // Both start/stop images switch to the play icon, so either button now reads as a
            // start control.
            this.imgStartStop.Source = new BitmapImage(new Uri(@"../images/icons/timer/play.png", UriKind.Relative));
            ToolTipService.SetToolTip(this.imgStartStop, "Start the blind timer");
            this.imgStartStop2.Source = new BitmapImage(new Uri(@"../images/icons/timer/play.png", UriKind.Relative));
            ToolTipService.SetToolTip(this.imgStartStop2, "Start the blind timer");


            this.txtRoundPaused.Text = pausedMessage;
            this.txtPausedSign.Visibility = Visibility.Visible;

            // The restart-blind button appears only when the current blind has run some time and
            // the tournament has not ended. Paused 30 seconds into a level it shows; waiting to
            // start at zero seconds it stays hidden.
            if (tournament.TimeRunningForCurrentBlind.TotalSeconds > 0 && tournament.TourneyStatus != TournamentStatus.Ended)
            {
                this.cmdRestartCurrentBlind.Visibility = Visibility.Visible;
            }
            else
            {
                this.cmdRestartCurrentBlind.Visibility = Visibility.Collapsed;
            }
            SetTimerPausedUIState(true);
        }
        private void ShowTimerIsRunning()
        {
            // Mirrors ShowTimerIsPaused with the pause icon and hides the paused sign, leaving
            // cmdRestartCurrentBlind as it was.
            this.imgStartStop.Source = new BitmapImage(new Uri(@"../images/icons/timer/pause.png", UriKind.Relative));
            ToolTipService.SetToolTip(this.imgStartStop, "Pause the blind timer");
            this.imgStartStop2.Source = new BitmapImage(new Uri(@"../images/icons/timer/pause.png", UriKind.Relative));
            ToolTipService.SetToolTip(this.imgStartStop2, "Pause the blind timer");

            txtPausedSign.Visibility = Visibility.Collapsed;
            SetTimerPausedUIState(false);
        }
        private void SetTimerPausedUIState(bool IsPaused)
        {
            if (IsPaused)
            {
                // Paused and started storyboards run both on this page and in boxTable, so the two
                // change together. Before the tournament has started, the total running time is
                // also set to 0.2 opacity.
                this.StoryBoardTourneyPaused.Begin();
                this.boxTable.StoryBoardTourneyPaused.Begin();
                if (!tournament.IsStarted)
                {
                    this.boxTable.txtTotalRunningTime.Opacity = .2;
                }
            }
            else
            {
                this.StoryBoardTourneyStarted.Begin();
                this.boxTable.StoryBoardTourneyStarted.Begin();
            }
        }
        private void windowProgressBar_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing the window only clears IsVisible on the progress-bar entry in the current
            // theme's box configurations, indexed by casting BoxNumber.ProgressBar to int.
            tournament.CurrentTheme.BoxConfigurations[(int)BoxNumber.ProgressBar].IsVisible = false;
        }
        #endregion
    }
}
