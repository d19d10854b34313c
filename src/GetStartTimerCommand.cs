/*
 * Command that starts the tourney timer through the setup view model. It is enabled only until the
 * tourney has started.
 */
namespace TourneyManager
{
    public class GetStartTimerCommand : System.Windows.Input.ICommand
    {
        TourneySetupViewModel tourneySetupViewModel;
        public GetStartTimerCommand(TourneySetupViewModel tourneySetupViewModel)
        {
            this.tourneySetupViewModel = tourneySetupViewModel;
        }

        public bool CanExecute(object parameter)
        {
            // The command parameter is ignored, and IsStarted is read again on each query.
            if (tourneySetupViewModel.Tourney.IsStarted) { return false; }
            return true;
        }

        public event System.EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // The view model is both the target and the argument of StartTimer.
            tourneySetupViewModel.StartTimer(tourneySetupViewModel);
        }
    }
}
