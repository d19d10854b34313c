namespace TourneyManager
{
    using System.Windows.Controls;

    /// <summary>
    /// The table box on the timer page: the tourney's total running time.
    /// </summary>
    public partial class boxTableControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the boxTableControl class.
        /// </summary>
        public boxTableControl()
        {
            InitializeComponent();
        }
    }
}
