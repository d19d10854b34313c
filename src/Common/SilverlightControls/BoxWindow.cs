namespace TourneyManager.Common.SilverlightControls
{
    using System;
    using System.ComponentModel;
    using System.Windows.Controls;

    /// <summary>
    /// A movable box window with a title and a close button, used for the boxes on the timer and
    /// chips pages.
    /// </summary>
    public class BoxWindow : ContentControl
    {
        /// <summary>
        /// Raised when the close button is clicked; the handlers decide what closing does.
        /// </summary>
        public event EventHandler<CancelEventArgs> Closing;

        /// <summary>
        /// Gets or sets the text shown in the title bar.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Closes the box, as its close button does, by raising Closing.
        /// </summary>
        public void Close()
        {
            EventHandler<CancelEventArgs> handler = this.Closing;
            if (handler != null)
            {
                handler(this, new CancelEventArgs());
            }
        }
    }
}
