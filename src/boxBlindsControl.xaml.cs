/*
 * Code-behind for the blinds box. It takes the shared Tournament from the app and opens a
 * right-click menu bound to it. It hides the box by clearing the Blinds entry's IsVisible in the
 * current theme when its window closes or its close menu item is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using TourneyManager.Common.Tourney;
using System.ComponentModel;
using TourneyManager.Common;

namespace TourneyManager
{
    public partial class boxBlindsControl : UserControl
    {
        #region Private Members
        private Tournament tournament;
        #endregion
        #region Public Methods


        public boxBlindsControl()
        {
            InitializeComponent();
            this.tournament = App.GetApp.Tournament;
        }

        private void boxBlinds_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The menu opens at the mouse position relative to the app root, since
            // GetPosition(null) is used; its data context is then set to the tournament.
            menuPopupBlinds.Popup((UIElement)sender, e.GetPosition(null));
            this.menuPopupBlinds.DataContext = tournament;
        }
        private void windowBlinds_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.CloseBox();
        }
        private void menuCloseBlinds_Click(object sender, EventArgs e)
        {
            this.CloseBox();
        }
        private void CloseBox()
        {
            this.tournament.CurrentTheme.BoxConfigurations[(int)BoxNumber.Blinds].IsVisible = false ;
        }
        #endregion

    }
}
