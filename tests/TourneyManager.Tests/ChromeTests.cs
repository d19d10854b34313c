/*
 * Covers the app's surrounding chrome: fullscreen switching from the menus and the timer page,
 * hiding and showing the main menu, and sound. It also covers installing, update checks when out
 * of the browser, and timed prompts for install, tips, the survey and the like button. Several
 * prompts depend on counters and flags kept in Settings. Those tests write a counter after a fresh
 * Start, then use Restart, which keeps the store, to reach a given start. Timed prompts are
 * checked with Skip just before and just after their moment.
 */
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using DevExpress.AgMenu;
using TourneyManager.Common;
using Xunit;

namespace TourneyManager.Tests
{
    public class ChromeTests
    {
        /// <summary>
        /// Reads fullscreen from the running platform host rather than the app's theme flag, so the
        /// two can be compared.
        /// </summary>
        private static bool FullScreen(AppRun run) => Application.Current.Host.Content.IsFullScreen;

        /// <summary>
        /// A popup counts as open while the host lists a window of that type.
        /// </summary>
        private static bool IsOpen<T>(AppRun run) => run.Host.Windows.OfType<T>().Any();

        [Fact]
        public void FullscreenTogglesFromTheMenusAndTheMenuItemsFollow()
        {
            AppRun run = AppRun.Start("startView=/ChipCalculatorView");
            Assert.Equal("Resize to Fullscreen", run.Find<AgMenuItem>("menuFullScreen").Header);

            // The right-click menu's item switches to fullscreen, and the theme flag and both menu
            // items' headers follow it.
            run.Do("rightclick ContentFrame", "click menuMainFullScreen");
            Assert.True(FullScreen(run) && run.Tourney.CurrentTheme.IsFullScreen);
            Assert.Equal("Exit Fullscreen", run.Find<AgMenuItem>("menuFullScreen").Header);
            Assert.Equal("Exit Fullscreen", run.Find<MenuItem>("menuPopupFullScreen").Header);

            // Moving to the timer page keeps fullscreen, and the fullscreen offer popup is not
            // opened because the screen is already full.
            run.Do("click linkTimer");
            Assert.True(FullScreen(run));
            Assert.False(IsOpen<FullScreenPopup>(run));
            Assert.Equal("Exit Fullscreen", run.Find<AgMenuItem>("menuFullScreen").Header);

            run.Do("click menuFullScreen", "click linkChips", "click linkTimer");
            Assert.True(FullScreen(run));
        }

        [Fact]
        public void APageLeftNoLongerFollowsTheScreenAndAResizeKeepsTheAskedMode()
        {
            AppRun run = AppRun.Start("startView=/PayoutView");
            var blindsItem = run.Find<AgMenuItem>("menuFullScreen");
            // Each page's menu item is held after the page is left, so its header can be checked
            // later.
            run.Do("click linkChips");
            var chipsItem = run.Find<AgMenuItem>("menuFullScreen");

            run.Do("click linkSetup", "rightclick ContentFrame", "click menuMainFullScreen");
            Assert.True(FullScreen(run));
            // Items on pages already left keep the windowed header, because those pages no longer
            // follow screen changes.
            Assert.Equal(("Resize to Fullscreen", "Resize to Fullscreen"), (blindsItem.Header, chipsItem.Header));

            // A resize asking for fullscreen while the screen is already fullscreen keeps it on.
            UIHelper.ResizeScreen(true);
            Assert.True(FullScreen(run));
        }

        [Fact]
        public void TheTimerPageOffersFullscreenWhenWindowed()
        {
            AppRun run = AppRun.Start("startView=/TimerView");

            // Opening the timer page in a window brings up the fullscreen offer. Its button goes
            // fullscreen and closes the offer.
            Assert.True(IsOpen<FullScreenPopup>(run));
            run.Do("click cmdFullScreen");
            Assert.True(FullScreen(run));
            Assert.False(IsOpen<FullScreenPopup>(run));
        }

        [Fact]
        public void HideMenuShowsTheTipAndTheRightClickMenuShowsItAgain()
        {
            AppRun run = AppRun.Start("startView=/PayoutView");

            // Hiding the menu collapses it, points the user to the right-click menu in a tip and
            // flips the popup item's header.
            run.Do("click menuHideMenu");
            Assert.Equal(Visibility.Collapsed, run.Find<AgMenu>("menuMain").Visibility);
            Assert.Contains("right-clicking", run.Tourney.TourneyMessage, System.StringComparison.OrdinalIgnoreCase);
            Assert.Equal("Show the Main Menu", run.Find<MenuItem>("menuPopupShowMenu").Header);

            run.Do("click menuPopupShowMenu");
            Assert.Equal(Visibility.Visible, run.Find<AgMenu>("menuMain").Visibility);
            Assert.Equal("Hide the Main Menu", run.Find<MenuItem>("menuPopupShowMenu").Header);

            run.Do("click menuSoundMute");
            Assert.False(run.App.SoundOn);
        }

        [Fact]
        public void InstallFromTheMenuAsksAndOnOkInstalls()
        {
            AppRun run = AppRun.Start("startView=/PayoutView");

            // Cancelling the install question leaves the app not installed and still installable.
            // The next click, with no cancel, installs, posts the success message and hides the
            // menu item.
            run.Do("answer cancel", "click menuInstall");
            Assert.Equal(InstallState.NotInstalled, Application.Current.InstallState);
            Assert.True(run.Tourney.CurrentTheme.CanAppBeInstalled);

            string printed = run.Do("click menuInstall");
            Assert.Contains("[Install]", printed);
            Assert.Equal(InstallState.Installed, Application.Current.InstallState);
            Assert.Contains("Installation successful", run.Tourney.TourneyMessage);
            Assert.False(run.Tourney.CurrentTheme.CanAppBeInstalled);
            Assert.Equal(Visibility.Collapsed, run.Find<AgMenuItem>("menuInstall").Visibility);
        }

        [Fact]
        public void TheInstallPromptComesOnceTwoMinutesIntoABrowserStart()
        {
            AppRun run = AppRun.Start();
            // The install prompt is timed at two minutes: it is absent at 119 seconds and open at
            // 121, and it records CheckedInstall at once.
            run.Skip(119);
            Assert.False(IsOpen<InstallPopup>(run));
            run.Skip(2);
            Assert.True(IsOpen<InstallPopup>(run));
            Assert.True(Settings.Read("CheckedInstall", false));

            // Yes installs and hides the prompt's buttons, and the prompt closes within three
            // seconds.
            run.Do("click cmdYes");
            Assert.Equal(InstallState.Installed, Application.Current.InstallState);
            Assert.Equal(Visibility.Collapsed, run.Find<StackPanel>("panButtons").Visibility);
            run.Skip(3);
            Assert.False(IsOpen<InstallPopup>(run));

            // Restart keeps CheckedInstall, so the prompt does not come back after 121 seconds.
            AppRun again = AppRun.Restart();
            again.Skip(121);
            Assert.False(IsOpen<InstallPopup>(again));
        }

        [Fact]
        public void OutOfBrowserTheAppChecksForUpdatesAndItsMenuItemKeepsTheSetting()
        {
            // Started out of the browser with an update waiting, the app opens the upgrade popup
            // at once. Cancelling and changing page leaves it closed.
            AppRun run = AppRun.StartOutOfBrowser(updateAvailable: true);
            Assert.True(IsOpen<UpgradePopup>(run));
            run.Do("click CancelButton", "click linkBlinds");
            Assert.False(IsOpen<UpgradePopup>(run));

            var item = run.Find<AgMenuItem>("menuCheckAppUpdates");
            Assert.Equal(Visibility.Visible, item.Visibility);
            Assert.True(item.IsChecked);
            // Unchecking the item stores CheckForUpdatesOnStart as false, and the timer page's
            // item then shows unchecked.
            run.Do("click menuCheckAppUpdates");
            Assert.False(Settings.Read("CheckForUpdatesOnStart", true));
            run.Do("click linkTimer");
            Assert.False(run.Find<AgMenuItem>("menuCheckAppUpdates").IsChecked);

            // No popup opens when no update is waiting, and in the browser the menu item is
            // hidden.
            Assert.False(IsOpen<UpgradePopup>(AppRun.StartOutOfBrowser(updateAvailable: false)));
            Assert.Equal(Visibility.Collapsed, AppRun.Start("startView=/PayoutView").Find<AgMenuItem>("menuCheckAppUpdates").Visibility);
        }

        [Fact]
        public void TheTipComesAfterSixMinutesAndThePrivacyStatementOpensAndCloses()
        {
            AppRun run = AppRun.Start();
            // The tip is timed at six minutes: there is no message at 359 seconds and the
            // background tip appears at 361.
            run.Skip(359);
            Assert.Null(run.Tourney.TourneyMessage);
            run.Skip(2);
            Assert.StartsWith("Customize the background", run.Tourney.TourneyMessage);

            run.Do("click linkPrivacyStatement");
            Assert.True(IsOpen<PrivacyStatementPopup>(run));
            run.Do("click CloseButton");
            Assert.False(IsOpen<PrivacyStatementPopup>(run));
        }

        [Fact]
        public void TheSurveyComesOnTheSixteenthStartOnceAndNoThanksShowsItsTip()
        {
            // Start clears the store, so the counter is written after it. The next start, the
            // fifteenth, shows no survey.
            AppRun.Start();
            Settings.Write("RunCounter", 14);
            Assert.False(IsOpen<SurveyPopup>(AppRun.Restart()));

            AppRun run = AppRun.Restart();

            // The sixteenth start opens the survey only when a network is available, so the rest
            // of the test runs only in that case.
            Assert.Equal(NetworkInterface.GetIsNetworkAvailable(), IsOpen<SurveyPopup>(run));
            if (IsOpen<SurveyPopup>(run))
            {
                // No thanks closes the survey with its tip, and a later start does not show it
                // again.
                run.Do("click cmdNoThanks");
                Assert.False(IsOpen<SurveyPopup>(run));
                Assert.StartsWith("No problem", run.Tourney.TourneyMessage);
                Assert.False(IsOpen<SurveyPopup>(AppRun.Restart()));
            }
        }

        [Fact]
        public void TheLikePromptComesAMinuteIntoTheEleventhStartUntilItsButtonIsClicked()
        {
            AppRun.Start();
            // A counter of 10 makes the next start the eleventh, where the like button appears a
            // minute in, and only with a network.
            Settings.Write("RunCounter", 10);
            AppRun run = AppRun.Restart("startView=/PayoutView");
            var like = run.Find<Button>("FBLikeButton");
            run.Skip(59);
            Assert.Equal(Visibility.Collapsed, like.Visibility);
            run.Skip(2);
            if (!NetworkInterface.GetIsNetworkAvailable()) { return; }
            Assert.Equal(Visibility.Visible, like.Visibility);
            Assert.Contains("Facebook", run.Tourney.TourneyMessage);

            // Clicking the button hides it, and a later start keeps it hidden past the minute.
            run.Do("click FBLikeButton");
            Assert.Equal(Visibility.Collapsed, like.Visibility);
            AppRun again = AppRun.Restart("startView=/PayoutView");
            again.Skip(61);
            Assert.Equal(Visibility.Collapsed, again.Find<Button>("FBLikeButton").Visibility);
        }
    }
}
