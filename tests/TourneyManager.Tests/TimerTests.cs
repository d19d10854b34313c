/*
 * Tests the running clock on the timer page through an AppRun session. Each test opens the page
 * and dismisses its prompt, then starts the timer. Some tests jump close to a level's end with
 * LeaveInLevel and then wait just over a second. They check the sounds printed, the tourney
 * message and status, the level number, the time-left colour and the progress bar. Muting,
 * pausing, ending, restarting and leaving the page are also covered.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TourneyManager.Common;
using Xunit;

namespace TourneyManager.Tests
{
    public class TimerTests
    {
        private static AppRun StartOnTimer()
        {
            AppRun run = AppRun.Start("startView=/TimerView");
            // The timer page shows a prompt at start, and it must be dismissed before the clock
            // controls can be clicked.
            run.Do("click cmdNotNow");
            return run;
        }

        /// <summary>Moves the level's start back so that this much time is left in it.</summary>
        private static void LeaveInLevel(AppRun run, double seconds)
        {
            // The full length of the current level, used to move its start back.
            TimeSpan duration = run.Tourney.BlindSet.CurrentBlind.BlindDuration;
            // Time left is the duration minus the time run since the start, with paused time not
            // counted. For example, with a 20-minute level, 61 seconds and no pause, the start
            // becomes now minus 19:59, leaving 61 seconds.
            run.Tourney.BlindTimeStarted = DateTime.UtcNow - duration + TimeSpan.FromSeconds(seconds) + run.Tourney.TotalTimePausedForCurrentBlind;
        }

        /// <summary>
        /// The cast assumes the time-left text is painted with a single solid brush.
        /// </summary>
        private static Color Colour(AppRun run) => ((SolidColorBrush)run.Find<TextBlock>("txtTimeLeft").Foreground).Color;

        [Fact]
        public void StartCountsDownAndPauseStopsTheLevelClock()
        {
            AppRun run = StartOnTimer();

            // The wait lets the clock tick, so neither the level time nor the total running time
            // still shows zero.
            string printed = run.Do("click cmdStartTimer", "wait 1.2", "show");
            Assert.Contains("[Sound] sounds/TimerStarted.mp3", printed);
            Assert.Contains("Tourney started! You should have 5,000 of starting chips (20 x White, 15 x Red, 6 x Green)", printed);
            Assert.DoesNotContain("txtTimeLeft: 20:00", printed);
            Assert.DoesNotContain("txtTotalRunningTime: 00:00", printed);
            Assert.Equal(Colors.White, Colour(run));

            // Tab on the page switches between paused and running.
            printed = run.Do("key page Tab", "wait 1.5", "show");
            Assert.Contains("txtRoundPaused: Level 1 Paused", printed);
            Assert.Equal(Visibility.Visible, run.Find<FrameworkElement>("txtPausedSign").Visibility);
            Assert.Equal(TournamentStatus.Paused, run.Tourney.TourneyStatus);

            run.Do("key page Tab");
            // The 1.5-second wait while paused must be counted as paused time.
            Assert.True(run.Tourney.TotalTimePausedForCurrentBlind >= TimeSpan.FromSeconds(1));
            // Paused time is left out of the level clock, so only the roughly 1.2 seconds of
            // running time has been used.
            Assert.True(run.Tourney.TimeLeftInCurrentBlind > TimeSpan.FromMinutes(20) - TimeSpan.FromSeconds(3));
            Assert.DoesNotContain("Level 1 Paused", run.Show());
        }

        [Fact]
        public void NextAndPreviousChangeTheLevelAndRestartLevelResetsItsClock()
        {
            AppRun run = StartOnTimer();
            run.Do("click cmdStartTimer", "wait 1.2");

            run.Do("click cmdNextBlind");
            var blinds = run.Tourney.BlindSet;
            // Level 2 is 50/100, and the next level's small blind is 75. Changing level resets the
            // clock to the full 20 minutes.
            Assert.Equal((2, 50m, 100m, 75m), (blinds.LevelNumber, blinds.CurrentBlind.SmallBlind, blinds.CurrentBlind.BigBlind, blinds.UpcomingBlind.SmallBlind));
            Assert.Equal(TimeSpan.FromMinutes(20), run.Tourney.TimeLeftInCurrentBlind);

            // Going back twice from level 2 stops at level 1.
            run.Do("click cmdPreviousBlind", "click cmdPreviousBlind");
            Assert.Equal(1, blinds.LevelNumber);

            // The restart button shows once the level has run for a while and been paused.
            // Restarting refills the clock and hides the button again.
            run.Do("wait 1.2", "key page Tab");
            Assert.Equal(Visibility.Visible, run.Find<Button>("cmdRestartCurrentBlind").Visibility);
            run.Do("click cmdRestartCurrentBlind");
            Assert.Equal(TimeSpan.FromMinutes(20), run.Tourney.TimeLeftInCurrentBlind);
            Assert.Equal(Visibility.Collapsed, run.Find<Button>("cmdRestartCurrentBlind").Visibility);
        }

        [Fact]
        public void WhenALevelRunsOutTheWarningsComeAndTheNextLevelStarts()
        {
            AppRun run = StartOnTimer();
            run.Do("click cmdStartTimer");

            // With 61 seconds left, a 1.3-second wait crosses the one-minute mark, which brings
            // the warning sound, the message and a light grey time.
            LeaveInLevel(run, 61);
            string printed = run.Do("wait 1.3");
            Assert.Contains("[Sound] sounds/OneMinuteBlindWarning.mp3", printed);
            Assert.Equal("One minute of the current blinds left...", run.Tourney.TourneyMessage);
            Assert.Equal(Colors.LightGray, Colour(run));

            LeaveInLevel(run, 11);
            printed = run.Do("wait 1.3");
            Assert.Contains("[Sound] sounds/TenSecondBlindWarning.mp3", printed);
            Assert.Equal("10 seconds of the current blinds left...", run.Tourney.TourneyMessage);
            Assert.Equal(Colors.DarkGray, Colour(run));

            // Crossing zero moves play to level 2 and the tourney keeps running.
            LeaveInLevel(run, 1);
            printed = run.Do("wait 1.3");
            Assert.Contains("[Sound] sounds/NextLevel.mp3", printed);
            Assert.Equal("Blinds have gone up to 50 and 100...", run.Tourney.TourneyMessage);
            Assert.Equal(2, run.Tourney.BlindSet.LevelNumber);
            Assert.Equal(TournamentStatus.Running, run.Tourney.TourneyStatus);
        }

        [Fact]
        public void TheLastLevelIsAnnouncedAndWhenItRunsOutTheGameIsOver()
        {
            AppRun run = StartOnTimer();
            run.Do("click cmdStartTimer");
            // Clicks next until no level follows the current one, which brings the last-blinds
            // message.
            while (run.Tourney.BlindSet.UpcomingBlind != null) { run.Do("click cmdNextBlind"); }
            Assert.Equal("These are the last blinds in this tournament...", run.Tourney.TourneyMessage);

            LeaveInLevel(run, 1);
            string printed = run.Do("wait 1.3");

            Assert.Contains("[Sound] sounds/TournamentEnded.mp3", printed);
            Assert.Equal("Game over...", run.Tourney.TourneyMessage);
            Assert.Equal(TournamentStatus.Ended, run.Tourney.TourneyStatus);
            Assert.Equal(Visibility.Collapsed, run.Find<Button>("cmdStartTimer").Visibility);
            Assert.Equal(Visibility.Collapsed, run.Find<FrameworkElement>("windowRemote").Visibility);
        }

        [Fact]
        public void EndAsksFirstAndRestartPutsTheTourneyBackToLevelOne()
        {
            AppRun run = StartOnTimer();
            run.Do("click cmdStartTimer", "click cmdNextBlind");

            // The cancel answer is queued before the click, so the confirmation box is turned down
            // and the tourney keeps running.
            Assert.Contains("[MessageBox] End this Tournament", run.Do("answer cancel", "click cmdEndTournament"));
            Assert.Equal(TournamentStatus.Running, run.Tourney.TourneyStatus);
            // With no answer queued, the confirmation goes through and the tourney ends.
            run.Do("click cmdEndTournament");
            Assert.Equal(TournamentStatus.Ended, run.Tourney.TourneyStatus);

            run.Do("click cmdRestartTournament");
            Assert.Equal(TournamentStatus.NotStarted, run.Tourney.TourneyStatus);
            Assert.Equal(1, run.Tourney.BlindSet.LevelNumber);
            Assert.Contains("txtRoundPaused: Waiting to Start...", run.Show());
            Assert.Equal(Visibility.Visible, run.Find<Button>("cmdStartTimer").Visibility);

            run.Do("click cmdStartTimer");
            LeaveInLevel(run, 1);
            // Exactly one level-change sound must play after a restart, so no second clock is left
            // running.
            Assert.Single(run.Do("wait 1.3").Split('\n'), line => line == "[Sound] sounds/NextLevel.mp3");
        }

        [Fact]
        public void MutedEventsPlayNoSoundAndTheClockSurvivesLeavingThePage()
        {
            AppRun run = StartOnTimer();
            // Muting before the start should silence every later event.
            run.Do("click menuSoundMute");

            // The clock must keep counting while another page is shown.
            string printed = run.Do("click cmdStartTimer", "click linkChips", "wait 1.2", "click linkTimer");

            Assert.DoesNotContain("[Sound]", printed);
            Assert.True(run.Tourney.IsStarted);
            Assert.Equal(TournamentStatus.Running, run.Tourney.TourneyStatus);
            Assert.True(run.Tourney.TimeLeftInCurrentBlind < TimeSpan.FromMinutes(20));
        }

        [Fact]
        public void TheProgressBarFollowsTheTimeLeftAndIsRebuiltForABreak()
        {
            AppRun run = StartOnTimer();
            run.Do("click cmdStartTimer");
            // The bar is the only child of its placeholder, and its maximum is the level length in
            // seconds (20 min = 1200).
            var bar = (ProgressBar)run.Find<StackPanel>("progressBarPlaceHolder").Children.Single();
            Assert.Equal(1200, bar.Maximum);

            run.Do("wait 1.2");
            Assert.True(bar.Value < 1200);

            // Moves to the level just before the first break, then lets that level run out.
            while (!run.Tourney.BlindSet.UpcomingBlind.IsBreak) { run.Do("click cmdNextBlind"); }
            LeaveInLevel(run, 1);
            run.Do("wait 1.3");
            Assert.Equal("Time for a break...", run.Tourney.TourneyMessage);
            var breakBar = (ProgressBar)run.Find<StackPanel>("progressBarPlaceHolder").Children.Single();
            // The break gets a new bar with its own maximum of 600 seconds, so the old bar has
            // been replaced.
            Assert.NotSame(bar, breakBar);
            Assert.Equal(600, breakBar.Maximum);
        }
    }
}
