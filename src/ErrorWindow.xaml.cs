/*
 * Shows error text in a child window, built from an exception's message and stack trace, a page
 * address that was not found, or a message with details.
 */
namespace TourneyManager
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Error window
    /// </summary>
    public partial class ErrorWindow : ChildWindow
    {
        public ErrorWindow(Exception e)
        {
            InitializeComponent();
            if (e != null)
            {
                // A null exception leaves the text box as the markup set it.
                this.ErrorTextBox.Text = e.Message + Environment.NewLine + Environment.NewLine + e.StackTrace;
            }
        }

        public ErrorWindow(Uri uri)
        {
            InitializeComponent();
            if (uri != null)
            {
                this.ErrorTextBox.Text = "Page not found: \"" + uri.ToString() + "\"";
            }
        }

        public ErrorWindow(string message, string details)
        {
            InitializeComponent();
            // Null parts are joined as empty text here rather than skipped.
            this.ErrorTextBox.Text = message + Environment.NewLine + Environment.NewLine + details;
        }

        // Executes when the OK button is pressed.
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the child window.
            this.DialogResult = true;
        }
    }
}
