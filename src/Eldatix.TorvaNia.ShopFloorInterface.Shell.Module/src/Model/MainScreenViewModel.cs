/*
 * Holds the main screen's current view and error message as bindable state. Each setter stores the
 * value and raises PropertyChanged only when the new value differs from the stored one, so bound
 * views refresh without redundant notifications.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Eldatix.TorvaNia.ShopFloorInterface.Shell.Model
{
    public class MainScreenViewModel : INotifyPropertyChanged
    {
        private CurrentView _currentViewState;
        private string _errorMessage;

        public event PropertyChangedEventHandler PropertyChanged;

        public CurrentView CurrentViewState
        {
            get { return _currentViewState; }

            set
            {
                if (value != _currentViewState)
                {
                    _currentViewState = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }

            set
            {
                // String != compares contents, so assigning an equal string, or null again, raises
                // nothing.
                if (value != _errorMessage)
                {
                    _errorMessage = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling setter's name, e.g. "ErrorMessage", so setters
        /// call this with no argument. The ?. skips the raise when no handler is subscribed.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
