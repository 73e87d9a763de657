/*
 * Holds two string settings in a MEF-exported model. Only setting TitleBarSource raises
 * PropertyChanged, so bound views see title-bar source changes but not home-page changes.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace FenneNex
{
    [Export]
    public class LiveClassModel : INotifyPropertyChanged
    {

        private String _titleBarSource = null;
        private String homePage;
        public String HomePage
        {
            get { return homePage; }
            set { homePage = value; }
        }
        public String TitleBarSource
        {
            get
            {
                return this._titleBarSource;
            }
            set
            {
                this._titleBarSource = value;
                // With no subscribers the event is null, so the check keeps the setter from
                // throwing.
                if (this.PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("TitleBarSource"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
