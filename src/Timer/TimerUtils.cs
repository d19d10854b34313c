using System.Windows.Controls;
using System.Windows.Data;
using TourneyManager.Common;
using TourneyManager.Common.Tourney;

namespace TourneyManager.Timer
{
    /// <summary>
    /// Class TimerUtils.
    /// </summary>
    public class TimerUtils
    {
        /// <summary>
        /// Since the Progress bar is very temperamental ... we delete it and recreate when the tournament
        /// BlindDurations change.
        /// </summary>
        /// <param name="progressBarPlaceHolder">The progress bar place holder.</param>
        /// <param name="progressBarTimeLeft">The progress bar time left.</param>
        /// <param name="tournament">The tournament.</param>
        /// <returns>ProgressBar.</returns>
        public static ProgressBar UpdateProgressBarForNewDurations(Panel progressBarPlaceHolder, ProgressBar progressBarTimeLeft, Tournament tournament)
        {
            // A bar is built only when none exists yet or the current blind's duration differs
            // from the bar's Maximum. With equal durations the existing bar is reused.
            if (progressBarTimeLeft == null ||
                progressBarTimeLeft.Maximum != tournament.BlindSet.CurrentBlind.BlindDuration.TotalSeconds)
            {
                progressBarTimeLeft = new ProgressBar();
                // The size is copied once from the placeholder, and later resizes of the
                // placeholder are not followed.
                progressBarTimeLeft.Height = progressBarPlaceHolder.Height;
                progressBarTimeLeft.Width = progressBarPlaceHolder.Width;
                progressBarTimeLeft.Minimum = 0;
                progressBarTimeLeft.DataContext = tournament;
                Binding maxTimeBinding = new Binding("BlindSet.CurrentBlind.BlindDuration.TotalSeconds");
                progressBarTimeLeft.SetBinding(ProgressBar.MaximumProperty, maxTimeBinding);

                Binding valueTimebinding = new Binding("TimeLeftInCurrentBlind.TotalSeconds");
                progressBarTimeLeft.SetBinding(ProgressBar.ValueProperty, valueTimebinding);
                // Clearing first leaves exactly one bar in the placeholder, and the previous bar
                // is dropped.
                progressBarPlaceHolder.Children.Clear();
                progressBarPlaceHolder.Children.Add(progressBarTimeLeft);
            }

            // Callers must keep the returned bar and pass it back next time, or a new bar is built
            // on every call.
            return progressBarTimeLeft;
        }

    }
}
