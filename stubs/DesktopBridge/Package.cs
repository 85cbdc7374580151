// Stands in for the Windows Runtime package API (Windows.ApplicationModel.Package and its update
// check) that App.xaml.cs reads when running as a packaged app. This build is never packaged, so
// there is no current package.
using System;
using System.Threading.Tasks;

namespace Windows.ApplicationModel
{
    public enum PackageUpdateAvailability
    {
        Available,
        Required
    }

    public class PackageUpdateAvailabilityResult
    {
        public PackageUpdateAvailability Availability { get; }
    }

    public class AppInstallerInfo
    {
        public Uri Uri { get; }
    }

    public class Package
    {
        public static Package Current => null;

        public Windows.Storage.StorageFolder InstalledLocation => throw new PlatformNotSupportedException("Not running as a packaged app.");

        public Task<PackageUpdateAvailabilityResult> CheckUpdateAvailabilityAsync() => throw new PlatformNotSupportedException("Not running as a packaged app.");

        public AppInstallerInfo GetAppInstallerInfo() => throw new PlatformNotSupportedException("Not running as a packaged app.");
    }
}

namespace Windows.Storage
{
    public class StorageFolder
    {
        public string Path { get; }
    }
}
