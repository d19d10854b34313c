/*
 * Application class for the tournament app, holding app-wide state (the current Tournament,
 * analytics, color utilities, start view, test and sound flags) that other classes read through
 * GetApp. The constructor hooks the Startup, Exit and UnhandledException handlers, then runs
 * InitializeApp before InitializeComponent. Startup builds the Tournament, applies the testMode
 * and startView init parameters, starts an update check when out of browser, and only then
 * installs MainPage as the root visual. Unhandled exceptions outside a debugger are marked handled
 * and rethrown into the hosting page as a JavaScript error.
 */
using System;
using System.Windows;
using TourneyManager.Common;
using TourneyManager.Common.GoogleAnalytics;
using TourneyManager.Common.Tourney;
using System.Windows.Controls;
using System.Windows.Browser;
using SilverlightGoogleAnalytics.Enums;


namespace TourneyManager
{
    public partial class App : Application
    {
        public Tournament Tournament { get; set; }
        public ApplicationAnalytics AppAnalytics { get; set; }
        public ColorUtilities ColorUtils { get; set; }
        public string StartView { get; set; }
        public bool TestMode { get; set; }

        public bool SoundOn { get; set; }

        /// <summary>
        /// Casts Application.Current, so it only works once this App instance is the running
        /// application; Theme, ColorComboControl and boxTourneyInfoControl all depend on it.
        /// </summary>
        public static App GetApp
        {
            get { return (App)Application.Current; }
        }

        #region Startup Steps
        public App()
        {
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;
            // InitializeApp runs first so ColorUtils, AppAnalytics and the flags are set before
            // App.xaml's content is loaded.
            InitializeApp();
            InitializeComponent();
        }

        private void InitializeTournament()
        {
            Tournament = new Tournament();
            // Defaults or last-used settings are applied before the new tournament is initialized,
            // so initialization works from those values.
            Tournament.SetTourneyDefaultsOrLoadLastUsed();
            Tournament.InitializeNewTournament();
        }

        private void InitializeApp()
        {
            TestMode = false;
            SoundOn = true;

            this.InstallStateChanged += Application_InstallStateChanged;
            AppAnalytics = new ApplicationAnalytics();

            //Settings controlling current view (insert things into as app grows!)
			Settings.Write<bool>("FullscreenTypingWarningShownThisSession", false);
          
            ColorUtils = new ColorUtilities(false);
        }

        private void UpgradeIfNewVersion()
        {
            //Check to see if we have up-to-date version.
            if (Application.Current.IsRunningOutOfBrowser && Settings.Read<bool>("CheckForUpdatesOnStart", true))
            {
                // The completion handler is attached before the async call starts, so the result
                // cannot be missed.
                Application.Current.CheckAndDownloadUpdateCompleted += Application_CheckAndDownloadUpdateCompleted;
                Application.Current.CheckAndDownloadUpdateAsync();
            }
        }


        // This code will be called when the CheckAndDownloadUpdateAsync completes.
        private void Application_CheckAndDownloadUpdateCompleted(object sender, CheckAndDownloadUpdateCompletedEventArgs e)
        {
            if (e.UpdateAvailable)
            {
                Utils.TrackAppAction(TrackingCategories.PTMSetup, TrackingActions.UpgradedToNewVersion);
                UpgradePopup upgradePopup = new UpgradePopup();
                upgradePopup.Show();
            }
            else if (e.Error != null)
            {
                // Only a runtime-version mismatch is reported to the user; any other update error
                // is ignored.
                if (e.Error is PlatformNotSupportedException)
                {

                    MessageBox.Show("There is a newer version available, but it requires a new version of Silverlight. Please visit http://silverlight.net to upgrade.",
                        "New Version", MessageBoxButton.OK);
                }
            }
        }
        #endregion

        #region Events
        private void Application_InstallStateChanged(object sender, EventArgs e)
        {
            // If RootVisual is not yet a MainPage, the install-state change is ignored.
            MainPage mainPage = this.RootVisual as MainPage;
            if (mainPage != null)
            {
                if (this.InstallState == InstallState.Failed)
                {
                    mainPage.DisplayFailed();
                    Utils.TrackAppAction(TrackingCategories.PTMSetup, TrackingActions.InstalledFromWebFailed);
                }
                else if (this.InstallState == InstallState.Installed)
                {
                    mainPage.DisplayInstalled();
                    // Theme's CanAppBeInstalled getter recomputes from InstallState, so this
                    // assignment affects reads only by raising PropertyChanged for bound controls.
                    Tournament.CurrentTheme.CanAppBeInstalled = false;
                    Utils.TrackAppAction(TrackingCategories.PTMSetup, TrackingActions.InstalledFromWeb);
                }
            }
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            InitializeTournament();
            if (e.InitParams.ContainsKey("testMode"))
            {
                // Convert.ToBoolean accepts only "true" or "false" (any case); other text throws
                // FormatException.
                TestMode = Convert.ToBoolean(e.InitParams["testMode"]);
            }

            // Must follow InitializeTournament, because the theme belongs to the tournament
            // created there.
            Tournament.CurrentTheme.TestMode = GetApp.TestMode;

            //Check if we should start with a different view.
            StartView = "/TourneySetup";
            if (e.InitParams.ContainsKey("startView"))
            {
                StartView = e.InitParams["startView"].ToString();
            }

            UpgradeIfNewVersion();


            // Set last so StartView, TestMode and the update check are all in place before
            // MainPage is constructed.
            this.RootVisual = new MainPage();
        }

        private void Application_Exit(object sender, EventArgs e)
        {
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // With a debugger attached, the exception is left unhandled so the debugger breaks on
            // it.
            if (!System.Diagnostics.Debugger.IsAttached)
            {
                e.Handled = true;
                 Deployment.Current.Dispatcher.BeginInvoke(() => ReportErrorToDOM(e));
            }
        }

        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            try
            {
                //Track that we had an unhandled error.
                Utils.TrackAppAction(TrackingCategories.PTMSetup, TrackingActions.UnhandledErrorOccured);
                string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Makes the text fit inside a double-quoted JavaScript string. Backslashes are
                // doubled first so the \n escapes added later are not doubled, and "\r\n" is
                // replaced before "\r" and "\n" so a Windows line break yields one \n instead of
                // two. Example: a"b followed by CR LF and c becomes a'b\nc.
                errorMsg = errorMsg.Replace(@"\", @"\\").Replace('"', '\'').Replace("\r\n", @"\n").Replace("\r", @"\n").Replace("\n", @"\n");
                // Any failure while tracking or evaluating is swallowed, so the error report
                // cannot raise another unhandled exception.
                System.Windows.Browser.HtmlPage.Window.Eval("throw new Error(\"Sorry, something unexpected happened in PTM. Please try again and contact support@ixrebex.com if it keeps happening). " + errorMsg + "\");");
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
