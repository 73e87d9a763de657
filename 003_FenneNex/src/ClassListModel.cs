/*
 * MEF-exported view model holding the displayed user name; each set raises PropertyChanged so
 * bound WPF controls refresh.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;

namespace FenneNex
{
    [Export]
    public class ClassListModel : INotifyPropertyChanged
    {
        private string _userName;

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("UserName"));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set by ClassListService.Init so that its work runs once per model instance.
        /// </summary>
        public bool initOver = false;
    }
}
