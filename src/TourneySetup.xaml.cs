/*
 * Setup page that, when constructed, loads a survey into the webSurvey browser if a network is
 * available and the app runs out of browser, and when Loaded attaches the full-screen keyboard
 * warning to its layout root. Its handlers change full screen, show a long message, store the like
 * flag and open the privacy statement popup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Net.NetworkInformation;
using TourneyManager.Common;

namespace TourneyManager
{
    public partial class TourneySetup : Page
    {
        public TourneySetup()
        {
            InitializeComponent();

            InitializeScreen();

            this.Loaded += new RoutedEventHandler(TourneySetup_Loaded);
        }

        void TourneySetup_Loaded(object sender, RoutedEventArgs e)
        {
            // hack, sets context menu handler for intercepting keyboard input while in fullscreen
            UIHelper uiHelper = new UIHelper();
            uiHelper.SetupFullscreenKeyboardWarning(this.LayoutRoot);
        }



        private void InitializeScreen()
        {
            PrepareSurvey();
        }

        /// <summary>
        /// Silverlight's WebBrowser renders only in out-of-browser apps; in the browser with a
        /// network the control keeps its visibility but gets no content, and only with no network
        /// is it collapsed.
        /// </summary>
        private void PrepareSurvey()
        {
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                if (Application.Current.IsRunningOutOfBrowser) //Running local version
                {
                    var html = "http://polldaddy.com/s/SURVEY_ID?iframe=1";
                    // The survey page is wrapped in an iframe that fills the browser width and is
                    // loaded as an HTML string.
                    webSurvey.NavigateToString("<html><body><iframe src='" + html + "' style='width:100%;height:97%;' /></body></html>");
                }
            }
            else
            {
                webSurvey.Visibility = Visibility.Collapsed;
            }
        }

        
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {

        }

        /// <summary>
        /// ResizeScreen is called only while the app is full screen.
        /// </summary>
        private void HyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            if (Application.Current.Host.Content.IsFullScreen)
                UIHelper.ResizeScreen();
        }

        /// <summary>
        /// Builds one long message from five copies of the same sentence and shows it as a Timer
        /// message.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var testMessage = "Thanks for using IxreBex Tourney Manager - please send us your feedback so we can improve it!";
            testMessage += "Thanks for using IxreBex Tourney Manager - please send us your feedback so we can improve it!";
            testMessage += "Thanks for using IxreBex Tourney Manager - please send us your feedback so we can improve it!";
            testMessage += "Thanks for using IxreBex Tourney Manager - please send us your feedback so we can improve it!";
            testMessage += "Thanks for using IxreBex Tourney Manager - please send us your feedback so we can improve it! ";

            UIHelper.ShowAppMessage(SystemMessageType.Timer, testMessage);
        }

        /// <summary>
        /// Writes the same asked flag that MainPage checks, so the like request stops appearing on
        /// later loads.
        /// </summary>
        private void FBLikeButton_Click(object sender, RoutedEventArgs e)
        {
            Settings.Write("FacebookLikeAsked", true);
        }

        private void linkPrivacyStatement_Click(object sender, RoutedEventArgs e)
        {
            var privacyStatementPopup = new PrivacyStatementPopup();
            privacyStatementPopup.Show();
        }
    }
}
