/*
 * Holds the display values for one class session as a MEF-exported bindable object: three plain
 * course and subject strings plus six strings that notify on change (timeperiod, timing and four
 * others). A view bound to the notifying properties refreshes whenever one is set, even to the
 * value it already had. The three plain ones raise nothing, so a later change to them is not
 * pushed to a bound view.
 */
using System.ComponentModel.Composition;
using System.ComponentModel;
using System.Windows;
using System.ComponentModel.Composition.Hosting;
using ManageILiveSdk;
using System.Drawing.Imaging;

namespace FenneNex
{
    /// <summary>
    /// [Export] registers the class with MEF under its own type so it can be supplied to an
    /// [Import].
    /// </summary>
    [Export]
    public class ClassRoomModel : INotifyPropertyChanged
    {

        /// <summary>
        /// courseTimeNm, courseName and subjectName are auto-properties with no notification; set
        /// them before a view binds to them.
        /// </summary>
        public string courseTimeNm { get; set; }

        public string courseName { get; set; }

        public string subjectName { get; set; }

        /// <summary>
        /// Each notifying property below follows one pattern: store the value first, then raise
        /// PropertyChanged with its own name.
        /// </summary>
        private string _timeperiod;
        public string timeperiod
        {
            get { return _timeperiod; }
            set
            {
                _timeperiod = value;
                // The null test keeps a set with no subscribers from throwing; the name string
                // must match the property name exactly or bound views will not refresh.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("timeperiod"));
            }
        }

        private string _timing;
        public string timing
        {
            get { return _timing; }
            set
            {
                _timing = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("timing"));
            }
        }

        private string _startClassVisib;
        public string startClassVisib
        {
            get { return _startClassVisib; }
            set
            {
                _startClassVisib = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("startClassVisib"));
            }
        }

        private string _endClassVisib;
        public string endClassVisib
        {
            get { return _endClassVisib; }
            set
            {
                _endClassVisib = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("endClassVisib"));
            }
        }

        private string _micDisVisibility;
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

        private string _micEnVisibility;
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

        /// <summary>
        /// Stays null until a binding or other code subscribes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

    }
}
