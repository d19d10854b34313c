/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
namespace TourneyManager.Chips
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media.Animation;

    public partial class PChip : UserControl
    {
        public PChip()
        {
            // Required to initialize variables
            InitializeComponent();
        }
    }
}
