// Stand-in for the Silverlight 4 application model (System.Windows.Application, Deployment, the
// plug-in's Content, install and update), the dispatcher and DispatcherTimer (one UI thread; they run
// when the host pumps), the browser bridge (System.Windows.Browser) and IsolatedStorageSettings (kept
// in the real isolated store so settings last from run to run).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Windows.Interop;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Xml.Linq;

namespace System.Windows
{
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class StartupEventArgs : EventArgs
    {
        internal StartupEventArgs(IDictionary<string, string> initParams) { InitParams = initParams; }
        public IDictionary<string, string> InitParams { get; }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        internal ApplicationUnhandledExceptionEventArgs(Exception exception) { ExceptionObject = exception; }
        public Exception ExceptionObject { get; }
        public bool Handled { get; set; }
    }

    public delegate void CheckAndDownloadUpdateCompletedEventHandler(object sender, CheckAndDownloadUpdateCompletedEventArgs e);

    public class CheckAndDownloadUpdateCompletedEventArgs : EventArgs
    {
        internal CheckAndDownloadUpdateCompletedEventArgs(bool updateAvailable, Exception error) { UpdateAvailable = updateAvailable; Error = error; }
        public bool UpdateAvailable { get; }
        public Exception Error { get; }
    }

    public interface IApplicationService
    {
        void StartService(ApplicationServiceContext context);
        void StopService();
    }

    public class ApplicationServiceContext
    {
        internal ApplicationServiceContext(IDictionary<string, string> parameters) { ApplicationInitParams = parameters; }
        public IDictionary<string, string> ApplicationInitParams { get; }
    }

    public class Application
    {
        private UIElement rootVisual;
        private InstallState installState;

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public SilverlightHost Host { get; } = new SilverlightHost();
        public bool IsRunningOutOfBrowser { get; internal set; }
        public bool HasElevatedPermissions { get; internal set; }
        internal bool UpdateAvailable { get; set; }

        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;
        public event EventHandler InstallStateChanged;
        public event CheckAndDownloadUpdateCompletedEventHandler CheckAndDownloadUpdateCompleted;

        /// <summary>Set once; the plug-in then shows it (Loaded is raised on the dispatcher).</summary>
        public UIElement RootVisual
        {
            get => rootVisual;
            set
            {
                if (rootVisual != null) { throw new InvalidOperationException("RootVisual can only be set once."); }
                rootVisual = value;
                if (rootVisual is FrameworkElement element) { Deployment.Current.Dispatcher.BeginInvoke(element.RaiseLoaded); }
            }
        }

        public InstallState InstallState
        {
            get => installState;
            internal set
            {
                if (installState == value) { return; }
                installState = value;
                InstallStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Asks the host; on OK returns true and then moves InstallState to Installed.</summary>
        public bool Install()
        {
            if (installState == InstallState.Installed) { throw new InvalidOperationException("The application is already installed."); }
            SilverlightPlugin.PluginHost.Write("[Install] Install this application onto this computer?");
            if (!SilverlightPlugin.PluginHost.TakeAnswer()) { return false; }
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                InstallState = InstallState.Installing;
                InstallState = InstallState.Installed;
            });
            return true;
        }

        public void CheckAndDownloadUpdateAsync()
        {
            // Reports the app's UpdateAvailable flag with no error on the next pump, while
            // Silverlight checks the origin server and downloads any newer package before it
            // raises this event.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
                CheckAndDownloadUpdateCompleted?.Invoke(this, new CheckAndDownloadUpdateCompletedEventArgs(UpdateAvailable, null)));
        }

        internal void RaiseStartup(IDictionary<string, string> initParams)
        {
            foreach (IApplicationService service in ApplicationLifetimeObjects.OfType<IApplicationService>())
            {
                service.StartService(new ApplicationServiceContext(initParams));
            }
            Startup?.Invoke(this, new StartupEventArgs(initParams));
        }

        internal void RaiseExit()
        {
            Exit?.Invoke(this, EventArgs.Empty);
            foreach (IApplicationService service in ApplicationLifetimeObjects.OfType<IApplicationService>()) { service.StopService(); }
        }

        /// <summary>Hands an exception that escaped app code to UnhandledException; true when handled.</summary>
        internal bool RaiseUnhandledException(Exception exception)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(exception);
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }

        /// <summary>Loads the component's XAML (embedded by the build step) into it.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XDocument document = XDocument.Load(OpenResource(resourceLocator) ?? throw new ArgumentException("No XAML at " + resourceLocator));
            Markup.XamlLoader.LoadInto(component, document.Root);
        }

        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            Stream stream = OpenResource(uriResource);
            return stream == null ? null : new StreamResourceInfo(stream, "application/xaml+xml");
        }

        internal static Stream OpenResource(Uri uri)
        {
            string text = uri.OriginalString;
            string assemblyName = null;
            int component = text.IndexOf(";component/", StringComparison.Ordinal);
            if (component >= 0)
            {
                assemblyName = text.Substring(0, component).TrimStart('/');
                text = text.Substring(component + ";component/".Length);
            }
            text = text.TrimStart('/');
            IEnumerable<Assembly> assemblies = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => assemblyName == null ? Current != null && a == Current.GetType().Assembly : a.GetName().Name == assemblyName);
            foreach (Assembly assembly in assemblies)
            {
                string name = assembly.GetManifestResourceNames()
                    .FirstOrDefault(n => string.Equals(n.Replace('\\', '/'), text, StringComparison.OrdinalIgnoreCase));
                if (name != null) { return assembly.GetManifestResourceStream(name); }
            }
            return null;
        }
    }

    public class Deployment
    {
        public static Deployment Current { get; internal set; } = new Deployment();
        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType) { Stream = stream; ContentType = contentType; }
        public Stream Stream { get; }
        public string ContentType { get; }
    }
}

namespace System.Windows.Interop
{
    public enum FullScreenOptions { None, StaysFullScreenWhenUnfocused }

    public class SilverlightHost
    {
        public Content Content { get; } = new Content();
        public Uri Source { get; } = new Uri("http://localhost/ClientBin/TourneyManager.xap");

    }

    public class Content
    {
        private bool isFullScreen;

        /// <summary>
        /// Fixed at 1024 by 768 here, and Resized is never raised in this class, while Silverlight
        /// tracks the plug-in's real size.
        /// </summary>
        public double ActualWidth { get; internal set; } = 1024;
        public double ActualHeight { get; internal set; } = 768;
        public FullScreenOptions FullScreenOptions { get; set; }
        public event EventHandler FullScreenChanged;
        public event EventHandler Resized;

        public bool IsFullScreen
        {
            get => isFullScreen;
            // Any caller may switch full screen here, while Silverlight ignores a request to enter
            // full screen that does not come from a user-initiated event.
            set
            {
                if (isFullScreen == value) { return; }
                isFullScreen = value;
                FullScreenChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}

namespace System.Windows.Threading
{
    public class DispatcherOperation { }

    /// <summary>
    /// The one UI thread's queue. Work runs when the host pumps; timers fall due on the dispatcher's
    /// clock (real time, which a test may move on with PluginHost.Skip).
    /// </summary>
    public class Dispatcher
    {
        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly List<Scheduled> scheduled = new List<Scheduled>();
        private long sequence;

        internal TimeSpan Offset { get; set; }
        internal DateTime Now => DateTime.UtcNow + Offset;

        /// <summary>
        /// Always true in this stub, unlike Silverlight, where it is false on any thread but the UI
        /// thread.
        /// </summary>
        public bool CheckAccess() => true;

        public DispatcherOperation BeginInvoke(Action a)
        {
            queue.Enqueue(a);
            return new DispatcherOperation();
        }

        public DispatcherOperation BeginInvoke(Delegate d, params object[] args)
        {
            queue.Enqueue(() => d.DynamicInvoke(args));
            return new DispatcherOperation();
        }

        internal object Schedule(TimeSpan delay, Action action)
        {
            var item = new Scheduled { Due = Now + delay, Action = action, Order = sequence++ };
            scheduled.Add(item);
            return item;
        }

        internal void Cancel(object item) => scheduled.Remove((Scheduled)item);

        internal DateTime? NextDue => scheduled.Count == 0 ? (DateTime?)null : scheduled.Min(s => s.Due);

        /// <summary>Runs queued work and every timer that is due, until nothing more is.</summary>
        internal void RunPending()
        {
            while (true)
            {
                if (queue.Count > 0)
                {
                    SilverlightPlugin.PluginHost.Guard(queue.Dequeue());
                    continue;
                }
                DateTime now = Now;
                Scheduled due = scheduled.Where(s => s.Due <= now).OrderBy(s => s.Due).ThenBy(s => s.Order).FirstOrDefault();
                if (due == null) { return; }
                scheduled.Remove(due);
                SilverlightPlugin.PluginHost.Guard(due.Action);
            }
        }

        private sealed class Scheduled
        {
            internal DateTime Due;
            internal Action Action;
            internal long Order;
        }
    }

    public class DispatcherTimer
    {
        private object pending;

        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            IsEnabled = true;
            Reschedule();
        }

        public void Stop()
        {
            IsEnabled = false;
            if (pending != null) { Deployment.Current.Dispatcher.Cancel(pending); }
            pending = null;
        }

        private void Reschedule()
        {
            Dispatcher dispatcher = Deployment.Current.Dispatcher;
            if (pending != null) { dispatcher.Cancel(pending); }
            pending = dispatcher.Schedule(Interval, OnTick);
        }

        private void OnTick()
        {
            pending = null;
            if (!IsEnabled) { return; }
            Reschedule();
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();
        public static HtmlDocument Document { get; } = new HtmlDocument();
        /// <summary>
        /// Fixed true here, while Silverlight reports false when the hosting page disables HTML
        /// access or the app runs out of browser.
        /// </summary>
        public static bool IsEnabled => true;
    }

    public class HtmlWindow
    {
        /// <summary>Prints the script the app runs in the hosting page.</summary>
        public object Eval(string code)
        {
            SilverlightPlugin.PluginHost.Write("[Eval] " + code);
            return null;
        }

        /// <summary>
        /// Writes the address and ignores target, while Silverlight opens the address in the named
        /// browser window or frame.
        /// </summary>
        public void Navigate(Uri navigateToUri, string target) => SilverlightPlugin.PluginHost.Write("[Browser] " + navigateToUri);
    }

    public class HtmlDocument
    {
        public Uri DocumentUri { get; } = new Uri("http://localhost/TourneyManager.html");
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// Silverlight's per-application settings, kept in a file of the real isolated store so they last
    /// from run to run. Values are the primitive types the app stores.
    /// </summary>
    public sealed class IsolatedStorageSettings : IEnumerable<KeyValuePair<string, object>>
    {
        private const string FileName = "__ApplicationSettings.xml";
        private static IsolatedStorageSettings applicationSettings;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings => applicationSettings ?? (applicationSettings = Load());

        /// <summary>Drops the loaded settings, so the next start reads them from the store again.</summary>
        internal static void Reset() => applicationSettings = null;

        public object this[string key]
        {
            get => values[key];
            set => values[key] = value;
        }

        public int Count => values.Count;
        public ICollection Keys => values.Keys;
        public ICollection Values => values.Values;

        public void Add(string key, object value) => values.Add(key, value);
        public bool Contains(string key) => values.ContainsKey(key);
        public bool Remove(string key) => values.Remove(key);
        public void Clear() => values.Clear();

        public bool TryGetValue<T>(string key, out T value)
        {
            if (values.TryGetValue(key, out object found) && found is T typed)
            {
                value = typed;
                return true;
            }
            value = default(T);
            return false;
        }

        public void Save()
        {
            // Each value is kept as invariant text plus its type's full name and is rebuilt with
            // Convert.ChangeType on load, so only convertible values come back. Silverlight
            // serializes settings with the data contract serializer instead.
            var root = new XElement("Settings", values.Select(v => new XElement("Setting",
                new XAttribute("Key", v.Key),
                new XAttribute("Type", v.Value?.GetType().FullName ?? string.Empty),
                Convert.ToString(v.Value, CultureInfo.InvariantCulture))));
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = new IsolatedStorageFileStream(FileName, FileMode.Create, store))
            {
                root.Save(stream);
            }
        }

        private static IsolatedStorageSettings Load()
        {
            var settings = new IsolatedStorageSettings();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName)) { return settings; }
                using (var stream = new IsolatedStorageFileStream(FileName, FileMode.Open, store))
                {
                    foreach (XElement setting in XElement.Load(stream).Elements("Setting"))
                    {
                        Type type = Type.GetType((string)setting.Attribute("Type"));
                        object value = type == null ? null : Convert.ChangeType(setting.Value, type, CultureInfo.InvariantCulture);
                        settings.values[(string)setting.Attribute("Key")] = value;
                    }
                }
            }
            return settings;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => values.GetEnumerator();
    }
}
