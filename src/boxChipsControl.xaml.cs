namespace TourneyManager
{
    using System.Windows.Controls;

    /// <summary>
    /// The chips box on the timer page: the chips each player starts with.
    /// </summary>
    public partial class boxChipsControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the boxChipsControl class.
        /// </summary>
        public boxChipsControl()
        {
            InitializeComponent();
        }
    }
}
