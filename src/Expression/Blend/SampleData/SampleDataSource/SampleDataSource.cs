/*
 * Holds design-time sample data. SampleDataSource exposes an ItemCollection of Item objects and,
 * when constructed, tries to fill itself from a XAML resource in the TourneyManager assembly. Item
 * raises PropertyChanged only when a setter gets a different value. The collection's
 * ObservableCollection base reports adds and removes, so bound controls refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Expression.Blend.SampleData.SampleDataSource
{
    public class SampleDataSource : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="PropertyChanged" /> event.
        /// </summary>
        /// <param name="propertyName">The property that has a new value.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Skipped when nothing has subscribed, because invoking a null delegate would throw.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Created with the object, so Collection never returns null, and the read-only property
        /// can be filled but not replaced.
        /// </summary>
        private ItemCollection _Collection = new ItemCollection();

        public SampleDataSource()
        {
            try
            {
                // LoadComponent is only called when the resource exists. Any exception during
                // loading is caught and ignored, leaving the collection as it was, so loading
                // failures don't escape the constructor.
                Uri resourceUri = new Uri("/TourneyManager;component/SampleData/SampleDataSource/SampleDataSource.xaml", UriKind.Relative);
                if (Application.GetResourceStream(resourceUri) != null)
                {
                    Application.LoadComponent(this, resourceUri);
                }
            }
            catch (Exception)
            {
            }
        }
        public ItemCollection Collection
        {
            get
            {
                return this._Collection;
            }
        }
    }

    public class Item : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="PropertyChanged" /> event.
        /// </summary>
        /// <param name="propertyName">The property that has a new value.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _Property1 = string.Empty;
        public string Property1
        {
            get
            {
                return this._Property1;
            }

            set
            {
                // Assigning the current value raises no event. A changed value is stored before
                // the notification, so handlers read the new one.
                if (this._Property1 != value)
                {
                    this._Property1 = value;
                    this.OnPropertyChanged("Property1");
                }
            }
        }

        private bool _Property2;
        public bool Property2
        {
            get
            {
                return this._Property2;
            }

            set
            {
                if (this._Property2 != value)
                {
                    this._Property2 = value;
                    this.OnPropertyChanged("Property2");
                }
            }
        }
    }

    public class ItemCollection : System.Collections.ObjectModel.ObservableCollection<Item>
    {
    }
}
