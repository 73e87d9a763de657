/*
 * Main-window view state for WPF binding; setting TitleBarSource raises PropertyChanged every
 * time, even for an unchanged value, while HomePage raises no notification.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;

namespace FenneNex
{
    [Export]
    public class MainModel : INotifyPropertyChanged
    {
        private string _titleBarSource;
        public string HomePage { get; set; }
        public string TitleBarSource
        {
            get { return _titleBarSource; }
            set
            {
                _titleBarSource = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("TitleBarSource"));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
