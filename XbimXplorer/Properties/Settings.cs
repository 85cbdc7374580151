/*
 * Holds the single, thread-synchronized Settings instance and the application-scoped
 * FileAccessMode, which is Read unless the config file sets another value.
 */
namespace XbimXplorer.Properties
{
    /// <summary>
    /// Application settings, read from the applicationSettings section of XbimXplorer.exe.config.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Read")]
        public global::Xbim.IO.XbimDBAccess FileAccessMode
        {
            // As an application-scoped setting it has only a getter; the stored value is cast to
            // XbimDBAccess.
            get { return ((global::Xbim.IO.XbimDBAccess)(this["FileAccessMode"])); }
        }
    }
}
