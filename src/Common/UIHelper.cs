using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TourneyManager.Common.Tourney;

namespace TourneyManager.Common
{
    /// <summary>
    /// Static helpers for the main page's message banner, fullscreen switching and visual tree
    /// walks. They reach the page through App.GetApp.RootVisual, so that must be a MainPage or the
    /// cast throws.
    /// </summary>
    public class UIHelper
    {
        public static System.Windows.MessageBoxResult MessageBoxAsk(string message, string title)
        {
            return MessageBox.Show(message, title, MessageBoxButton.OKCancel);
        }

        #region SystemMessageNotification

        #region ShowAppMessage
        public static void ShowAppMessage(SystemMessageType messageType, string message)
        {
            // Defaults: the text scrolls and the banner hides itself when the scroll ends.
            ShowAppMessage(messageType, message, true, true);
        }

        public static void ShowAppMessage(SystemMessageType messageType, string message, 
                                                                bool scrollMessage, bool closeAutomatically)
        {
            ShowAppMessage(messageType, message, scrollMessage, closeAutomatically, null);
        }

        /// <summary>
        /// Shows an app notification message, note - Tourney manager only allows 1 user app notification at a time
        /// </summary>
        /// <param name="messageType"></param>
        /// <param name="message"></param>
        /// <param name="scrollMessage"></param>
        /// <param name="closeAutomatically"></param>
        /// <param name="secondsToShow"></param>
        public static void ShowAppMessage(SystemMessageType messageType, string message, 
                                                        bool scrollMessage, bool closeAutomatically, int? secondsToShow)
        {
            var mainPage = (MainPage)App.GetApp.RootVisual;
            var tournament = App.GetApp.Tournament;
            // The message is stored on the tournament first, and the banner text is read back from
            // it.
            tournament.TourneyMessage = message;

            // A smaller font is used on that theme when not fullscreen; every other case uses 20.
            if (tournament.CurrentTheme.IsRunningOnIxreBexAndNotFullScreen)
                mainPage.txtSystemMessage.FontSize = 16;
            else
                mainPage.txtSystemMessage.FontSize = 20;

            // The icon is fixed at 24x24 here, before the scroll distance below reads its width.
            CreateSystemMessageWithIcon(messageType, tournament.TourneyMessage, mainPage.imgSystemMessage);
            
            //Setup ScrollAnimate Text
            mainPage.StoryboardShowTourneyMessage.Begin();
            // The text fits when it is narrower than the page minus the logo, e.g. page 1000, logo
            // 200: a 600 pixel text fits.
            bool textFitsOnScreen = (mainPage.ActualWidth - mainPage.NavigationGridLogo.ActualWidth) > mainPage.txtSystemMessage.ActualWidth;
            if (textFitsOnScreen && !scrollMessage)
            {
                // From and To are both 50, so the text holds still at x = 50 for the chosen time
                // instead of moving.
                mainPage.StoryboardScrollTextAnimation.From = 50;
                mainPage.StoryboardScrollTextAnimation.To = mainPage.StoryboardScrollTextAnimation.From;
                // Without auto close no duration is set here, so the storyboard keeps the duration
                // it already had.
                if (closeAutomatically)
                {
                    //Default 6 seconds
                    if (secondsToShow == null)
                        secondsToShow = 6;

                    // The duration is whole seconds. The TimeSpan constructor throws if the value
                    // is out of range.
                    mainPage.StoryboardScrollTextAnimation.Duration = new Duration(new TimeSpan(0, 0, (int)secondsToShow));
                }
            }
            else
            {
                // The scroll starts at the logo's left edge and ends at minus (text + icon + 100),
                // so the whole banner has left the page.
                mainPage.StoryboardScrollTextAnimation.From = GetPositionX(mainPage.NavigationGridLogo);
                mainPage.StoryboardScrollTextAnimation.To = (mainPage.txtSystemMessage.ActualWidth + mainPage.imgSystemMessage.ActualWidth + 100) * -1d;
                if (secondsToShow == null)
                {
                    if (textFitsOnScreen)
                        secondsToShow = 25;
                    else
                    {
                        // Scroll time grows with text length. A 1600 pixel text in 800 pixels of
                        // free space gives 2 × 25 = 50 seconds, with the fraction truncated.
                        var scrollAmount = mainPage.txtSystemMessage.ActualWidth / (mainPage.ActualWidth - mainPage.NavigationGridLogo.ActualWidth);
                        secondsToShow = (int)(scrollAmount * 25);
                    }
                }
                mainPage.StoryboardScrollTextAnimation.Duration = new Duration(new TimeSpan(0, 0, (int)secondsToShow));
            }

            // Only with auto close does the hide storyboard run when the scroll finishes.
            // Otherwise the banner stays up after scrolling.
            mainPage.StoryboardScrollTextAnimation.Completed -= StoryboardScrollTextAnimation_Completed;
            if (closeAutomatically)
                mainPage.StoryboardScrollTextAnimation.Completed += StoryboardScrollTextAnimation_Completed;

            // Started only after From, To and Duration are set, so it runs with the new values.
            mainPage.StoryboardScrollText.Begin();

            tournament.ShowTourneyMessage = true;
        }

        /// <summary>
        /// Every type maps to info.png except Timer and Tourney (timer.png) and Tip (tip.png).
        /// </summary>
        private static void CreateSystemMessageWithIcon(SystemMessageType messageType, string message, Image imgSystemMessage)
        {
            string imagePath = string.Empty;
            
            imgSystemMessage.Height = 24;
            imgSystemMessage.Width = 24;

            switch (messageType)
            {
                case SystemMessageType.Ads:
                    imagePath = "../images/icons/messages/info.png";
                    break;
                case SystemMessageType.Blinds:
                    imagePath = "../images/icons/messages/info.png";
                    break;
                case SystemMessageType.Chips:
                    imagePath = "../images/icons/messages/info.png";
                    break;
                case SystemMessageType.Payouts:
                    imagePath = "../images/icons/messages/info.png";
                    break;
                case SystemMessageType.Players:
                    imagePath = "../images/icons/messages/info.png";
                    break;
                case SystemMessageType.System:
                    imagePath = "../images/icons/messages/info.png";
                    break;
                case SystemMessageType.Timer:
                    imagePath = "../images/icons/messages/timer.png";
                    break;
                case SystemMessageType.Tip:
                    imagePath = "../images/icons/messages/tip.png";
                    break;
                case SystemMessageType.Tourney:
                    imagePath = "../images/icons/messages/timer.png";
                    break;
                default:
                    imagePath = "../images/icons/messages/info.png";
                    break;
            }

            imgSystemMessage.Source = new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute));
        }

        static void StoryboardScrollTextAnimation_Completed(object sender, EventArgs e)
        {
            var mainPage = (MainPage)App.GetApp.RootVisual;
            // A zero begin time makes the hide start at once.
            mainPage.StoryboardHideTourneyMessage.BeginTime = new TimeSpan(0, 0, 0);
            mainPage.StoryboardHideTourneyMessage.Begin();

        }
        
        #endregion
        #endregion

        #region Generic UI Methods

        /// <summary>
        /// A recursive method to iterate through all child controls of this window and pull back a list of them.
        /// </summary>
        /// <param name="root">The visual to walk.</param>
        /// <returns>List of visuals with all children returned.</returns>
        public static IEnumerable<DependencyObject> GetAllControlsOfTypeFromParent(DependencyObject root)
        {
            // Depth first, parent before children. The result holds root itself and every
            // descendant.
            var children = new List<DependencyObject> { root };
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
                children.AddRange(GetAllControlsOfTypeFromParent(VisualTreeHelper.GetChild(root, i)));

            return children;
        }

        public static void ToggleVisiblity(UIElement uielement)
        {
            if (uielement.Visibility == Visibility.Collapsed)
                uielement.Visibility = System.Windows.Visibility.Visible;
            else
                uielement.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Toggles the UI elemenets visibility, based on if the app is in test mode (visible) or not (collapsed)
        /// </summary>
        /// <param name="uielement"></param>
        public static void SetTestModeState(UIElement uielement)
        {
            //Setup Test mode
            if (App.GetApp.TestMode)
                uielement.Visibility = System.Windows.Visibility.Visible;
            else
                uielement.Visibility = System.Windows.Visibility.Collapsed;
        }

        public static void ResizeScreen()
        {
            ResizeScreen(null);
        }

        public static void ResizeScreen(bool? resizeToFullScreen)
        {
            // In the browser, Silverlight only accepts switching to fullscreen from a
            // user-initiated event such as a click. Without a requested state the mode toggles.
            if (resizeToFullScreen ?? !Application.Current.Host.Content.IsFullScreen)
                Application.Current.Host.Content.IsFullScreen = true;
            else
                Application.Current.Host.Content.IsFullScreen = false;
        }

        public static double GetPositionX(UIElement element)
        {
            var top = 0d;
            var left = 0d;
            GetPosition(element, out top, out left);
            return left;
        }

        public static double GetPositionY(UIElement element)
        {
            var top = 0d;
            var left = 0d;
            GetPosition(element, out top, out left);
            return top;
        }

        /// <summary>
        /// Gets position of a UIElement
        /// </summary>
        /// <param name="element"></param>
        /// <param name="controlTop"></param>
        /// <param name="controlLeft"></param>
        public static void GetPosition(UIElement element, out double controlTop, out double controlLeft)
        {
            // The position is in root visual coordinates, not relative to the element's parent.
            GeneralTransform gt = element.TransformToVisual(Application.Current.RootVisual);
            Point p = gt.Transform(new Point(0, 0));
            controlTop = p.Y;
            controlLeft = p.X;
        }
        #endregion

        #region Fullscreen Warning

        public void SetupFullscreenKeyboardWarning(DependencyObject root)
        {
            // Text boxes are collected once, when this runs, so any added to the tree later get no
            // handler.
            if (!Application.Current.HasElevatedPermissions)
            {
                //Wire all textboxes GotFocus event, so that we can indicate to users
                //if they open a full screen and try to type in that view, they will not be able to do so
                //from within browser
                var txtBoxes = GetAllControlsOfTypeFromParent(root).OfType<TextBox>();
                foreach (var txt in txtBoxes)
                {
                    txt.GotFocus += Control_GotFocus;
                }
            }
        }

        public static void Control_GotFocus(object sender, RoutedEventArgs e)
        {
            //Stop showing message if the app is running with Elevated permissions (OOB)
            //Or the user has already seen this message
            //note: Elevated permissions are only available Out of Browser (OOB) and also have to click
            //on trust, otherwise will not return true
            //SO - if the app is not running with elevated permissions 
            //And the user has not already seen the fullscreen typing warning
            //and the app is fullscreen
            //Then show warning
            if(!Application.Current.HasElevatedPermissions  &&
                Application.Current.Host.Content.IsFullScreen &&
                        !(Settings.Read<bool>("FullscreenTypingWarningShownThisSession", false)))
            {

                UIHelper.ShowAppMessage(SystemMessageType.Tip, "Note: You cannot type in fullscreen mode: press ESC to resize PTM first & make changes..");
                // The flag is written after showing, so later focus events stay quiet while it
                // reads true.
                Settings.Write<bool>("FullscreenTypingWarningShownThisSession", true);
            }
        }
        #endregion
    }
}
