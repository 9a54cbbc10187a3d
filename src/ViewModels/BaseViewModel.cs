/*
 * Raises PropertyChanged for the named property, and does nothing when no handler is attached; the
 * view models call it from their setters.
 */
using System.ComponentModel;

namespace MarketingMobileApp.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
