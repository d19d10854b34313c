/*
 * Dialog that binds its layout to the app's current Tournament. Each of its three handlers closes
 * it with a false DialogResult. Declining also shows a tip on where to find the survey, and the
 * link handler leaves fullscreen first.
 */
using System.Windows.Controls;
using TourneyManager.Common;
using TourneyManager.Common.Tourney;
using System.Windows;

namespace TourneyManager
{
    public partial class SurveyPopup : ChildWindow
    {
        private Tournament tournament;

        public SurveyPopup()
        {
            InitializeComponent();

            tournament = App.GetApp.Tournament;
            LayoutRoot.DataContext = tournament;
        }

        private void CloseButtonButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void cmdNoThanks_Click(object sender, RoutedEventArgs e)
        {
            UIHelper.ShowAppMessage(TourneyManager.Common.SystemMessageType.Tip, 
                "No problem, you can take the survey at any time on the Setup page -> Feedback tab");
             this.DialogResult = false;
        }

        private void HyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            // ResizeScreen without an argument toggles the mode, so it is called only while
            // fullscreen, which switches it off.
            if (Application.Current.Host.Content.IsFullScreen)
                UIHelper.ResizeScreen();

            this.DialogResult = false;
        }
    }
}
