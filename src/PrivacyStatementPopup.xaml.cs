namespace TourneyManager
{
    using System.Windows;
    using System.Windows.Controls;
    
    /// <summary>
    /// A popup for the privacy statement
    /// </summary>
    public partial class PrivacyStatementPopup : ChildWindow
    {
        /// <summary>
        /// Initializes a new instance of the PrivacyStatementPopup class.
        /// </summary>
        public PrivacyStatementPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closa button pressed
        /// </summary>
        /// <param name="sender">The button</param>
        /// <param name="e">The event arguments</param>
        private void CloseButtonButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the ChildWindow. It is always false, as Close is the
            // only button in this popup.
            this.DialogResult = false;
        }
    }
}
