// Stand-in for the EO.WebBrowser engine's WinForms control as the live classroom uses it
// (namespace EO.WinForm): a plain control that holds its WebView and draws nothing.
namespace EO.WinForm
{
    public class WebControl : System.Windows.Forms.Control
    {
        public EO.WebBrowser.WebView WebView { get; set; }
    }
}
