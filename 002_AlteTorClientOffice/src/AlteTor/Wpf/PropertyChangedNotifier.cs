/*
 * Base class for the view models and bindable items: raises PropertyChanged for a named property.
 */
using System.ComponentModel;

namespace AlteTor.Wpf
{
    public class PropertyChangedNotifier : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
