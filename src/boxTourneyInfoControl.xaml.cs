/*
 * User control showing tournament info, bound to the shared App Tournament. Its buttons and
 * right-click menu call the Tournament's player, rebuy and add-on methods directly. Closing the
 * window or choosing the menu's close item hides the box by clearing IsVisible on the theme's
 * BoxOne configuration.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.WebAnalytics;
using SilverlightGoogleAnalytics.Enums;
using TourneyManager.Common;
using TourneyManager.Common.Tourney;
using TourneyManager.Timer;

namespace TourneyManager
{
    public partial class boxTourneyInfoControl : UserControl
    {
        private Tournament tournament;

        public boxTourneyInfoControl()
        {
            InitializeComponent();
            // Captured once at construction; if App.Tournament is later replaced, this control
            // keeps the old instance.
            tournament = App.GetApp.Tournament;
            this.boxTourneyInfoLayoutRoot.DataContext = tournament;
        }

        private void boxTourneyPanel_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.menuPopupBoxOne.Popup(sender, e.GetPosition(null));
            this.menuPopupBoxOne.DataContext = this.tournament; //UPDATE THE BINDING FOR THE MENU TO SUCCEED.
        }

        private void cmdAddPlayer_Click(object sender, RoutedEventArgs e)
        {
            this.tournament.AddActivePlayerToTourney();
        }

        private void cmdKnockOutPlayer_Click(object sender, RoutedEventArgs e)
        {
            this.tournament.KnockOutPlayer();

            // The message is shown whatever KnockOutPlayer did.
            UIHelper.ShowAppMessage(SystemMessageType.Players, "Player knocked out of tourney...");
        }

        private void cmdAddRebuy_Click(object sender, RoutedEventArgs e)
        {
            this.tournament.AddRebuy();
        }

        private void cmdDeleteRebuy_Click(object sender, RoutedEventArgs e)
        {
            this.tournament.DeleteRebuy();
        }

        private void cmdAddAddon_Click(object sender, RoutedEventArgs e)
        {
            this.tournament.AddAddon();
        }

        private void cmdDeleteAddOn_Click(object sender, RoutedEventArgs e)
        {
            this.tournament.DeleteAddOn();
        }

        /// <summary>
        /// BoxNumber.BoxOne is the "BoxOneConfig" entry that Theme builds.
        /// </summary>
        private void menuCloseTourneyInfo_Click(object sender, System.EventArgs e)
        {
            //Hook up close button.
            this.tournament.CurrentTheme.BoxConfigurations[(int)BoxNumber.BoxOne].IsVisible = false;
        }

        private void windowTourneyInfo_Closing(object sender, CancelEventArgs e)
        {
            // The close is not cancelled; instead the theme's box configuration is marked hidden,
            // the same as the menu close item.
            this.tournament.CurrentTheme.BoxConfigurations[(int)BoxNumber.BoxOne].IsVisible = false;
        }
    }
}
