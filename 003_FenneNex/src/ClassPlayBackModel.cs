/*
 * MEF-exported view model for the playback title bar. The three visibility strings raise
 * PropertyChanged on each set so bound WPF controls refresh, while the course text properties are
 * plain auto-properties.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;

namespace FenneNex
{
    [Export]
    public class ClassPlayBackModel : INotifyPropertyChanged
    {
        private string _visibility;
        private string _micDisVisibility;
        private string _micEnVisibility;

        /// <summary>
        /// Written by ClassPlayBackService.Init; with no change notification, a new value reaches
        /// the view only when the binding is read again.
        /// </summary>
        public string courseTimeNm { get; set; }
        public string courseName { get; set; }
        public string subjectName { get; set; }
        public string timeperiod { get; set; }

        public string visibility
        {
            get { return _visibility; }
            set
            {
                _visibility = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("visibility"));
            }
        }
        public string micDisVisibility
        {
            get { return _micDisVisibility; }
            set
            {
                _micDisVisibility = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("micDisVisibility"));
            }
        }
        public string micEnVisibility
        {
            get { return _micEnVisibility; }
            set
            {
                _micEnVisibility = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("micEnVisibility"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
