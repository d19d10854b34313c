/*
 * Child window shown once an update is available; Cancel closes it with DialogResult false.
 */
using System.Windows;
using System.Windows.Controls;

namespace TourneyManager
{
    public partial class UpgradePopup : ChildWindow
    {
        public UpgradePopup()
        {
            InitializeComponent();

        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
