/*
 * Bindable, MEF-exported holder for one message string; the message windows use a new instance as
 * their DataContext, and setting message raises PropertyChanged named "message".
 */
using System.ComponentModel.Composition;
using System.ComponentModel;

namespace FenneNex
{
    [Export]
    public class MessageModel : INotifyPropertyChanged
    {
        private string _message;
        public string message
        {
            get { return _message; }
            set
            {
                _message = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("message"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
