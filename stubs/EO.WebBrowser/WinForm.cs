// Part of the EO.WebBrowser stand-in: the WinForms control that shows a WebView. It renders
// nothing; it only holds the view it is given.
namespace EO.WebBrowser.WinForm
{
    public partial class WebControl : System.Windows.Forms.Control
    {
        public EO.WebBrowser.WebView WebView { get; set; }
    }
}
