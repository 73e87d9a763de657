/*
 * Page hosting an EO.WebBrowser view that loads a playback list page under the student home URL
 * from AppConfig; Start chooses the page by type, and Exit clears the URL.
 */
using EO.WebBrowser;
using EO.WebBrowser.DOM;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;


namespace FenneNex
{
    /// <summary>
    /// Interaction logic for LiveClassPlaybackWindow.xaml
    /// </summary>
    public partial class LiveClassPlayBackWindow : Page
    {
        [Import]
        private AppConfig appConfig { get; set; }

        [Import]
        public EOBrowser eoBrowser { get; set; }

        public LiveClassPlayBackWindow()
        {
            InitializeComponent();
            MEFContainer.Inject(this);
        }

        public void Start(int classtime,int type)
        {
            // Type 3 loads the schoolliveplayback list and any other type the playback list. Both
            // pass the class time id and type as query values, so 42 and 3 give
            // list.html?classTimeId=42&type=3.
            if (type == 3)
            {
                webView.Url = appConfig.StuHomeUrl + "/assets/schoolliveplayback/list.html?classTimeId=" + classtime + "&type=" + type;
            }
            else
            {

                webView.Url = appConfig.StuHomeUrl + "/assets/playback/list.html?classTimeId=" + classtime + "&type=" + type;
            }
        }

        public void Exit()
        {
            webView.Url = "";
        }

    }
}
