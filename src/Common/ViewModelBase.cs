/*
 * Base class that lets view models raise PropertyChanged by property name and detect design-time
 * hosting.
 */
using System;
using System.ComponentModel;
using System.Windows;


namespace TourneyManager.Common
{
  public class ViewModelBase : INotifyPropertyChanged
  {
    protected void OnNotifyPropertyChanged(string p)
    {
      // With no subscribers the event is null, so raising it without this check would throw.
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(p));
    }

    public Boolean IsDesignTime {
      // True when there is no application object, or when it is the plain Application type rather
      // than a derived app class.
      get { return null == Application.Current || Application.Current.GetType() == typeof(Application); }
    }
    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion
  }
}
