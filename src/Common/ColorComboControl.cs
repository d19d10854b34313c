/*
 * ComboBox whose items are App.GetApp.ColorUtils.AvailableColors, drawn with an application-level
 * data template; SelectedColor returns the selected item as MyColor, or null.
 */
using System.Windows;
using System.Windows.Controls;

namespace TourneyManager.Common
{
    public class ColorComboControl : ComboBox
    {
        public ColorComboControl()
        {
            this.ItemsSource = App.GetApp.ColorUtils.AvailableColors;
            this.ItemTemplate = (DataTemplate)Application.Current.Resources["ComobDataTemplate"];
        }

        public MyColor SelectedColor
        {
            get { return this.SelectedItem as MyColor; }
        }
    }
}
