/*
 * Builds a fresh or continuing app run through the plug-in host and records everything the host
 * prints into one shared writer. Each test creates a run and drives it with Do, which returns only
 * the text printed during that call. The test then inspects controls or the tournament object.
 * Test parallelization is off for the whole assembly because runs share the isolated store, the
 * current application and the settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using SilverlightPlugin;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TourneyManager.Tests
{
    /// <summary>Starts the app through the plug-in host's calls and keeps what it prints.</summary>
    public sealed class AppRun
    {
        private readonly StringWriter output = new StringWriter();

        private AppRun(bool keepStore, bool outOfBrowser, bool updateAvailable, string[] initParams)
        {
            // The culture is pinned so that formatted amounts such as "2,000 chips for $20"
            // compare the same on any machine.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
            CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("en-US");
            // Start and StartOutOfBrowser wipe the app's isolated store. Restart keeps it, so
            // files and settings saved by an earlier run are seen again.
            if (!keepStore)
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication()) { store.Remove(); }
            }
            // Each parameter splits at its first '=': "startView=/PayoutView" gives the key
            // "startView" and the value "/PayoutView". A repeated key makes ToDictionary throw.
            var parameters = initParams.ToDictionary(p => p.Split('=')[0], p => p.Substring(p.IndexOf('=') + 1));
            Host = PluginHost.Start(() => new App(), parameters, outOfBrowser, updateAvailable, output);
        }

        public PluginHost Host { get; }
        public App App => (App)Host.Application;
        public Common.Tourney.Tournament Tourney => App.Tournament;

        public static AppRun Start(params string[] initParams) => new AppRun(false, false, false, initParams);

        public static AppRun Restart(params string[] initParams) => new AppRun(true, false, false, initParams);

        public static AppRun StartOutOfBrowser(bool updateAvailable) => new AppRun(false, true, updateAvailable, new string[0]);

        /// <summary>Performs host actions, one a line, and returns what they printed.</summary>
        public string Do(params string[] actions)
        {
            // Marks where the writer ends now, so only the text printed by these actions is
            // returned.
            int start = output.GetStringBuilder().Length;
            foreach (string action in actions) { Host.Do(action); }
            return output.GetStringBuilder().ToString(start, output.GetStringBuilder().Length - start);
        }

        public string Show() => Do("show");

        /// <summary>Everything printed since the start.</summary>
        public string Output => output.ToString();

        public T Find<T>(string name) where T : class => (T)Host.Find(name);

        /// <summary>
        /// Advances the host's clock by the given seconds, so timed prompts and messages due in
        /// that span happen.
        /// </summary>
        public void Skip(double seconds) => Host.Skip(TimeSpan.FromSeconds(seconds));
    }
}
