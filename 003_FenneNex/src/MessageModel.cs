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
            set { _message = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
