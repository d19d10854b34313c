namespace TourneyManager
{
    using System.Windows;
    using System.Windows.Controls;
    using TourneyManager.Common;

    /// <summary>
    /// A popup offering to show the timer in fullscreen
    /// </summary>
    public partial class FullScreenPopup : ChildWindow
    {
        /// <summary>
        /// Initializes a new instance of the FullScreenPopup class.
        /// </summary>
        public FullScreenPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Go fullscreen button pressed
        /// </summary>
        /// <param name="sender">The button</param>
        /// <param name="e">The event arguments</param>
        private void cmdFullScreen_Click(object sender, RoutedEventArgs e)
        {
            // Switching to fullscreen is only allowed from a user click, which this is.
            UIHelper.ResizeScreen();
            this.DialogResult = true;
        }

        /// <summary>
        /// Not now button pressed
        /// </summary>
        /// <param name="sender">The button</param>
        /// <param name="e">The event arguments</param>
        private void cmdNotNow_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
