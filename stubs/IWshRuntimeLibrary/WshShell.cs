// Stand-in for the Windows Script Host COM interop (IWshRuntimeLibrary), which no package
// registry serves. The uninstaller only creates a WshShell and never calls a member on it.
// It holds the COM identities of the shell object, so the uninstaller embeds the type (as a COM
// reference does) and its copy in the temp folder needs no interop DLL beside it; on Windows
// `new WshShell()` then creates the Windows Script Host shell object.
using System.Runtime.InteropServices;

[assembly: ImportedFromTypeLib("IWshRuntimeLibrary")]
[assembly: Guid("F935DC20-1CF0-11D0-ADB9-00C04FD58A0B")]

namespace IWshRuntimeLibrary
{
    [ComImport, Guid("41904400-BE18-11D3-A28B-00104BD35090"), CoClass(typeof(WshShellClass))]
    public interface WshShell
    {
    }

    [ComImport, Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")]
    public class WshShellClass
    {
    }
}
