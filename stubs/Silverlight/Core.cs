// Stand-in for the Silverlight 4 runtime's element model (System.Windows): dependency objects,
// elements with an inherited DataContext, name scopes, routed input events and the small value types.
// No drawing and no layout: an ActualWidth is the Width set, else 0 (the root visual takes the
// plug-in's size).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows
{
    public class DependencyProperty
    {
        internal DependencyProperty(string name, Type propertyType, Type ownerType, bool attached)
        {
            Name = name;
            PropertyType = propertyType;
            OwnerType = ownerType;
            IsAttached = attached;
        }

        internal string Name { get; }
        internal Type PropertyType { get; }
        internal Type OwnerType { get; }
        internal bool IsAttached { get; }

        public static readonly object UnsetValue = new object();

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            // Metadata is dropped here, so no default value or change callback is kept.
            // Silverlight stores the metadata and calls its callback on every change.
            return new DependencyProperty(name, propertyType, ownerType, false);
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return new DependencyProperty(name, propertyType, ownerType, true);
        }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
        public object DefaultValue { get; }
    }

    public class DependencyObject
    {
        internal readonly Dictionary<DependencyProperty, object> attachedValues = new Dictionary<DependencyProperty, object>();
        internal readonly List<BindingExpression> bindings = new List<BindingExpression>();

        public Dispatcher Dispatcher => Deployment.Current.Dispatcher;

        /// <summary>
        /// This stub always returns true. Silverlight returns false on any thread other than the UI
        /// thread.
        /// </summary>
        public bool CheckAccess() => true;

        public object GetValue(DependencyProperty dp)
        {
            if (!dp.IsAttached)
            {
                // This stub reads a plain property through the public CLR property of the same
                // name, by reflection. Silverlight keeps such values in its own value store.
                return GetType().GetProperty(dp.Name).GetValue(this);
            }
            // An attached value that was never set gives null here. Silverlight gives the default
            // value from the property's metadata.
            return attachedValues.TryGetValue(dp, out object value) ? value : null;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            if (!dp.IsAttached)
            {
                GetType().GetProperty(dp.Name).SetValue(this, value);
                return;
            }
            attachedValues[dp] = value;
        }

        /// <summary>Sets a stand-in property's field and tells two-way bindings on it.</summary>
        internal bool Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) { return false; }
            field = value;
            OnValueChanged(name);
            return true;
        }

        internal virtual void OnValueChanged(string name)
        {
            foreach (BindingExpression b in bindings.ToList())
            {
                if (b.TargetProperty == name) { b.OnTargetChanged(); }
            }
        }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue) { OldValue = oldValue; NewValue = newValue; }
        public T OldValue { get; }
        public T NewValue { get; }
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextWrapping { NoWrap, Wrap }
    public enum InstallState { NotInstalled, Installing, Installed, Failed }
    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }
    public enum GridUnitType { Auto, Pixel, Star }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public override string ToString() => X.ToString(CultureInfo.InvariantCulture) + "," + Y.ToString(CultureInfo.InvariantCulture);
    }

    public struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
    }

    public struct Duration
    {
        private readonly TimeSpan? timeSpan;
        public Duration(TimeSpan timeSpan) { this.timeSpan = timeSpan; }
        public bool HasTimeSpan => timeSpan.HasValue;
        /// <summary>
        /// For Automatic, this stub gives zero. Silverlight's Duration.TimeSpan throws when there
        /// is no time span.
        /// </summary>
        public TimeSpan TimeSpan => timeSpan ?? TimeSpan.Zero;
        public static Duration Automatic => new Duration();
    }

    public struct FontWeight
    {
        internal int Weight;
        public override string ToString() => Weight.ToString(CultureInfo.InvariantCulture);
    }

    public static class FontWeights
    {
        public static FontWeight Normal => new FontWeight { Weight = 400 };
        public static FontWeight SemiBold => new FontWeight { Weight = 600 };
        public static FontWeight Bold => new FontWeight { Weight = 700 };
    }

    public class UIElement : DependencyObject
    {
        private Visibility visibility;
        private double opacity = 1;

        public Visibility Visibility { get => visibility; set => Set(ref visibility, value); }
        public double Opacity { get => opacity; set => Set(ref opacity, value); }

        public event MouseButtonEventHandler MouseRightButtonDown;
        public event KeyEventHandler KeyDown;
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;

        /// <summary>No layout: every element sits at the root's origin.</summary>
        public GeneralTransform TransformToVisual(UIElement visual) => new GeneralTransform();

        internal virtual UIElement RouteParent => null;

        internal void RaiseMouseRightButtonDown(MouseButtonEventArgs e)
        {
            for (UIElement element = this; element != null && !e.Handled; element = element.RouteParent)
            {
                element.MouseRightButtonDown?.Invoke(element, e);
            }
        }

        internal void RaiseKeyDown(KeyEventArgs e)
        {
            for (UIElement element = this; element != null && !e.Handled; element = element.RouteParent)
            {
                element.KeyDown?.Invoke(element, e);
            }
        }

        /// <summary>
        /// GotFocus and LostFocus reach only this element here. Silverlight bubbles both up the
        /// element tree.
        /// </summary>
        internal void RaiseGotFocus() => GotFocus?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        internal void RaiseLostFocus() => LostFocus?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
    }

    public class FrameworkElement : UIElement
    {
        private object dataContext;
        private bool hasDataContext;
        private DependencyObject parent;
        private double width = double.NaN;
        private double height = double.NaN;
        internal Dictionary<string, object> nameScope;
        internal DependencyObject inheritanceParent;

        public string Name { get; set; }
        public double Width { get => width; set => Set(ref width, value); }
        public double Height { get => height; set => Set(ref height, value); }
        public double MaxHeight { get; set; } = double.PositiveInfinity;
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;
        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;

        /// <summary>The Width set, else 0; the root visual has the plug-in's size.</summary>
        public double ActualWidth
        {
            get
            {
                if (!double.IsNaN(width)) { return width; }
                return Application.Current != null && Application.Current.RootVisual == this ? Application.Current.Host.Content.ActualWidth : 0;
            }
        }

        public double ActualHeight
        {
            get
            {
                if (!double.IsNaN(height)) { return height; }
                return Application.Current != null && Application.Current.RootVisual == this ? Application.Current.Host.Content.ActualHeight : 0;
            }
        }

        private ResourceDictionary resources;
        public ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary()); }
            set { resources = value; }
        }

        public DependencyObject Parent => parent;

        public event RoutedEventHandler Loaded;
        public event EventHandler LayoutUpdated;

        public object DataContext
        {
            get
            {
                if (hasDataContext) { return dataContext; }
                return (InheritanceParent as FrameworkElement)?.DataContext;
            }
            set
            {
                hasDataContext = true;
                if (!Equals(dataContext, value) || value == null)
                {
                    dataContext = value;
                    RefreshBindingsDown();
                }
            }
        }

        internal DependencyObject InheritanceParent => parent ?? inheritanceParent;

        internal override UIElement RouteParent => InheritanceParent as UIElement;

        internal void SetParent(DependencyObject newParent)
        {
            if (parent == newParent) { return; }
            parent = newParent;
            RefreshBindingsDown();
        }

        /// <summary>The elements below this one (the logical tree is the visual tree here).</summary>
        internal virtual IEnumerable<DependencyObject> ChildrenOf => Enumerable.Empty<DependencyObject>();

        internal void RefreshBindingsDown()
        {
            foreach (BindingExpression b in bindings.ToList()) { b.Refresh(); }
            foreach (FrameworkElement child in ChildrenOf.OfType<FrameworkElement>().ToList())
            {
                if (!child.hasDataContext || child.bindings.Any(b => b.TargetProperty == "DataContext"))
                {
                    child.RefreshBindingsDown();
                }
            }
            RefreshOwnedObjects();
        }

        /// <summary>Objects an element owns outside its children (menu icons, context menus).</summary>
        internal virtual void RefreshOwnedObjects()
        {
            foreach (object value in attachedValues.Values)
            {
                if (value is FrameworkElement element && element.InheritanceParent == this) { element.RefreshBindingsDown(); }
            }
        }

        public BindingExpression SetBinding(DependencyProperty dp, Binding binding)
        {
            bindings.RemoveAll(b => b.TargetProperty == dp.Name);
            var expression = new BindingExpression(this, dp.Name, binding);
            bindings.Add(expression);
            expression.Refresh();
            return expression;
        }

        public BindingExpression GetBindingExpression(DependencyProperty dp)
        {
            return bindings.FirstOrDefault(b => b.TargetProperty == dp.Name);
        }

        public object FindName(string name)
        {
            for (DependencyObject element = this; element != null; element = (element as FrameworkElement)?.InheritanceParent)
            {
                if (element is FrameworkElement fe && fe.nameScope != null && fe.nameScope.TryGetValue(name, out object found))
                {
                    return found;
                }
            }
            return null;
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            foreach (FrameworkElement child in ChildrenOf.OfType<FrameworkElement>().ToList()) { child.RaiseLoaded(); }
        }

        internal void RaiseLayoutUpdated() => LayoutUpdated?.Invoke(this, EventArgs.Empty);

        /// <summary>Finds a resource up the tree, then in the application.</summary>
        internal object FindResource(object key)
        {
            for (DependencyObject element = this; element != null; element = (element as FrameworkElement)?.InheritanceParent)
            {
                if (element is FrameworkElement fe && fe.resources != null && fe.resources.Contains(key)) { return fe.resources[key]; }
            }
            return Application.Current?.Resources.Contains(key) == true ? Application.Current.Resources[key] : null;
        }
    }

    public class ResourceDictionary : DependencyObject, System.Collections.IEnumerable
    {
        private readonly Dictionary<object, object> items = new Dictionary<object, object>();

        public object this[object key]
        {
            get { return items.TryGetValue(key, out object value) ? value : null; }
            set { items[key] = value; }
        }

        public void Add(object key, object value) => items[key] = value;
        public bool Contains(object key) => items.ContainsKey(key);
        public int Count => items.Count;
        internal IEnumerable<object> Values => items.Values;
        public System.Collections.IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A collection of elements that makes its owner their parent.</summary>
    public class ElementCollection<T> : ObservableCollection<T>
    {
        private readonly DependencyObject owner;

        internal ElementCollection(DependencyObject owner) { this.owner = owner; }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            (item as FrameworkElement)?.SetParent(owner);
        }

        protected override void RemoveItem(int index)
        {
            (this[index] as FrameworkElement)?.SetParent(null);
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, T item)
        {
            (this[index] as FrameworkElement)?.SetParent(null);
            base.SetItem(index, item);
            (item as FrameworkElement)?.SetParent(owner);
        }

        protected override void ClearItems()
        {
            foreach (T item in this) { (item as FrameworkElement)?.SetParent(null); }
            base.ClearItems();
        }
    }

    public class UIElementCollection : ElementCollection<UIElement>
    {
        internal UIElementCollection(DependencyObject owner) : base(owner) { }
    }

    /// <summary>Moves elements between visual states; here it only remembers the state.</summary>
    public static class VisualStateManager
    {
        internal static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Controls.Control, string> States =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Controls.Control, string>();

        public static bool GoToState(Controls.Control control, string stateName, bool useTransitions)
        {
            States.AddOrUpdate(control, stateName);
            // This stub returns true even for a state name the control never defines. Silverlight
            // returns false when no such state is found.
            return true;
        }

        internal static string GetState(Controls.Control control) => States.TryGetValue(control, out string state) ? state : null;
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) => Show(messageBoxText, string.Empty, MessageBoxButton.OK);

        /// <summary>Prints the box and returns the host's next answer (OK unless told otherwise).</summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            SilverlightPlugin.PluginHost.Write("[MessageBox] " + caption + ": " + messageBoxText);
            bool ok = SilverlightPlugin.PluginHost.TakeAnswer();
            return ok ? MessageBoxResult.OK : (button == MessageBoxButton.OK ? MessageBoxResult.OK : MessageBoxResult.Cancel);
        }
    }

    public static class Clipboard
    {
        private static string text = string.Empty;

        public static void SetText(string text)
        {
            // This stub stores the text on every call. Silverlight allows it only during a
            // user-initiated event or with elevated trust, and otherwise throws a
            // SecurityException.
            Clipboard.text = text;
            SilverlightPlugin.PluginHost.Write("[Clipboard]" + Environment.NewLine + text);
        }

        public static string GetText() => text;
    }
}

namespace System.Windows.Input
{
    public enum Key
    {
        None, Back, Tab, Enter, Shift, Ctrl, Alt, CapsLock, Escape, Space, PageUp, PageDown, End, Home,
        Left, Up, Right, Down, Insert, Delete,
        D0, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, Unknown
    }

    public class KeyEventArgs : RoutedEventArgs
    {
        public Key Key { get; internal set; }
        public bool Handled { get; set; }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public class MouseEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// This stub always gives the origin. Silverlight gives the pointer's position relative to
        /// the element.
        /// </summary>
        public Point GetPosition(UIElement relativeTo) => new Point(0, 0);
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        public bool Handled { get; set; }
    }

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}
