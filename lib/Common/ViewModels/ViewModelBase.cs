using System.ComponentModel;

namespace Common.ViewModels
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged by name and carries the title a view shows.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        private string _title;

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual string Title
        {
            get { return _title; }
            set
            {
                if (_title == value) return;
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
