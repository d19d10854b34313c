/*
 * Base class for data objects that raise property-change notifications, checking non-null new
 * values against the property's data-annotation attributes first. Derived setters pass the new
 * value to OnPropertyChanged.
 */
namespace TourneyManager.Common
{
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    [DataContract]
    public class DataChangedNotify : INotifyPropertyChanged
    {
        #region Implements INotifyPropertyChanged members
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(propertyName, null);
        }

        public void OnPropertyChanged(string propertyName, object value)
        {
            // A null value skips validation, and the overload without a value always passes null.
            if (value != null)
            {
                // ValidateProperty throws a ValidationException when an attribute check fails, so
                // no PropertyChanged event is raised for invalid values.
                Validator.ValidateProperty(value, new ValidationContext(this, null, null) { MemberName = propertyName });
            }
            // The event field is null when nothing has subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
