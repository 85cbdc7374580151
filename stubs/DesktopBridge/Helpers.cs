// Stands in for the Desktop Bridge helper (DesktopBridge.Helpers) that tells whether the
// program runs as a packaged (MSIX/UWP) Windows app. This build is never packaged.
namespace DesktopBridge
{
    public class Helpers
    {
        public bool IsRunningAsUwp()
        {
            return false;
        }
    }
}
