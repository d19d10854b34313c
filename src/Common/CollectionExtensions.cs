using System.Collections.Generic;
using System.Collections.ObjectModel;
using TourneyManager.Common;
using TourneyManager.Common.Tourney;

namespace TourneyManager.Common
{
    /// <summary>
    /// These are extension helpers for turning plain sequences into bindable collections.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Converts IEnumerable to ObservableCollection
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumerableList"></param>
        /// <returns>ObservableCollection<t></returns>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> enumerableList)
        {
            // Null input returns null rather than an empty collection, so callers must check. The
            // result is a separate collection, and later changes to the source are not reflected.
            if (enumerableList != null)
            {
                //  Create an emtpy observable collection object
                var observableCollection = new ObservableCollection<T>();

                //  Loop through all the records and add to observable collection object
                foreach (var item in enumerableList)
                    observableCollection.Add(item);

                //  Return the populated observable collection
                return observableCollection;
            }
            return null;
        }
    }
}
