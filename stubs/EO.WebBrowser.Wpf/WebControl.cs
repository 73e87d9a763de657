// Stand-in for the EO.WebBrowser engine's WPF control (assembly EO.WebBrowser.Wpf): an element
// that holds its WebView and draws nothing, and the WPF WebView, which is the engine's WebView.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.essentialobjects.com/wpf/", "EO.Wpf")]

namespace EO.Wpf
{
    public class WebControl : FrameworkElement
    {
        public EO.WebBrowser.WebView WebView { get; set; }
    }

    public class WebView : EO.WebBrowser.WebView
    {
    }
}
