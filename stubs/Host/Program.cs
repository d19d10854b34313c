// Stand-in for the Silverlight plug-in (see stubs/Silverlight/PluginHost.cs):
//   dotnet run --project stubs/Host -- [--out-of-browser] [--update-available] [name=value ...]
// starts the app with the name=value pairs as InitParams and reads one action a line from standard
// input; end of input ends the app.
using System;
using System.Collections.Generic;
using SilverlightPlugin;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            bool outOfBrowser = false;
            bool updateAvailable = false;
            var initParams = new Dictionary<string, string>();
            foreach (string arg in args)
            {
                if (arg == "--out-of-browser") { outOfBrowser = true; }
                else if (arg == "--update-available") { updateAvailable = true; }
                else if (arg.Contains("=")) { initParams[arg.Substring(0, arg.IndexOf('='))] = arg.Substring(arg.IndexOf('=') + 1); }
            }

            PluginHost host = PluginHost.Start(() => new TourneyManager.App(), initParams, outOfBrowser, updateAvailable);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                host.Do(line);
            }
            host.Exit();
        }
    }
}
