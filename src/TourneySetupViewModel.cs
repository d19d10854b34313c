using System;
using System.Windows.Input;
using System.Windows.Navigation;
using TourneyManager.Common;
using TourneyManager.Common.Tourney;

namespace TourneyManager
{
    /// <summary>
    /// The setup page's data: the app's tournament, and the command that starts its clock.
    /// </summary>
    public class TourneySetupViewModel : ViewModelBase
    {
        /// <summary>
        /// Works on the app's tournament, so App.Tournament must exist first.
        /// </summary>
        public TourneySetupViewModel()
        {
            this.Tourney = App.GetApp.Tournament;
            this.StartTimerCommand = new GetStartTimerCommand(this);
        }

        public Tournament Tourney { get; set; }

        public ICommand StartTimerCommand { get; private set; }

        /// <summary>
        /// Opens the timer page and starts the clock once the page is shown. The timer page
        /// resets the tourney when it is built, so the clock can only start after navigation.
        /// </summary>
        public void StartTimer(TourneySetupViewModel tourneySetupViewModel)
        {
            MainPage mainPage = (MainPage)App.GetApp.RootVisual;
            NavigatedEventHandler timerViewShown = null;
            timerViewShown = (sender, e) =>
            {
                // Runs for this navigation only.
                mainPage.ContentFrame.Navigated -= timerViewShown;
                tourneySetupViewModel.Tourney.StartStopTimerBlind();
            };
            mainPage.ContentFrame.Navigated += timerViewShown;
            mainPage.ContentFrame.Navigate(new Uri("/TimerView", UriKind.Relative));
        }
    }
}
