using System.IO.IsolatedStorage;

namespace TourneyManager.Common
{
    /// <summary>
    /// Reads and writes app settings kept in the application's isolated storage settings, so
    /// they last from run to run.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// The stored value for the key, or defaultValue when nothing is stored under it.
        /// </summary>
        public static T Read<T>(string key, T defaultValue)
        {
            T value;
            if (IsolatedStorageSettings.ApplicationSettings.TryGetValue<T>(key, out value))
            {
                return value;
            }

            return defaultValue;
        }

        /// <summary>
        /// Stores the value under the key, replacing any earlier one, and saves the settings.
        /// </summary>
        public static void Write<T>(string key, T value)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            settings[key] = value;
            settings.Save();
        }
    }
}
