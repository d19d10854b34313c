// Stand-in for the Silverlight plug-in: starts the app as the plug-in does (working directory = the
// app folder, App created, Startup raised with the InitParams), performs a person's actions on named
// elements, pumps the dispatcher, prints what the screen shows, and hands exceptions that escape
// app code to Application.UnhandledException. stubs/Host reads the actions from standard input;
// tests call the same methods.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using DevExpress.AgMenu;

namespace SilverlightPlugin
{
    public sealed class PluginHost
    {
        private static TextWriter output = Console.Out;
        private static readonly Queue<bool> answers = new Queue<bool>();

        internal static readonly List<ChildWindow> OpenWindows = new List<ChildWindow>();

        private PluginHost(Application application) { Application = application; }

        public Application Application { get; }

        /// <summary>
        /// Starts the app: the app folder becomes the working directory, the app is created, and
        /// Startup is raised with the initParams; then the dispatcher runs what is due.
        /// </summary>
        public static PluginHost Start(Func<Application> createApplication, IDictionary<string, string> initParams,
            bool outOfBrowser = false, bool updateAvailable = false, TextWriter writer = null)
        {
            output = writer ?? Console.Out;
            answers.Clear();
            OpenWindows.Clear();
            Deployment.Current = new Deployment();
            IsolatedStorageSettings.Reset();
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);

            Application application = createApplication();
            application.IsRunningOutOfBrowser = outOfBrowser;
            if (outOfBrowser) { application.InstallState = InstallState.Installed; }
            application.UpdateAvailable = updateAvailable;
            var host = new PluginHost(application);
            Guard(() => application.RaiseStartup(initParams ?? new Dictionary<string, string>()));
            host.Pump();
            return host;
        }

        public static void Write(string text) => output.WriteLine(text);

        internal static bool TakeAnswer() => answers.Count == 0 || answers.Dequeue();

        /// <summary>Runs app code; an exception that escapes it goes to Application.UnhandledException.</summary>
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                while (ex is TargetInvocationException && ex.InnerException != null) { ex = ex.InnerException; }
                if (Application.Current == null || !Application.Current.RaiseUnhandledException(ex))
                {
                    // Under the Silverlight plug-in, an exception that the app's
                    // UnhandledException handler leaves unhandled is passed to the plug-in's error
                    // reporting in the hosting page. Here it is only printed, and the host keeps
                    // running.
                    Write("[Unhandled] " + ex.GetType().Name + ": " + ex.Message);
                }
            }
        }

        public Page CurrentPage => FindFrame(null)?.Content as Page;

        public IReadOnlyList<ChildWindow> Windows => OpenWindows.ToList();

        /// <summary>Runs queued work and due timers.</summary>
        public void Pump() => Deployment.Current.Dispatcher.RunPending();

        /// <summary>Runs the dispatcher and its timers for that long, in real time.</summary>
        public void Wait(double seconds)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                Pump();
                DateTime now = DateTime.UtcNow;
                if (now >= end) { break; }
                TimeSpan sleep = TimeSpan.FromMilliseconds(50);
                DateTime? next = Deployment.Current.Dispatcher.NextDue;
                if (next.HasValue && next.Value - Deployment.Current.Dispatcher.Now < sleep) { sleep = next.Value - Deployment.Current.Dispatcher.Now; }
                if (end - now < sleep) { sleep = end - now; }
                if (sleep > TimeSpan.Zero) { System.Threading.Thread.Sleep(sleep); }
            }
        }

        /// <summary>Moves the dispatcher's clock on without waiting: timers due on the way run in order.</summary>
        public void Skip(TimeSpan span)
        {
            Dispatcher dispatcher = Deployment.Current.Dispatcher;
            DateTime target = dispatcher.Now + span;
            while (true)
            {
                Pump();
                DateTime? next = dispatcher.NextDue;
                if (next == null || next.Value > target) { break; }
                if (next.Value > dispatcher.Now) { dispatcher.Offset += next.Value - dispatcher.Now; }
            }
            if (target > dispatcher.Now) { dispatcher.Offset += target - dispatcher.Now; }
            Pump();
        }

        public void Exit() => Guard(() => Application.RaiseExit());

        /// <summary>Performs one action line (see README), then pumps the dispatcher.</summary>
        public void Do(string line)
        {
            string[] words = line.Trim().Split(' ');
            if (words[0].Length == 0) { return; }
            string rest(int from) => string.Join(" ", words.Skip(from));
            switch (words[0])
            {
                case "click": Guard(() => Click(words.ElementAtOrDefault(1), words.Length > 2 ? rest(2) : null)); break;
                case "type": Guard(() => Type(words.ElementAtOrDefault(1), rest(2))); break;
                case "select": Guard(() => Select(words.ElementAtOrDefault(1), rest(2))); break;
                case "edit": Guard(() => Edit(words.ElementAtOrDefault(1), int.Parse(words[2], CultureInfo.InvariantCulture), words[3], rest(4))); break;
                case "key": Guard(() => Key(words.ElementAtOrDefault(1), words.ElementAtOrDefault(2))); break;
                case "rightclick": Guard(() => RightClick(words.ElementAtOrDefault(1))); break;
                case "answer": answers.Enqueue(string.Equals(words.ElementAtOrDefault(1), "ok", StringComparison.OrdinalIgnoreCase)); break;
                case "wait": Wait(double.Parse(words[1], CultureInfo.InvariantCulture)); break;
                case "show": Show(); break;
                default: Write("unknown action: " + line); break;
            }
            Pump();
        }

        // ---- actions ----

        public void Click(string name, string item = null)
        {
            object element = item == null ? Find(name) : FindInEntry(name, item);
            if (element == null) { return; }
            for (var shown = element as FrameworkElement; shown != null; shown = shown.InheritanceParent as FrameworkElement)
            {
                if (shown.Visibility == Visibility.Collapsed)
                {
                    Write(name + " is not shown");
                    return;
                }
            }
            switch (element)
            {
                case ButtonBase button:
                    if (!button.IsEnabled) { Write(name + " is disabled"); return; }
                    button.OnClick();
                    break;
                case AgMenuItem menuItem:
                    menuItem.PerformClick();
                    break;
                case MenuItem menuItem:
                    menuItem.RaiseClick();
                    break;
                default:
                    MethodInfo close = element.GetType().GetMethod("Close", System.Type.EmptyTypes);
                    if (close == null) { Write("cannot click " + name); return; }
                    close.Invoke(element, null);
                    break;
            }
        }

        public void Type(string name, string text)
        {
            object element = Find(name);
            switch (element)
            {
                case null:
                    return;
                case TextBox box:
                    box.RaiseGotFocus();
                    // Silverlight in full-screen mode without elevated trust still accepts some
                    // navigation keys, such as the arrows, Space and Tab, and withholds only
                    // ordinary text entry. This host drops the whole typed text instead: the box
                    // has already received GotFocus, never receives LostFocus, and keeps its old
                    // value.
                    if (Application.Current.Host.Content.IsFullScreen && !Application.Current.HasElevatedPermissions)
                    {
                        Write("(keyboard input is blocked in fullscreen)");
                        return;
                    }
                    box.Text = text;
                    box.RaiseLostFocus();
                    box.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                    ReportErrors(name, box);
                    break;
                case RangeBase range:
                    range.Value = double.Parse(text, CultureInfo.InvariantCulture);
                    break;
                default:
                    Write("cannot type into " + name);
                    break;
            }
        }

        public void Select(string name, string item)
        {
            object element = Find(name);
            switch (element)
            {
                case null:
                    return;
                case DataGrid grid:
                    grid.SelectedIndex = int.Parse(item, CultureInfo.InvariantCulture);
                    break;
                case Selector selector:
                    if (int.TryParse(item, NumberStyles.Integer, CultureInfo.InvariantCulture, out int index)) { selector.SelectedIndex = index; break; }
                    object match = selector.ShownItems.FirstOrDefault(i => TextOf(selector.BuildContainer(i)) == item);
                    if (match == null) { Write("no item '" + item + "' in " + name); return; }
                    selector.SelectedItem = match;
                    break;
                case AgMenuItem menu:
                    AgMenuItem entry = Entries(menu).FirstOrDefault(e => EntryText(e) == item || EntryText(e).StartsWith(item + " ", StringComparison.Ordinal));
                    if (entry == null) { Write("no item '" + item + "' in " + name); return; }
                    entry.PerformClick();
                    break;
                default:
                    Write("cannot select in " + name);
                    break;
            }
        }

        public void Edit(string name, int row, string property, string value)
        {
            if (!(Find(name) is DataGrid grid)) { return; }
            DataGridRow gridRow = grid.Rows[row];
            DataGridColumn column = grid.Columns.FirstOrDefault(c => (c as DataGridBoundColumn)?.Binding?.Path.Path == property)
                ?? grid.Columns.OfType<DataGridTemplateColumn>().FirstOrDefault(c => EditorFor(c, gridRow, property) != null);
            if (column == null) { Write("no column bound to " + property + " in " + name); return; }
            grid.SelectedItem = gridRow.DataContext;
            grid.RaiseBeginningEdit(column, gridRow);
            FrameworkElement editor;
            if (column is DataGridBoundColumn bound)
            {
                var binding = new Binding(bound.Binding.Path.Path) { Mode = BindingMode.TwoWay, Converter = bound.Binding.Converter, ConverterParameter = bound.Binding.ConverterParameter, ValidatesOnExceptions = true };
                editor = new TextBox();
                editor.inheritanceParent = gridRow;
                editor.SetBinding(TextBox.TextProperty, binding);
            }
            else
            {
                editor = EditorFor((DataGridTemplateColumn)column, gridRow, property);
            }
            SetEditorValue(editor, value);
            grid.RaiseCellEditEnded(column, gridRow);
            ReportErrors(property, editor);
        }

        public void RightClick(string name)
        {
            UIElement element = name == "page" ? CurrentPage : Find(name) as UIElement;
            element?.RaiseMouseRightButtonDown(new MouseButtonEventArgs { OriginalSource = element });
        }

        public void Key(string name, string key)
        {
            UIElement element = name == "page" ? CurrentPage : Find(name) as UIElement;
            if (element == null) { return; }
            element.RaiseKeyDown(new KeyEventArgs { Key = (Key)Enum.Parse(typeof(Key), key, true), OriginalSource = element });
        }

        private static void SetEditorValue(FrameworkElement editor, string value)
        {
            switch (editor)
            {
                case TextBox box:
                    box.Text = value;
                    box.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                    break;
                case ToggleButton toggle:
                    toggle.IsChecked = bool.Parse(value);
                    break;
                case Selector selector:
                    selector.SelectedItem = selector.ShownItems.FirstOrDefault(i => TextOf(selector.BuildContainer(i)) == value);
                    break;
                case RangeBase range:
                    range.Value = double.Parse(value, CultureInfo.InvariantCulture);
                    break;
            }
        }

        private static FrameworkElement EditorFor(DataGridTemplateColumn column, DataGridRow row, string property)
        {
            DataTemplate template = column.CellEditingTemplate ?? column.CellTemplate;
            if (template == null) { return null; }
            var content = (FrameworkElement)template.LoadContent();
            content.inheritanceParent = row;
            content.RefreshBindingsDown();
            return Descendants(content).OfType<FrameworkElement>().FirstOrDefault(e => e.bindings.Any(b => b.ParentBinding.Path.Path == property));
        }

        private void ReportErrors(string name, FrameworkElement element)
        {
            foreach (ValidationError error in Validation.GetErrors(element)) { Write("[Validation] " + name + ": " + error.ErrorContent); }
        }

        // ---- finding elements ----

        private IEnumerable<FrameworkElement> Roots
        {
            get
            {
                for (int i = OpenWindows.Count - 1; i >= 0; i--) { yield return OpenWindows[i]; }
                if (CurrentPage != null) { yield return CurrentPage; }
                if (Application.RootVisual is FrameworkElement root) { yield return root; }
            }
        }

        /// <summary>The named element: looked up in open child windows, the current page, then the root visual.</summary>
        public object Find(string name)
        {
            foreach (FrameworkElement root in Roots)
            {
                foreach (FrameworkElement element in Descendants(root).OfType<FrameworkElement>())
                {
                    if (element.nameScope != null && element.nameScope.TryGetValue(name, out object found)) { return found; }
                }
            }
            Write("no such element: " + name);
            return null;
        }

        private object FindInEntry(string name, string item)
        {
            foreach (FrameworkElement root in Roots)
            {
                foreach (ItemsControl host in Descendants(root).OfType<FrameworkElement>().SelectMany(NamedItemsControls).Distinct())
                {
                    foreach (object data in host.ShownItems)
                    {
                        FrameworkElement container = host.BuildContainer(data);
                        if (TextOf(container) != item && !TextOf(container).StartsWith(item + " ", StringComparison.Ordinal)) { continue; }
                        object found = container.FindName(name);
                        if (found != null) { return found; }
                    }
                }
            }
            Write("no such element: " + name + " in an entry '" + item + "'");
            return null;
        }

        private static IEnumerable<ItemsControl> NamedItemsControls(FrameworkElement element)
        {
            if (element.nameScope == null) { return Enumerable.Empty<ItemsControl>(); }
            return element.nameScope.Values.OfType<ItemsControl>().Where(i => i.ItemTemplate != null);
        }

        internal static Frame FindFrame(string name)
        {
            FrameworkElement root = Application.Current?.RootVisual as FrameworkElement;
            if (root == null) { return null; }
            List<Frame> frames = Descendants(root).OfType<Frame>().ToList();
            return frames.FirstOrDefault(f => f.Name == name) ?? frames.FirstOrDefault();
        }

        /// <summary>The element and everything below it, with the menus and windows it owns.</summary>
        internal static IEnumerable<DependencyObject> Descendants(DependencyObject root)
        {
            var stack = new Stack<DependencyObject>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                DependencyObject current = stack.Pop();
                yield return current;
                if (!(current is FrameworkElement element)) { continue; }
                foreach (DependencyObject child in element.ChildrenOf.Reverse()) { stack.Push(child); }
                foreach (object owned in element.attachedValues.Values.OfType<FrameworkElement>()) { stack.Push((DependencyObject)owned); }
            }
        }

        private static IEnumerable<AgMenuItem> Entries(AgMenuItem menu)
        {
            if (menu.ItemsSource != null) { return menu.ShownItems.Select(menu.CreateEntry); }
            return menu.Items.OfType<AgMenuItem>();
        }

        private static string EntryText(AgMenuItem entry) => entry.Header is FrameworkElement header ? TextOf(header) : Convert.ToString(entry.Header, CultureInfo.CurrentCulture);

        // ---- show ----

        /// <summary>Prints what the screen shows: the root visual, the current page and every open child window.</summary>
        public void Show()
        {
            if (Application.RootVisual is FrameworkElement root)
            {
                Write("== " + root.GetType().Name);
                var lines = new List<string>();
                Collect(root, lines, stopAtFrame: true);
                lines.ForEach(Write);
            }
            Page page = CurrentPage;
            if (page != null)
            {
                Write("== page " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? string.Empty : " (" + page.Title + ")"));
                var lines = new List<string>();
                Collect(page, lines, stopAtFrame: false);
                lines.ForEach(Write);
            }
            foreach (ChildWindow window in OpenWindows.ToList())
            {
                Write("== window " + window.GetType().Name + (window.Title == null ? string.Empty : ": " + window.Title));
                var lines = new List<string>();
                Collect(window, lines, stopAtFrame: false);
                lines.ForEach(Write);
            }
        }

        /// <summary>The texts an element shows, joined (used to match an item by its text).</summary>
        internal static string TextOf(FrameworkElement element)
        {
            var lines = new List<string>();
            Collect(element, lines, stopAtFrame: false, labels: false);
            return string.Join(" ", lines);
        }

        private static void Collect(DependencyObject node, List<string> lines, bool stopAtFrame, bool labels = true)
        {
            if (node is UIElement ui && ui.Visibility == Visibility.Collapsed) { return; }
            string label(FrameworkElement e) => labels && !string.IsNullOrEmpty(e.Name) ? e.Name + ": " : string.Empty;
            switch (node)
            {
                case Frame frame:
                    if (stopAtFrame) { return; }
                    break;
                case TextBlock text:
                    if (text.Text.Length > 0) { lines.Add(label(text) + text.Text); }
                    return;
                case TextBox box:
                    string errors = string.Join("; ", Validation.GetErrors(box).Select(e => e.ErrorContent));
                    lines.Add(label(box) + "[" + box.Text + "]" + (errors.Length > 0 ? " (error: " + errors + ")" : string.Empty));
                    return;
                case ToggleButton toggle:
                    lines.Add(((toggle.IsChecked == true ? "[x] " : "[ ] ") + (toggle.Content as string ?? toggle.Name)).TrimEnd());
                    return;
                case HyperlinkButton link:
                    string state = VisualStateManager.GetState(link) == "ActiveLink" ? " *" : string.Empty;
                    lines.Add("<" + (link.Content as string ?? link.Name) + ">" + state);
                    return;
                case ButtonBase button:
                    if (button.Content is string caption) { lines.Add("(" + caption + ")" + (button.IsEnabled ? string.Empty : " disabled")); return; }
                    break;
                case ProgressBar bar:
                    lines.Add(label(bar) + string.Format(CultureInfo.InvariantCulture, "{0:0}/{1:0}", bar.Value, bar.Maximum));
                    return;
                case RangeBase range:
                    lines.Add(label(range) + range.Value.ToString(CultureInfo.InvariantCulture));
                    return;
                case DataGrid grid:
                    foreach (DataGridRow row in grid.Rows)
                    {
                        var cells = grid.Columns.Where(c => c.Visibility == Visibility.Visible).Select(c => CellText(c, row));
                        lines.Add(label(grid) + "row " + row.Index + (Equals(grid.SelectedItem, row.DataContext) ? " (selected)" : string.Empty) + ": " + string.Join(" | ", cells));
                    }
                    return;
                case AgMenuBase menu:
                    if (menu is AgPopupMenu popup && !popup.IsOpen) { return; }
                    CollectMenu(menu.Items, lines);
                    return;
                case ContextMenu context:
                    if (!context.IsOpen) { return; }
                    break;
                case ItemsControl items when items.ItemsSource != null || items.ItemTemplate != null:
                    IList<object> shown = items.ShownItems;
                    for (int i = 0; i < shown.Count; i++)
                    {
                        string text = TextOf(items.BuildContainer(shown[i]));
                        bool selected = items is Selector s && Equals(s.SelectedItem, shown[i]);
                        if (labels) { lines.Add(label(items) + "- " + text + (selected ? " (selected)" : string.Empty)); }
                        else if (selected || !(items is ComboBox)) { lines.Add(text); }
                    }
                    return;
            }
            if (node is FrameworkElement element)
            {
                foreach (DependencyObject child in element.ChildrenOf) { Collect(child, lines, stopAtFrame, labels); }
            }
        }

        private static void CollectMenu(IEnumerable items, List<string> lines)
        {
            var headers = new List<string>();
            var open = new List<AgMenuItem>();
            foreach (object item in items)
            {
                if (item is AgMenuItem menuItem && menuItem.Visibility == Visibility.Visible)
                {
                    headers.Add(EntryText(menuItem) + (menuItem.IsCheckable ? (menuItem.IsChecked ? " [x]" : " [ ]") : string.Empty));
                    if (menuItem.IsSubMenuOpen) { open.Add(menuItem); }
                }
            }
            if (headers.Count > 0) { lines.Add("[menu] " + string.Join(" | ", headers)); }
            foreach (AgMenuItem menuItem in open)
            {
                lines.Add("[" + EntryText(menuItem) + "]");
                if (menuItem.ItemsSource != null)
                {
                    foreach (AgMenuItem entry in Entries(menuItem)) { lines.Add("  " + EntryText(entry)); }
                    continue;
                }
                CollectMenu(menuItem.Items, lines);
                foreach (FrameworkElement content in menuItem.Items.OfType<FrameworkElement>().Where(e => !(e is AgMenuItem))) { Collect(content, lines, false); }
            }
        }

        private static string CellText(DataGridColumn column, DataGridRow row)
        {
            if (column is DataGridBoundColumn bound && bound.Binding != null)
            {
                var text = new TextBlock();
                text.inheritanceParent = row;
                text.SetBinding(TextBlock.TextProperty, bound.Binding);
                return text.Text;
            }
            if (column is DataGridTemplateColumn template && template.CellTemplate != null)
            {
                var content = (FrameworkElement)template.CellTemplate.LoadContent();
                content.inheritanceParent = row;
                content.RefreshBindingsDown();
                return TextOf(content);
            }
            return string.Empty;
        }
    }
}
