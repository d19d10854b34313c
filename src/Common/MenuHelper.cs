using System.Windows;
using System.Windows.Controls;
using TourneyManager.Common.Tourney;

namespace TourneyManager.Common
{
    public class MenuHelper
    {
        #region SHOW/HIDE Menu options OOB/APP INSTALL

        /// <summary>
        /// Shows and Hides menuitems if the app is Installed and running OOB
        /// </summary>
        /// <param name="menuItem"></param>
        public static void SetMenuItemAppInstallAndOOBState(UIElement menuItem)
        {
            // The item is visible only when the app is installed and also running out of browser.
            // An installed copy opened in the browser hides it.
            if (Application.Current.InstallState == InstallState.Installed && 
                Application.Current.IsRunningOutOfBrowser)
                menuItem.Visibility = System.Windows.Visibility.Visible;
            else
                menuItem.Visibility = System.Windows.Visibility.Collapsed;
        }
        #endregion

    }
}
