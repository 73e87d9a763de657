/*
 * Holds login form state for data binding. The user name, password and two account-type flags are
 * plain auto-properties. The two error messages and the loading indicator's visibility raise
 * PropertyChanged when set, so a bound view updates when code assigns them.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition; //通过NuGet安装不了
using System.Windows;

namespace FenneNex
{
    [Export]
    public class LoginModel:INotifyPropertyChanged
    {
        private String _errorMessage1;
        private String _errorMessage2;
        private Visibility _loadingVisibility;

        /// <summary>
        /// These four properties do not raise PropertyChanged, so a bound view only sees values it
        /// writes itself, not later changes made in code.
        /// </summary>
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool IxretorYonghu { get; set; }
        public bool SyberioYonghu { get; set; }
        public String ErrorMessage1
        {
            get
            {
                return this._errorMessage1;
            }
            set
            {
                this._errorMessage1 = value;
                // The null check skips notification when nothing has subscribed; setting the same
                // value again still raises the event.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("ErrorMessage1"));
            }
        }

        public String ErrorMessage2
        {
            get
            {
                return this._errorMessage2;
            }
            set
            {
                this._errorMessage2 = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("ErrorMessage2"));
            }
        }

        public Visibility LoadingVisibility
        {
            get
            {
                return this._loadingVisibility;
            }
            set
            {
                this._loadingVisibility = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("LoadingVisibility"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
