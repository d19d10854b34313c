/*
 * Top-level shell page: the constructor ties full-screen changes to the theme, points ContentFrame
 * at App.GetApp.StartView, warns when isolated storage is off, binds the layout to the app's
 * Tournament, starts the tip timer and counts the load. When the page is Loaded it runs three
 * prompts, for installing, a survey and a like button, each gated by flags and counters read
 * through Settings; all but the survey are delayed through UITimer. Frame navigation updates which
 * link shows as active, and right-clicks on the frame open a context menu bound to the tournament
 * whose handlers install the app or change full screen.
 */
using System.Windows;
using System;
using System.Windows.Controls;
using TourneyManager.Common;
using TourneyManager.Common.Tourney;
using TourneyManager.Common.Converter;
using DevExpress.AgMenu;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Linq;
using System.Windows.Browser;
using System.Windows.Interop;
using System.IO.IsolatedStorage;
using System.Net.NetworkInformation;

namespace TourneyManager
{
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// Set in InitializeScreen; ShowTip, the context menu, the install handler and the
        /// storyboard handlers all read it, so it must be set before any of them run.
        /// </summary>
        Tournament tournament;
        /// <summary>
        /// Delays here are in seconds, and each use multiplies by 1000 for UITimer, so 360 becomes
        /// 360000.
        /// </summary>
        private const int numberOfSecondsToShowTip = 360;
        private const int numberOfSecondsTillInstallNotice = 120;
        /// <summary>
        /// Thresholds are compared with strict greater-than, so a stored RunCounter of 16 or a
        /// TourneyCounter of 6 is the first to bring up the survey.
        /// </summary>
        private const int NumberOfTourneysBeforeFeedbackRequest = 5;
        private const int NumberOfAppLoadsBeforeFeedbackRequest = 15;

        /// <summary>
        /// The like request needs RunCounter above 10 or TourneyCounter above 2, then waits 60
        /// seconds before showing.
        /// </summary>
        private const int numberOfSecondsFacebookLikeRequest = 60;
        private const int NumberOfTourneysBeforeFacebookLikeRequest = 2;
        private const int NumberOfAppLoadsBeforeFacebookLikeRequest = 10;

        public MainPage()
        {
            InitializeComponent();

            // Keeps the theme's IsFullScreen in step with every full-screen change, including the
            // one ResizeAppForOOB queues.
            Application.Current.Host.Content.FullScreenChanged += new EventHandler(Content_FullScreenChanged); 
            ResizeAppForOOB();

            ContentFrame.Source = new Uri(App.GetApp.StartView, UriKind.Relative);

            CheckIsolatedStorageIsAvailable();

            // InitializeScreen sets the tournament field and starts the tip timer here, before the
            // Loaded handler can run the prompts.
            InitializeScreen();
            this.MouseRightButtonDown += new MouseButtonEventHandler(MainPage_MouseRightButtonDown);

            this.Loaded += new RoutedEventHandler(MainPage_Loaded);
            // The survey and like prompts later compare a stored RunCounter against their
            // thresholds.
            Utils.IncrementLoadCounter();
        }

        /// <summary>
        /// Only an app with elevated permissions goes full screen, set to stay so when focus
        /// leaves; the switch is posted to the dispatcher so it runs after the constructor has
        /// finished rather than during it.
        /// </summary>
        private void ResizeAppForOOB()
        {
            if (Application.Current.HasElevatedPermissions)
            {
                Application.Current.Host.Content.FullScreenOptions = FullScreenOptions.StaysFullScreenWhenUnfocused;
                this.Dispatcher.BeginInvoke(new Action(() => { Application.Current.Host.Content.IsFullScreen = true; }));

            }
        }

        /// <summary>
        /// Shows a blocking warning when isolated storage is disabled; construction carries on
        /// either way.
        /// </summary>
        private static void CheckIsolatedStorageIsAvailable()
        {
            if (!IsolatedStorageFile.IsEnabled)
            {
                MessageBox.Show("Local storage in Silverlight is disabled on your computer - many features of PTM will not be available - we highly recommend that you turn it on (there are not many good reasons to have it off). You need to Enable Application Storage in Silverlight on your computer menu - see the FAQ on IxreBex for more help.");
            }
        }

        /// <summary>
        /// The survey, if due, opens at once, while the install and like prompts only set timers
        /// here.
        /// </summary>
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {            
            CheckInstallPrompt();


            AskForSurveyFeedback();
            AskForFacebookLike();
            
        }


        /// <summary>
        /// Waits numberOfSecondsToShowTip and then shows the tip if tips are still enabled; if a
        /// tourney message is up at that moment it reschedules itself for another full wait instead
        /// of covering it, so a message showing at 360 s pushes the tip to 720 s or later.
        /// </summary>
        private void ShowTip()
        {
            if (tournament.CurrentTheme.ShowPTMTips)
            {
                var timeout = numberOfSecondsToShowTip * 1000;

                UITimer.SetTimeout(timeout, () =>
                {
                    // Checked again because the theme setting may have been turned off during the
                    // wait.
                    if (tournament.CurrentTheme.ShowPTMTips)
                    {
                        if (!tournament.ShowTourneyMessage)
                        {
                            UIHelper.ShowAppMessage(SystemMessageType.Tip, "Customize the background by right-clicking on it. Try moving/resizing the Tourney Info box by dragging it!", true, true);
                        }
                        else
                        {
                            ShowTip();
                        }
                    }
                });
            }
 
        }

        /// <summary>
        /// Shown at most once: the asked flag is written only after the popup opens, so with no
        /// network the whole check repeats on the next load.
        /// </summary>
        private void AskForSurveyFeedback()
        {
            if (Settings.Read("FeedbackSurveyBetaAsked", false) == false)
            {
                if (Settings.Read("RunCounter", 0) > NumberOfAppLoadsBeforeFeedbackRequest || Settings.Read("TourneyCounter", 0) > NumberOfTourneysBeforeFeedbackRequest)
                {
                    if (NetworkInterface.GetIsNetworkAvailable())
                    {
                        var surveyPopup = new SurveyPopup();
                        surveyPopup.Show();

                        Settings.Write("FeedbackSurveyBetaAsked", true);
                    }
                }
            }
        }

        /// <summary>
        /// After the delay it shows a tip and reveals FBLikeButton; unlike the survey, the asked
        /// flag is written only when that button is clicked, so the request returns on every
        /// qualifying load until then.
        /// </summary>
        private void AskForFacebookLike()
        {
            if (Settings.Read("FacebookLikeAsked", false) == false)
            {
                if (Settings.Read("RunCounter", 0) > NumberOfAppLoadsBeforeFacebookLikeRequest || Settings.Read("TourneyCounter", 0) > NumberOfTourneysBeforeFacebookLikeRequest)
                {
                    if (NetworkInterface.GetIsNetworkAvailable())
                    {
                        var timeout = numberOfSecondsFacebookLikeRequest * 1000;

                        UITimer.SetTimeout(timeout, () =>
                            {
                                // The network is checked again because it may have dropped during
                                // the wait.
                                if (NetworkInterface.GetIsNetworkAvailable())
                                {
                                    UIHelper.ShowAppMessage(SystemMessageType.Tip, "If you like PTM, click on the button to tell your Facebook friends about us!", true, true);
                                    FBLikeButton.Visibility = Visibility.Visible;
                                }
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Applies only to an uninstalled app running in the browser whose CheckedInstall flag is
        /// unset; after 120 s it checks install state again, since the user may have installed
        /// meanwhile, and then sets the flag either way.
        /// </summary>
        private void CheckInstallPrompt()
        {
            //http://www.silverlightshow.net/items/Out-Of-Browser-features-in-Silverlight-4.aspx
            if (Application.Current.InstallState != InstallState.Installed && Application.Current.IsRunningOutOfBrowser == false)
            {
                if (Settings.Read("CheckedInstall", false) == false)
                {
                    var timeout = numberOfSecondsTillInstallNotice * 1000;

                    UITimer.SetTimeout(timeout, () =>
                    {
                        if (Application.Current.InstallState != InstallState.Installed && Application.Current.IsRunningOutOfBrowser == false)
                        {
                            var installPopup = new InstallPopup();                            
                            installPopup.Show();
                            
                        }
                        // Written only when the timer fires, so leaving the page before then means
                        // the prompt is scheduled again on the next load.
                        Settings.Write("CheckedInstall", true);
                    });                    
                }
                

            }
        }




        /// <summary>
        /// ShowTip is called last because it dereferences tournament, which must already be
        /// assigned.
        /// </summary>
        private void InitializeScreen()
        {
            tournament = App.GetApp.Tournament;            

            this.LayoutRoot.DataContext = tournament;
            StoryboardShowMenu.Begin();

            ShowTip();

        }

        /// <summary>
        /// The not-full-screen flag is cleared on any change, whether entering or leaving full
        /// screen.
        /// </summary>
        void Content_FullScreenChanged(object sender, EventArgs e)
        {
            App.GetApp.Tournament.CurrentTheme.IsFullScreen = Application.Current.Host.Content.IsFullScreen;
            App.GetApp.Tournament.CurrentTheme.IsRunningOnIxreBexAndNotFullScreen = false;
        }

        /// <summary>
        /// Compares each link's NavigateUri with the new URI as strings: exact matches get
        /// ActiveLink and all others InactiveLink, while children that are not hyperlinks or lack a
        /// URI are left unchanged.
        /// </summary>
        private void ContentFrame_Navigated(object sender, NavigationEventArgs e)
        {
            // Navigate to the correct VisualState based on where we're going...
            foreach (UIElement child in LinksStackPanel.Children)
            {
                HyperlinkButton hb = child as HyperlinkButton;
                if (hb != null && hb.NavigateUri != null)
                {
                    if (hb.NavigateUri.ToString().Equals(e.Uri.ToString()))
                        VisualStateManager.GoToState(hb, "ActiveLink", true);
                    else
                        VisualStateManager.GoToState(hb, "InactiveLink", true);
                }
            }
            
        }
        
        private void ContentFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Marking it handled keeps the Frame from rethrowing; the inner exception, where there
            // is one, is shown rather than the navigation wrapper.
            e.Handled = true;
            ChildWindow errorWin = new ErrorWindow(e.Exception.InnerException ?? e.Exception);
            errorWin.Show();
        }

        void MainPage_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        public void DisplayInstalled()
        {
            UIHelper.ShowAppMessage(SystemMessageType.System, "Installation successful - You can close this page and use your local version from now on!", false, false);
        }

        public void DisplayFailed()
        {
            UIHelper.ShowAppMessage(SystemMessageType.System, "Sorry, installation failed - please contact support.", false, false);
        }


        /// <summary>
        /// The popup is rebound to the tournament each time and opened at the pointer position
        /// relative to the root (GetPosition(null)); marking the event handled keeps it from
        /// bubbling to MainPage's own handler and suppresses Silverlight's default menu.
        /// </summary>
        private void ContentFrame_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.menuPopup.DataContext = tournament;
            this.menuPopup.Popup((UIElement)sender, e.GetPosition(null));
            e.Handled = true; 
        }

        private void menuFullScreen_Click(object sender, EventArgs e)
        {
            UIHelper.ResizeScreen();
            
        }
        /// <summary>
        /// CanAppBeInstalled on the theme is cleared only when Install reports success.
        /// </summary>
        private void menuInstall_Click(object sender, EventArgs e)
        {
            if (Application.Current.InstallState != InstallState.Installed)
            {
                bool success = Application.Current.Install();

                if (success)
                {
                    tournament.CurrentTheme.CanAppBeInstalled = false;
                }
            }
        }

        /// <summary>
        /// ResizeScreen is called only for an app without elevated permissions that is not already
        /// full screen; elevated runs went full screen in ResizeAppForOOB.
        /// </summary>
        private void linkTimer_Click(object sender, RoutedEventArgs e)
        {
            if (Application.Current.HasElevatedPermissions == false && Application.Current.Host.Content.IsFullScreen == false)
            {
                UIHelper.ResizeScreen();
            }
        }

        private void txtSystemMessage_LayoutUpdated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Both hide storyboards end by clearing ShowTourneyMessage, which ShowTip checks before it
        /// shows a tip.
        /// </summary>
        private void StoryboardHideTourneyMessageWithClick_Completed(object sender, EventArgs e)
        {
            tournament.ShowTourneyMessage = false;
        }

        private void StoryboardHideTourneyMessage_Completed(object sender, EventArgs e)
        {
            tournament.ShowTourneyMessage = false;
        }

        /// <summary>
        /// Hides the button and stores the asked flag, so AskForFacebookLike skips the request on
        /// later loads.
        /// </summary>
        private void FBLikeButton_Click(object sender, RoutedEventArgs e)
        {
            FBLikeButton.Visibility = Visibility.Collapsed;
            Settings.Write("FacebookLikeAsked", true);

        }

       



    }
}
