// Stand-in for the Microsoft Silverlight Analytics Framework (Microsoft.WebAnalytics): the
// AnalyticsEvent, the WebAnalyticsService that App.xaml starts, and the exported "Log" action, which
// here prints each event. CompositionInitializer.SatisfyImports composes with the real
// System.ComponentModel.Composition package over the framework's and the app's assemblies.
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows;

namespace Microsoft.WebAnalytics
{
    public class AnalyticsEvent
    {
        public string Name { get; set; }
        public string ActionValue { get; set; }
        public string ObjectType { get; set; }
    }

    public class WebAnalyticsService : IApplicationService
    {
        public void StartService(ApplicationServiceContext context) { }

        public void StopService() { }
    }

    /// <summary>Exports the "Log" action the app imports.</summary>
    public sealed class AnalyticsLog
    {
        [Export("Log")]
        public Action<AnalyticsEvent> Log => e =>
            SilverlightPlugin.PluginHost.Write("[Analytics] " + e.Name + ": " + e.ActionValue + " (" + e.ObjectType + ")");
    }
}

namespace System.ComponentModel.Composition
{
    public static class CompositionInitializer
    {
        /// <summary>Fills the part's imports from the exports of the framework and the part's assembly.</summary>
        public static void SatisfyImports(object attributedPart)
        {
            using (var catalog = new AggregateCatalog(
                new AssemblyCatalog(typeof(Microsoft.WebAnalytics.AnalyticsEvent).Assembly),
                new AssemblyCatalog(attributedPart.GetType().Assembly)))
            using (var container = new CompositionContainer(catalog))
            {
                container.SatisfyImportsOnce(attributedPart);
            }
        }
    }
}
