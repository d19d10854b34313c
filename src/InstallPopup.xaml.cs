/*
 * Child window offering to install the app. Yes calls Install() unless the app is already
 * installed; No, an install that does not start, or an already-installed app closes the window
 * with DialogResult false.
 */
using System.Windows;
using System.Windows.Controls;
using TourneyManager.Common;
using Microsoft.WebAnalytics;
using SilverlightGoogleAnalytics.Enums;

namespace TourneyManager
{
    public partial class InstallPopup : ChildWindow
    {
        public InstallPopup()
        {
            InitializeComponent();
        }

        private void cmdYes_Click(object sender, RoutedEventArgs e)
        {
            if (Application.Current.InstallState != InstallState.Installed)
            {
                // When Install() returns true, the buttons are hidden and a progress message is
                // shown, and the window closes itself after 3000 ms.
                if (Application.Current.Install())
                {
                    panButtons.Visibility = Visibility.Collapsed;
                    txtInstall.Text = "Installing onto your computer - please wait...";

                    UITimer.SetTimeout(3000, () =>
                        {
                            this.DialogResult = false;
                        });
                }
                else
                {
                    this.DialogResult = false;
                }
            }
            else
            {
                this.DialogResult = false;
            }
        }

        private void cmdNo_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
