// Stand-in for the Silverlight 4 core controls (System.Windows.Controls, System.Windows.Shapes,
// System.Windows.Controls.Primitives): plain objects holding what the app and its XAML set, raising
// the events the host's actions cause. No templates, drawing or layout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }
    public enum ScrollBarVisibility { Disabled, Auto, Hidden, Visible }

    public class Control : FrameworkElement
    {
        private bool isEnabled = true;

        /// <summary>
        /// A stored flag only: a disabled parent does not disable its children here, while in
        /// Silverlight IsEnabled also follows the control's ancestors.
        /// </summary>
        public bool IsEnabled { get => isEnabled; set => Set(ref isEnabled, value); }
        public Brush Foreground { get; set; }
        public Brush Background { get; set; }

        /// <summary>
        /// Always true and moves no focus, unlike Silverlight, which returns false when the control
        /// cannot take focus.
        /// </summary>
        public bool Focus() => true;
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        private object content;

        public object Content
        {
            get => content;
            set
            {
                (content as FrameworkElement)?.SetParent(null);
                content = value;
                (content as FrameworkElement)?.SetParent(this);
                OnValueChanged(nameof(Content));
            }
        }

        public DataTemplate ContentTemplate { get; set; }

        internal override IEnumerable<DependencyObject> ChildrenOf
        {
            get { if (content is DependencyObject element) { yield return element; } }
        }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        private UIElement content;

        public UIElement Content
        {
            get => content;
            set
            {
                (content as FrameworkElement)?.SetParent(null);
                content = value;
                (content as FrameworkElement)?.SetParent(this);
            }
        }

        internal override IEnumerable<DependencyObject> ChildrenOf
        {
            get { if (content != null) { yield return content; } }
        }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public Panel() { Children = new UIElementCollection(this); }

        public UIElementCollection Children { get; }
        public Brush Background { get; set; }

        internal override IEnumerable<DependencyObject> ChildrenOf => Children;
    }

    public class RowDefinition : DependencyObject
    {
        public GridLength Height { get; set; }
        public double MinHeight { get; set; }
    }

    public class ColumnDefinition : DependencyObject
    {
        public GridLength Width { get; set; }
        public double MinWidth { get; set; }
    }

    public class Grid : Panel
    {
        private static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), null);
        private static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), null);
        private static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), null);

        public Collection<RowDefinition> RowDefinitions { get; } = new Collection<RowDefinition>();
        public Collection<ColumnDefinition> ColumnDefinitions { get; } = new Collection<ColumnDefinition>();

        public static void SetRow(DependencyObject element, int value) => element.SetValue(RowProperty, value);
        public static int GetRow(DependencyObject element) => (int)(element.GetValue(RowProperty) ?? 0);
        public static void SetColumn(DependencyObject element, int value) => element.SetValue(ColumnProperty, value);
        public static int GetColumn(DependencyObject element) => (int)(element.GetValue(ColumnProperty) ?? 0);
        public static void SetColumnSpan(DependencyObject element, int value) => element.SetValue(ColumnSpanProperty, value);
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class Canvas : Panel
    {
        private static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), null);
        private static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), null);

        public static void SetLeft(DependencyObject element, double value) => element.SetValue(LeftProperty, value);
        public static double GetLeft(DependencyObject element) => (double)(element.GetValue(LeftProperty) ?? 0d);
        public static void SetTop(DependencyObject element, double value) => element.SetValue(TopProperty, value);
        public static double GetTop(DependencyObject element) => (double)(element.GetValue(TopProperty) ?? 0d);
    }

    [ContentProperty("Text")]
    public class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), null);

        private string text = string.Empty;

        public string Text { get => text; set => Set(ref text, value ?? string.Empty); }
        public Brush Foreground { get; set; }
        public double FontSize { get; set; } = 11;
        public FontWeight FontWeight { get; set; }
        public TextWrapping TextWrapping { get; set; }
    }

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), null);

        private string text = string.Empty;

        /// <summary>Its TwoWay binding pushes when the box is left (or on UpdateSource), as in Silverlight.</summary>
        public string Text
        {
            get => text;
            set => Set(ref text, value ?? string.Empty);
        }

        public bool IsReadOnly { get; set; }
        public TextWrapping TextWrapping { get; set; }
    }

    public class ToolTip : ContentControl { }

    public static class ToolTipService
    {
        private static readonly DependencyProperty ToolTipProperty = DependencyProperty.RegisterAttached("ToolTip", typeof(object), typeof(ToolTipService), null);

        public static void SetToolTip(DependencyObject element, object value) => element.SetValue(ToolTipProperty, value);
        public static object GetToolTip(DependencyObject element) => element.GetValue(ToolTipProperty);
    }

    public class Button : ButtonBase { }

    public class HyperlinkButton : ButtonBase
    {
        public Uri NavigateUri { get; set; }
        public string TargetName { get; set; }

        /// <summary>Follows the link: a relative address navigates the frame named by TargetName (else the first frame).</summary>
        internal override void OnClick()
        {
            base.OnClick();
            if (NavigateUri == null) { return; }
            // An absolute address is only written to the host, and TargetName is ignored for it,
            // while Silverlight opens it in the browser window named by TargetName.
            if (NavigateUri.IsAbsoluteUri)
            {
                SilverlightPlugin.PluginHost.Write("[Browser] " + NavigateUri);
                return;
            }
            Frame frame = SilverlightPlugin.PluginHost.FindFrame(TargetName);
            frame?.Navigate(NavigateUri);
        }
    }

    public class CheckBox : ToggleButton { }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class ItemCollection : ElementCollection<object>
    {
        internal ItemCollection(DependencyObject owner) : base(owner) { }
    }

    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        private IEnumerable itemsSource;

        public ItemsControl() { Items = new ItemCollection(this); }

        public ItemCollection Items { get; }
        public DataTemplate ItemTemplate { get; set; }

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            // Silverlight throws when ItemsSource is set while Items holds entries. Here both may
            // be filled, and ShownItems then uses ItemsSource.
            set
            {
                if (itemsSource is INotifyCollectionChanged oldSource) { oldSource.CollectionChanged -= ItemsSource_CollectionChanged; }
                itemsSource = value;
                if (itemsSource is INotifyCollectionChanged newSource) { newSource.CollectionChanged += ItemsSource_CollectionChanged; }
                OnItemsChanged();
            }
        }

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => OnItemsChanged();

        internal virtual void OnItemsChanged() { }

        /// <summary>The items shown: ItemsSource when set, else Items.</summary>
        internal IList<object> ShownItems => (itemsSource != null ? itemsSource.Cast<object>() : Items).ToList();

        /// <summary>Builds what one item shows: the element itself, its template's content, or its text.</summary>
        internal FrameworkElement BuildContainer(object item)
        {
            if (item is FrameworkElement element) { return element; }
            FrameworkElement content;
            if (ItemTemplate != null)
            {
                content = (FrameworkElement)ItemTemplate.LoadContent();
            }
            else
            {
                object shown = item;
                    content = new TextBlock { Text = shown?.ToString() };
            }
            content.inheritanceParent = this;
            content.DataContext = item;
            return content;
        }

        internal override IEnumerable<DependencyObject> ChildrenOf => Items.OfType<DependencyObject>();
    }

    public class ListBox : Selector { }

    public class ComboBox : Selector { }

    public class ProgressBar : RangeBase { }

    public class Slider : RangeBase { }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems) { RemovedItems = removedItems; AddedItems = addedItems; }
        public IList RemovedItems { get; }
        public IList AddedItems { get; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);


    public class ScrollViewer : ContentControl
    {
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
    }

    public class WebBrowser : FrameworkElement
    {
        public Uri Source { get; set; }
        internal string Html { get; private set; }

        /// <summary>
        /// Only records the address or markup and renders nothing. Silverlight's own control shows
        /// pages, and only out of browser.
        /// </summary>
        public void Navigate(Uri uri) => Source = uri;
        public void NavigateToString(string html) => Html = html;
    }

    /// <summary>Holds its Source and counts Play() (there is no sound device).</summary>
    public class MediaElement : FrameworkElement
    {
        public Uri Source { get; set; }
        public int PlayCount { get; private set; }

        public void Play()
        {
            PlayCount++;
            SilverlightPlugin.PluginHost.Write("[Sound] " + Source);
        }

        /// <summary>
        /// Empty here, while Silverlight's Stop halts playback and returns to the start.
        /// </summary>
        public void Stop() { }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        private ICommand command;

        public event RoutedEventHandler Click;
        public object CommandParameter { get; set; }

        /// <summary>Its IsEnabled follows the command's CanExecute, as Silverlight 4 does.</summary>
        public ICommand Command
        {
            get => command;
            set
            {
                if (command != null) { command.CanExecuteChanged -= Command_CanExecuteChanged; }
                command = value;
                if (command != null)
                {
                    command.CanExecuteChanged += Command_CanExecuteChanged;
                    IsEnabled = command.CanExecute(CommandParameter);
                }
            }
        }

        private void Command_CanExecuteChanged(object sender, EventArgs e) => IsEnabled = command.CanExecute(CommandParameter);

        internal virtual void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            if (command != null && command.CanExecute(CommandParameter)) { command.Execute(CommandParameter); }
        }
    }

    public class ToggleButton : ButtonBase
    {
        private bool? isChecked = false;

        public bool? IsChecked
        {
            get => isChecked;
            set => Set(ref isChecked, value);
        }


        /// <summary>
        /// Flips only between true and false, with no three-state cycle, and raises no Checked or
        /// Unchecked events as Silverlight's ToggleButton does.
        /// </summary>
        internal override void OnClick()
        {
            IsChecked = !(isChecked ?? false);
            base.OnClick();
        }
    }

    public class Selector : ItemsControl
    {
        private int selectedIndex = -1;
        private object selectedItem;

        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get => selectedIndex;
            set => Select(value >= 0 && value < ShownItems.Count ? ShownItems[value] : null);
        }

        public object SelectedItem
        {
            get => selectedItem;
            set => Select(value);
        }

        private void Select(object item)
        {
            if (Equals(item, selectedItem)) { return; }
            object old = selectedItem;
            selectedItem = item;
            selectedIndex = item == null ? -1 : ShownItems.IndexOf(item);
            OnValueChanged(nameof(SelectedItem));
            OnValueChanged(nameof(SelectedIndex));
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(old == null ? new object[0] : new[] { old }, item == null ? new object[0] : new[] { item }) { OriginalSource = this });
        }

        internal override void OnItemsChanged()
        {
            if (selectedItem != null && !ShownItems.Contains(selectedItem)) { Select(null); }
            else if (selectedItem != null) { selectedIndex = ShownItems.IndexOf(selectedItem); }
        }
    }

    public class RangeBase : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(RangeBase), null);
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(RangeBase), null);
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(RangeBase), null);

        private double value;
        private double maximum = 1;
        private double minimum;

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        public double Minimum { get => minimum; set => Set(ref minimum, value); }
        public double Maximum { get => maximum; set => Set(ref maximum, value); }

        /// <summary>
        /// Not clamped between Minimum and Maximum here, while Silverlight coerces Value into that
        /// range.
        /// </summary>
        public double Value
        {
            get => value;
            set
            {
                double old = this.value;
                if (Set(ref this.value, value))
                {
                    ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(old, value) { OriginalSource = this });
                }
            }
        }
    }
}

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
    }

    public class Rectangle : Shape { }

    public class Ellipse : Shape { }
}
