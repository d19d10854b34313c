// Stand-in for the Silverlight 4 SDK (navigation: Page, Frame, UriMapper; controls: ChildWindow;
// data: DataGrid, PagedCollectionView, SortDescription) and the Silverlight Toolkit (NumericUpDown,
// ContextMenu, MenuItem). Pages come from the XAML the build step embeds; PagedCollectionView is
// really sorted.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Xml.Linq;

namespace System.Windows.Navigation
{
    public enum NavigationCacheMode { Disabled, Required, Enabled }

    public class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(object content, Uri uri) { Content = content; Uri = uri; }
        public object Content { get; }
        public Uri Uri { get; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public class NavigationFailedEventArgs : EventArgs
    {
        internal NavigationFailedEventArgs(Uri uri, Exception exception) { Uri = uri; Exception = exception; }
        public Uri Uri { get; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public abstract class UriMapperBase : DependencyObject
    {
        public abstract Uri MapUri(Uri uri);
    }

    [ContentProperty("UriMappings")]
    public sealed class UriMapper : UriMapperBase
    {
        public Collection<UriMapping> UriMappings { get; } = new Collection<UriMapping>();

        public override Uri MapUri(Uri uri)
        {
            foreach (UriMapping mapping in UriMappings)
            {
                Uri mapped = mapping.MapUri(uri);
                if (mapped != null) { return mapped; }
            }
            return uri;
        }
    }

    public sealed class UriMapping : DependencyObject
    {
        public Uri Uri { get; set; }
        public Uri MappedUri { get; set; }

        /// <summary>The mapped address when the address is this mapping's, else null.</summary>
        public Uri MapUri(Uri uri)
        {
            string original = uri.OriginalString.Split('?')[0];
            return string.Equals(original, Uri.OriginalString, StringComparison.OrdinalIgnoreCase) ? MappedUri : null;
        }
    }
}

namespace System.Windows.Controls
{
    public class Page : UserControl
    {
        public string Title { get; set; }
        public NavigationCacheMode NavigationCacheMode { get; set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }

        internal void RaiseNavigatedTo(NavigationEventArgs e) => OnNavigatedTo(e);
        internal void RaiseNavigatedFrom(NavigationEventArgs e) => OnNavigatedFrom(e);
    }

    /// <summary>
    /// Shows pages: the address goes through the UriMapper to a XAML path, whose x:Class is created
    /// (or taken from the cache when the page asks for NavigationCacheMode Required/Enabled).
    /// Navigation runs on the dispatcher, as in Silverlight.
    /// </summary>
    public class Frame : ContentControl
    {
        private readonly Dictionary<string, Page> cache = new Dictionary<string, Page>();
        private Uri source;

        public Frame() { }

        public UriMapperBase UriMapper { get; set; }
        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        public Uri Source
        {
            get => source;
            set => Navigate(value);
        }

        public bool Navigate(Uri uri)
        {
            source = uri;
            Deployment.Current.Dispatcher.BeginInvoke(() => Load(uri));
            return true;
        }

        private void Load(Uri uri)
        {
            Page page;
            try
            {
                page = CreatePage(uri);
            }
            catch (Exception ex)
            {
                Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                var args = new NavigationFailedEventArgs(uri, new InvalidOperationException("Navigation to " + uri + " failed.", inner));
                NavigationFailed?.Invoke(this, args);
                if (!args.Handled) { throw args.Exception; }
                return;
            }
            (Content as Page)?.RaiseNavigatedFrom(new NavigationEventArgs(page, uri));
            Content = page;
            source = uri;
            var e = new NavigationEventArgs(page, uri);
            page.RaiseNavigatedTo(e);
            Navigated?.Invoke(this, e);
            page.RaiseLoaded();
        }

        private Page CreatePage(Uri uri)
        {
            string key = uri.OriginalString;
            if (cache.TryGetValue(key, out Page cached)) { return cached; }
            Uri mapped = UriMapper?.MapUri(uri) ?? uri;
            string path = mapped.OriginalString.Split('?')[0];
            var stream = Application.OpenResource(new Uri(path, UriKind.Relative))
                ?? throw new InvalidOperationException("Page not found: \"" + uri + "\"");
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            string className = (string)XDocument.Load(stream).Root.Attribute(x + "Class");
            Type type = Application.Current.GetType().Assembly.GetType(className)
                ?? throw new InvalidOperationException("Page not found: \"" + uri + "\"");
            var page = (Page)Activator.CreateInstance(type);
            if (page.NavigationCacheMode != NavigationCacheMode.Disabled) { cache[key] = page; }
            return page;
        }
    }

    /// <summary>A modal window: Show() opens it over the page (the host lists open windows).</summary>
    public class ChildWindow : ContentControl
    {
        private bool? dialogResult;

        public object Title { get; set; }
        public event EventHandler<CancelEventArgs> Closing;
        public event EventHandler Closed;

        public bool? DialogResult
        {
            get => dialogResult;
            set
            {
                dialogResult = value;
                Close();
            }
        }

        public void Show()
        {
            if (!SilverlightPlugin.PluginHost.OpenWindows.Contains(this)) { SilverlightPlugin.PluginHost.OpenWindows.Add(this); }
            RaiseLoaded();
        }

        public void Close()
        {
            var args = new CancelEventArgs();
            Closing?.Invoke(this, args);
            if (args.Cancel) { return; }
            SilverlightPlugin.PluginHost.OpenWindows.Remove(this);
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }

    public enum DataGridEditAction { Cancel, Commit }

    public class DataGridColumn : DependencyObject
    {
        public object Header { get; set; }
        public bool IsReadOnly { get; set; }
        public Visibility Visibility { get; set; }
    }

    public class DataGridBoundColumn : DataGridColumn
    {
        public Binding Binding { get; set; }
    }

    public class DataGridTextColumn : DataGridBoundColumn { }

    public class DataGridTemplateColumn : DataGridColumn
    {
        public DataTemplate CellTemplate { get; set; }
        public DataTemplate CellEditingTemplate { get; set; }
    }

    public class DataGridRow : Control
    {
        internal int Index;
        public int GetIndex() => Index;
    }

    public class DataGridRowEventArgs : EventArgs
    {
        internal DataGridRowEventArgs(DataGridRow row) { Row = row; }
        public DataGridRow Row { get; }
    }

    public class DataGridBeginningEditEventArgs : CancelEventArgs
    {
        internal DataGridBeginningEditEventArgs(DataGridColumn column, DataGridRow row) { Column = column; Row = row; }
        public DataGridColumn Column { get; }
        public DataGridRow Row { get; }
    }

    public class DataGridCellEditEndedEventArgs : EventArgs
    {
        internal DataGridCellEditEndedEventArgs(DataGridColumn column, DataGridRow row, DataGridEditAction editAction) { Column = column; Row = row; EditAction = editAction; }
        public DataGridColumn Column { get; }
        public DataGridRow Row { get; }
        public DataGridEditAction EditAction { get; }
    }

    /// <summary>
    /// Rows are the ItemsSource's items; each row is rebuilt (LoadingRow raised) when the items change.
    /// </summary>
    public class DataGrid : Control
    {
        private IEnumerable itemsSource;
        private object selectedItem;
        private List<DataGridRow> rows = new List<DataGridRow>();

        public ObservableCollection<DataGridColumn> Columns { get; } = new ObservableCollection<DataGridColumn>();
        public bool AutoGenerateColumns { get; set; } = true;
        public bool IsReadOnly { get; set; }
        public event EventHandler<DataGridBeginningEditEventArgs> BeginningEdit;
        public event EventHandler<DataGridCellEditEndedEventArgs> CellEditEnded;
        public event EventHandler<DataGridRowEventArgs> LoadingRow;
        public event SelectionChangedEventHandler SelectionChanged;

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                if (itemsSource is INotifyCollectionChanged oldSource) { oldSource.CollectionChanged -= Items_CollectionChanged; }
                itemsSource = value;
                if (itemsSource is INotifyCollectionChanged newSource) { newSource.CollectionChanged += Items_CollectionChanged; }
                BuildRows();
            }
        }

        public object SelectedItem
        {
            get => selectedItem;
            set
            {
                if (Equals(selectedItem, value)) { return; }
                object old = selectedItem;
                selectedItem = value;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(old == null ? new object[0] : new[] { old }, value == null ? new object[0] : new[] { value }) { OriginalSource = this });
            }
        }

        public int SelectedIndex
        {
            get => selectedItem == null ? -1 : Items.IndexOf(selectedItem);
            set => SelectedItem = value >= 0 && value < Items.Count ? Items[value] : null;
        }

        internal IList<object> Items => itemsSource == null ? new List<object>() : itemsSource.Cast<object>().ToList();

        internal IReadOnlyList<DataGridRow> Rows => rows;

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (selectedItem != null && !Items.Contains(selectedItem)) { SelectedItem = null; }
            BuildRows();
        }

        private void BuildRows()
        {
            foreach (DataGridRow row in rows) { row.SetParent(null); }
            rows = new List<DataGridRow>();
            IList<object> items = Items;
            for (int i = 0; i < items.Count; i++)
            {
                var row = new DataGridRow { Index = i };
                row.DataContext = items[i];
                row.SetParent(this);
                rows.Add(row);
                LoadingRow?.Invoke(this, new DataGridRowEventArgs(row));
            }
        }

        internal override IEnumerable<DependencyObject> ChildrenOf => rows;

        internal void RaiseBeginningEdit(DataGridColumn column, DataGridRow row) => BeginningEdit?.Invoke(this, new DataGridBeginningEditEventArgs(column, row));

        internal void RaiseCellEditEnded(DataGridColumn column, DataGridRow row) => CellEditEnded?.Invoke(this, new DataGridCellEditEndedEventArgs(column, row, DataGridEditAction.Commit));
    }

    /// <summary>The Toolkit's NumericUpDown: a number box with a range.</summary>
    public class NumericUpDown : RangeBase
    {
        public NumericUpDown() { Maximum = 100; }
    }

    public class MenuItem : HeaderedItemsControl
    {
        public event RoutedEventHandler Click;
        public object Icon { get; set; }
        public System.Windows.Input.ICommand Command { get; set; }

        internal void RaiseClick()
        {
            Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            if (Command != null && Command.CanExecute(null)) { Command.Execute(null); }
        }
    }

    public class HeaderedItemsControl : ItemsControl
    {
        public object Header { get; set; }
    }

    public class ContextMenu : ItemsControl
    {
        public bool IsOpen { get; set; }
    }

    public static class ContextMenuService
    {
        private static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached("ContextMenu", typeof(ContextMenu), typeof(ContextMenuService), null);

        public static void SetContextMenu(DependencyObject element, ContextMenu value) => element.SetValue(ContextMenuProperty, value);
        public static ContextMenu GetContextMenu(DependencyObject element) => (ContextMenu)element.GetValue(ContextMenuProperty);
    }
}

namespace System.ComponentModel
{
    public struct SortDescription
    {
        public SortDescription(string propertyName, ListSortDirection direction) { PropertyName = propertyName; Direction = direction; }
        public string PropertyName { get; }
        public ListSortDirection Direction { get; }
    }

    public class SortDescriptionCollection : ObservableCollection<SortDescription> { }
}

namespace System.Windows.Data
{
    /// <summary>
    /// A sorted view over a collection: enumerating it gives the source's items in SortDescriptions
    /// order; it tells its users when the source or an item's sort property changes.
    /// </summary>
    public sealed class PagedCollectionView : IEnumerable, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly IEnumerable source;
        private readonly List<INotifyPropertyChanged> watched = new List<INotifyPropertyChanged>();

        public PagedCollectionView(IEnumerable source)
        {
            this.source = source;
            if (source is INotifyCollectionChanged changing) { changing.CollectionChanged += (s, e) => Changed(); }
            SortDescriptions.CollectionChanged += (s, e) => Changed();
            Watch();
        }

        public SortDescriptionCollection SortDescriptions { get; } = new SortDescriptionCollection();
        public int Count => source.Cast<object>().Count();
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public IEnumerator GetEnumerator()
        {
            IEnumerable<object> items = source.Cast<object>();
            IOrderedEnumerable<object> ordered = null;
            foreach (SortDescription sort in SortDescriptions)
            {
                Func<object, object> key = item => item?.GetType().GetProperty(sort.PropertyName)?.GetValue(item);
                if (ordered == null)
                {
                    ordered = sort.Direction == ListSortDirection.Ascending ? items.OrderBy(key) : items.OrderByDescending(key);
                }
                else
                {
                    ordered = sort.Direction == ListSortDirection.Ascending ? ordered.ThenBy(key) : ordered.ThenByDescending(key);
                }
            }
            return (ordered ?? items).ToList().GetEnumerator();
        }

        private void Watch()
        {
            foreach (INotifyPropertyChanged item in watched) { item.PropertyChanged -= Item_PropertyChanged; }
            watched.Clear();
            foreach (INotifyPropertyChanged item in source.OfType<INotifyPropertyChanged>())
            {
                item.PropertyChanged += Item_PropertyChanged;
                watched.Add(item);
            }
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (SortDescriptions.Any(s => s.PropertyName == e.PropertyName)) { CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)); }
        }

        private void Changed()
        {
            Watch();
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Count"));
        }
    }
}
