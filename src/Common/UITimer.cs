using System;
using System.Windows.Threading;

namespace TourneyManager.Common
{
    /// <summary>
    /// Runs code later on the UI thread, like the browser's setTimeout.
    /// </summary>
    public static class UITimer
    {
        /// <summary>
        /// Runs the action once, on the UI thread, after the given number of milliseconds.
        /// </summary>
        public static void SetTimeout(int milliseconds, Action action)
        {
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(milliseconds);
            timer.Tick += (sender, e) =>
            {
                // Stopped first, so the action runs only once.
                timer.Stop();
                action();
            };
            timer.Start();
        }
    }
}
