/*
 * Observable display settings for a tournament: tip, payout and chip flags, environment flags, a
 * background profiles manager, and the list of box configurations the constructor builds. The
 * getters for out-of-browser, host page, install and full-screen state read the Silverlight
 * runtime live and ignore their backing fields. For those properties, a write matters to readers
 * only through the PropertyChanged event, which makes bindings re-read the live value. The
 * constructor needs App.GetApp to already be the running application.
 */
using System.Collections.ObjectModel;
using TourneyManager.Common;
using System;
using System.Windows.Browser;
using System.Windows;

namespace TourneyManager.Common.Tourney
{
    public class Theme : DataChangedNotify
    {
        private bool showPTMTips;
        private bool isRunningOutOfBrowser;
        private bool isRunningOnIxreBexAndNotFullScreen;
        private bool canAppBeInstalled;
        private bool isFullScreen;
        private bool allowChips;
        private bool allowPayouts;

        public bool TestMode { get; set; }

        /// <summary>
        /// Recomputed on every read; nothing is cached.
        /// </summary>
        public string VersionNumber
        {
            get { return Utils.GetVersionNumber(); }
        }
        public bool ShowPTMTips
        {
            get { return showPTMTips; }
            // Unlike AllowPayouts and AllowChips, this raises PropertyChanged on every set, even
            // when the value does not change.
            set
            {
                showPTMTips = value;
                OnPropertyChanged("ShowPTMTips");
            }
        }

        public bool IsRunningOutOfBrowser
        {
            get { return (Application.Current.IsRunningOutOfBrowser); }
            set
            {
                isRunningOutOfBrowser = value;
                OnPropertyChanged("IsRunningOutOfBrowser");
            }
        }
        public bool IsRunningOnIxreBexAndNotFullScreen
        {
            // The out-of-browser test comes first, so the && short-circuits before HtmlPage is
            // touched in out-of-browser mode. The value is true only in browser, not full screen,
            // and when the page URI contains the given host name.
            get { return (!Application.Current.IsRunningOutOfBrowser && !Application.Current.Host.Content.IsFullScreen && HtmlPage.Document.DocumentUri.AbsoluteUri.Contains("ixrebex.com")); }
            set
            {
                isRunningOnIxreBexAndNotFullScreen = value;
                OnPropertyChanged("IsRunningOnIxreBexAndNotFullScreen");
            }
        }

        public bool CanAppBeInstalled
        {
            // True only while the app is neither installed nor running out of browser.
            get { return Application.Current.InstallState != InstallState.Installed && !Application.Current.IsRunningOutOfBrowser; }
            set
            {
                this.canAppBeInstalled = value;
                OnPropertyChanged("CanAppBeInstalled");
            }
        }

        public bool IsFullScreen
        {
            get { return Application.Current.Host.Content.IsFullScreen; }
            set
            {
                this.isFullScreen = value;
                OnPropertyChanged("IsFullScreen");
            }
        }

        public bool AllowPayouts
        {
            get { return allowPayouts; }
            set
            {
                // Raises PropertyChanged only on an actual change.
                if (allowPayouts != value)
                {
                    allowPayouts = value;
                    OnPropertyChanged("AllowPayouts");
                }
            }
        }

        public bool AllowChips
        {
            get { return allowChips; }
            set
            {
                if (allowChips != value)
                {
                    allowChips = value;
                    OnPropertyChanged("AllowChips");
                }
            }
        }

        public BackgroundProfiles BackgroundProfilesManager { get; set; }


        public ObservableCollection<BoxConfiguration> BoxConfigurations { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Theme"/> class.
        /// </summary>
        public Theme()
        {
            // Created before the boxes because every box takes its CurrentBackgroundProfile from
            // this manager.
            BackgroundProfilesManager = new BackgroundProfiles();
            BoxConfigurations = new ObservableCollection<BoxConfiguration>();

            // Each box is inserted at its own BoxConfigurationIndex, which equals the current
            // count, so list position equals index. Other code addresses boxes by their BoxNumber
            // position, so adding or reordering boxes shifts those lookups.
            BoxConfiguration boxOne = new BoxConfiguration();
            boxOne.BoxConfigurationIndex = (int)BoxNumber.Background;
            boxOne.BoxConfigurationName = "BackgroundConfig";
            boxOne.BackgroundOpacity = 0.5;
            boxOne.BackgroundType = BackgroundType.Image;
            // Reads through App.GetApp, so a Theme built before the App is current would fail
            // here.
            if (App.GetApp.IsRunningOutOfBrowser)
            {
                boxOne.CurrentBackgroundProfile = BackgroundProfilesManager.GetBackgroundProfile(1); //From hard drive
            }
            else
            {
                boxOne.CurrentBackgroundProfile = BackgroundProfilesManager.GetBackgroundProfile(); //From web server.
            }
            // Colors are packed as 0xAARRGGBB, so the leading FF makes every box color fully
            // opaque.
            boxOne.BorderColor = 0xFF808080; // "#FF808080"; //GRAY
            boxOne.BorderThickness = 2;
            boxOne.BackgroundColor = 0xFF0000FF; // "#FF0000FF"; //BLUE
            // Insert throws ArgumentOutOfRangeException if an index exceeds the current count, so
            // the BoxNumber values must keep running 0, 1, 2… in the order the boxes are added
            // here.
            BoxConfigurations.Insert(boxOne.BoxConfigurationIndex, boxOne);

            BoxConfiguration boxTable = new BoxConfiguration();
            boxTable.BoxConfigurationIndex = (int)BoxNumber.Table;
            boxTable.BoxConfigurationName = "TableConfig";
            boxTable.IsVisible = true;
            boxTable.BackgroundOpacity = 0.8;
            boxTable.BackgroundType = BackgroundType.Color;
            boxTable.CurrentBackgroundProfile = BackgroundProfilesManager.GetBackgroundProfile(24);
            boxTable.BorderColor = 0xFF000000; // "#FF000000"; //BLACK
            boxTable.BorderThickness = 20;
            boxTable.BackgroundColor = 0xFF008000; // "#FF008000"; //GREEN
            BoxConfigurations.Insert(boxTable.BoxConfigurationIndex, boxTable);

            BoxConfiguration boxOneConfig = new BoxConfiguration();
            boxOneConfig.BoxConfigurationIndex = (int)BoxNumber.BoxOne;
            boxOneConfig.BoxConfigurationName = "BoxOneConfig";
            boxOneConfig.IsVisible = true;
            boxOneConfig.BackgroundType = BackgroundType.Color;
            boxOneConfig.CurrentBackgroundProfile = BackgroundProfilesManager.GetBackgroundProfile(21);
            boxOneConfig.BorderColor = 0xFF808080; //"#FF808080"; //GRAY
            boxOneConfig.BorderThickness = 2;
            boxOneConfig.BackgroundOpacity = 0.7;
            boxOneConfig.BackgroundColor = 0xFF000000; // "#FF000000"; //BLACK
            BoxConfigurations.Insert(boxOneConfig.BoxConfigurationIndex, boxOneConfig);

            BoxConfiguration boxTwoConfig = new BoxConfiguration();
            boxTwoConfig.BoxConfigurationIndex = (int)BoxNumber.BoxTwo;
            boxTwoConfig.BoxConfigurationName = "BoxTwoConfig";
            boxTwoConfig.IsVisible = true;
            boxTwoConfig.BackgroundType = BackgroundType.Color;
            boxTwoConfig.CurrentBackgroundProfile = BackgroundProfilesManager.GetBackgroundProfile(21);
            boxTwoConfig.BackgroundOpacity = 0.7;
            boxTwoConfig.BackgroundColor = 0xFF000000; // "#FF000000"; //BLACK
            boxTwoConfig.BorderColor = 0xFF808080; // "#FF808080"; //GRAY
            boxTwoConfig.BorderThickness = 2;
            BoxConfigurations.Insert(boxTwoConfig.BoxConfigurationIndex, boxTwoConfig);

            BoxConfiguration blindBoxConfig = new BoxConfiguration();
            blindBoxConfig.BoxConfigurationIndex = (int)BoxNumber.Blinds;
            blindBoxConfig.BoxConfigurationName = "BlindsConfig";
            blindBoxConfig.IsVisible = true;
            blindBoxConfig.BackgroundType = BackgroundType.Color;
            blindBoxConfig.CurrentBackgroundProfile = BackgroundProfilesManager.GetBackgroundProfile(11);
            blindBoxConfig.BackgroundOpacity = 1;
            blindBoxConfig.BorderColor = 0xFF000000; // "#FF000000"; //BLACK
            blindBoxConfig.BorderThickness = 0;
            blindBoxConfig.BackgroundColor = 0xFFFFFFFF; // "#FFFFFFFF"; //WHITE
            BoxConfigurations.Insert(blindBoxConfig.BoxConfigurationIndex, blindBoxConfig);

            BoxConfiguration progressBarConfig = new BoxConfiguration();
            progressBarConfig.BoxConfigurationIndex = (int)BoxNumber.ProgressBar;
            progressBarConfig.BoxConfigurationName = "ProgressBarConfig";
            // The progress bar is the only box set hidden by default.
            progressBarConfig.IsVisible = false;
            progressBarConfig.BackgroundType = BackgroundType.Color;
            progressBarConfig.CurrentBackgroundProfile = BackgroundProfilesManager.GetBackgroundProfile(11);
            progressBarConfig.BackgroundOpacity = 0.9;
            progressBarConfig.BorderColor = 0xFF000000; //"#FF000000"; //BLACK
            progressBarConfig.BorderThickness = 0;
            progressBarConfig.BackgroundColor = 0xFFFFFFFF; // "#FFFFFFFF"; //WHITE
            BoxConfigurations.Insert(progressBarConfig.BoxConfigurationIndex, progressBarConfig);

            // The allowPayouts field already defaults to false, so this set sees no change and
            // raises no event; AllowChips goes from false to true and does raise one.
            AllowPayouts = false;
            AllowChips = true;
            ShowPTMTips = true;
          

        }
    }
}
