/*
 * Holds the name of the current menu and raises PropertyChanged on every assignment, even when the
 * value is unchanged, so bound views refresh.
 */
namespace client
{
    using System.ComponentModel;

    public class MenuState : INotifyPropertyChanged
    {
        private string currentMenu;
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            // The event is null while nothing is subscribed.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string CurrentMenu
        {
            get
            {
                return this.currentMenu;
            }

            set
            {
                this.currentMenu = value;
                OnPropertyChanged("CurrentMenu");
            }
        }
    }
}
