/*
 * Exposes one shared ChipCalculatorViewStrings instance to data binding through the
 * LocalizedStrings property. PropertyChanged lets bound views refresh when that property is
 * assigned. Subscriptions are added and removed with a lock-free compare-and-swap loop rather than
 * a lock.
 */
namespace StringLocalization
{
    using System.ComponentModel;
    
    public class CustomResources : INotifyPropertyChanged
    {
        /// <summary>
        /// A static instance of the ChipCalculatorViewStrings class
        /// for accessing the strings that the application
        /// will expose for binding.
        /// </summary>
        private static TourneyManager.Chips.Resources.ChipCalculatorViewStrings _strings = new TourneyManager.Chips.Resources.ChipCalculatorViewStrings();

        /// <summary>
        /// Gets the LocalizedStrings instance
        /// </summary>
        public TourneyManager.Chips.Resources.ChipCalculatorViewStrings LocalizedStrings
        {
            get
            {
                // Returns the static field, so every CustomResources object hands out the same
                // strings instance.
                return _strings;
            }
            set
            {
                // Nothing is stored: any assigned value, null included, is discarded and only a
                // change notification for LocalizedStrings is raised, so bindings re-read the same
                // static instance.
                OnPropertyChanged("LocalizedStrings");
            }
        }

        #region PropertyChanged

        /// <summary>
        /// Backing delegate for PropertyChanged, written only through the CompareExchange loops
        /// below.
        /// </summary>
        private PropertyChangedEventHandler _PropertyChanged;

        /// <summary>
        /// Event raised when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = _PropertyChanged;
                PropertyChangedEventHandler original;
                do
                {
                    original = handler;
                    PropertyChangedEventHandler desired = (PropertyChangedEventHandler)System.Delegate.Combine(original, value);
                    // CompareExchange writes desired only if the field still holds original, and
                    // returns what it found; if another thread changed it meanwhile, the loop
                    // retries against that newer value, so no concurrent subscription is lost.
                    handler = System.Threading.Interlocked.CompareExchange(ref _PropertyChanged, desired, original);
                } while ((object)handler != (object)original);
            }
            remove
            {
                PropertyChangedEventHandler handler = _PropertyChanged;
                PropertyChangedEventHandler original;
                do
                {
                    original = handler;
                    // Removing a handler that isn't subscribed leaves the list unchanged; removing
                    // the last one yields null.
                    PropertyChangedEventHandler desired = (PropertyChangedEventHandler)System.Delegate.Remove(original, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _PropertyChanged, desired, original);
                } while ((object)handler != (object)original);
            }
        }

        #endregion

        /// <summary>
        /// Raises when a property has changed
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the field is null and nothing is raised.
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
