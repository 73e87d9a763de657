// Stand-in for the EO.WebBrowser engine: namespaces the client only imports. A namespace is
// seen only through a type in it, so each holds one internal type that nothing uses.
namespace EO.WebBrowser.DOM { internal static class NamespaceMark { } }
namespace EO.WebBrowser.Protocol { internal static class NamespaceMark { } }
namespace EO.WebBrowser.Wpf { internal static class NamespaceMark { } }
namespace EO.Internal { internal static class NamespaceMark { } }
