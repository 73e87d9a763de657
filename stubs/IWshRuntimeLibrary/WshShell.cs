// Stand-in for the Windows Script Host COM interop (IWshRuntimeLibrary), which no package
// registry serves. The uninstaller only creates a WshShell and never calls a member on it.
namespace IWshRuntimeLibrary
{
    public class WshShell
    {
    }
}
