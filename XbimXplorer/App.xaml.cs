/*
 * Starts the WPF viewer. On startup it rebuilds a per-executable temp folder and log, looks in the
 * registry for an x64 Visual C++ 2013 runtime and offers to install it from a bundled installer,
 * starts a background package update check when running packaged, and then shows the main window.
 * The temp folder path is shared through the static DrawingControl3D.TempPath, which OnExit reads
 * to delete cached .ifc files, so InitializeLog must run before the other startup steps.
 */
using DesktopBridge;
using Zalvavio.Bim;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using Xbim.Presentation;
using Windows.ApplicationModel;

namespace XbimXplorer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        public static readonly string TempPath = Path.GetTempPath();

        /// <summary>
        /// Evaluated once, when the type initialises; it picks where the runtime installer is found
        /// and whether updates are checked.
        /// </summary>
        public static readonly bool RunningAsUwp = new Helpers().IsRunningAsUwp();

        public static readonly string VERSION = "2.0.6";

        #region Events

        protected override void OnStartup(StartupEventArgs e)
        {
            InitializeLog();
            // A declined runtime installation has requested shutdown: no window is created.
            if (!CheckVCRedistributables()) return;
            InitializeRenderDoc();

            System.Windows.Forms.Application.EnableVisualStyles();
            CheckForUpdates();

            // Passes the first command-line argument as the window's argument, or null when there
            // are none.
            new AppMainWindow(e.Args.Length > 0 ? e.Args?[0] : null).Show();
        }

        private void InitializeLog()
        {
            var processName = Zalvavio.Core.ZalvavioEnvironment.ProcessName;
            // Cuts the name at its last dot, e.g. "XbimXplorer.exe" becomes "XbimXplorer"; the
            // name is expected to contain a dot.
            string executableName = processName.Remove(processName.LastIndexOf('.'));
            // Path.GetTempPath ends with a separator, so this yields e.g. "...\Temp\XbimXplorer".
            var tempPath = TempPath + executableName;
            DrawingControl3D.TempPath = tempPath;

            // create temporary directory
            if (Directory.Exists(tempPath))
            {
                // The recursive delete clears what earlier runs left behind, including the
                // previous log, so each launch starts with an empty folder.
                Directory.Delete(tempPath, true);
            }
            Directory.CreateDirectory(tempPath);

            // The log lives inside the folder just created, e.g.
            // "...\XbimXplorer\XbimXplorer.log".
            BaseLogEx.Intialize(false, tempPath + "\\" + executableName + ".log", null);
        }

        private void InitializeRenderDoc()
        {
        }

        private bool CheckVCRedistributables()
        {
            bool success = false;
            try
            {
                string keyMachineInstall = @"SOFTWARE\Classes\Installer\Dependencies";

                var localMachine = Microsoft.Win32.Registry.LocalMachine;
                using (var machineInstallKey = localMachine.OpenSubKey(keyMachineInstall))
                {
                    if(machineInstallKey != null)
                    {
                        // Entries whose names contain "dotnet" or "microsoft", in any case, are
                        // skipped before their subkeys are opened.
                        var subKeys = machineInstallKey.GetSubKeyNames().Where(n => !n.ToLower().Contains("dotnet") && !n.ToLower().Contains("microsoft"));
                        foreach (string subKey in subKeys)
                        {
                            // Each entry is reopened by its full path from LocalMachine rather
                            // than from the parent key.
                            using (var subKeyValue = localMachine.OpenSubKey(keyMachineInstall + @"\" + subKey))
                            {
                                string displayName = subKeyValue.GetValue("DisplayName")?.ToString();
                                // Entries with no display name are passed over.
                                if (string.IsNullOrEmpty(displayName))
                                {
                                    continue;
                                }

                                // For example, "Microsoft Visual C++ 2013 Redistributable (x64) -
                                // ..." matches, but an "(x86)" entry does not. The first match
                                // ends the search.
                                if (Regex.IsMatch(displayName, @"C\+\+ 2013.*\(x64\)"))
                                {
                                    success = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Also reached when the Dependencies key does not exist at all.
                if (!success)
                {
                    if (System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow,
                        "Atenção\n\nPara continuar executando o Brimetra Viewer será necessário\ninstalar o Microsoft Runtime 2013.\n\nClique em OK para iniciar a instalação ou Cancelar para cancelar.", 
                        "Tortabex Viewer - Instalação", 
                        MessageBoxButton.OKCancel, 
                        MessageBoxImage.Question) == MessageBoxResult.OK)
                    {
                        string runtimeInstaller = "vcredist_x64.exe";
                        string runtimeInstallerPath = (RunningAsUwp ? global::Windows.ApplicationModel.Package.Current.InstalledLocation.Path + @"\XbimXplorer" : Zalvavio.Core.ZalvavioEnvironment.BasePath) + @"\" + runtimeInstaller;
                        string runtimeTempInstallerPath = TempPath + @"\" + runtimeInstaller;
                        // The installer is copied out, overwriting any earlier copy, and run from
                        // there elevated ("runas") with quiet, no-restart flags.
                        File.Copy(runtimeInstallerPath, runtimeTempInstallerPath, true);
                        Process vcInstallProcess = new Process
                        {
                            StartInfo =
                    {
                        FileName = runtimeTempInstallerPath,
                        UseShellExecute = true,
                        Arguments = "/install /quiet /norestart",
                        Verb = "runas"
                    }
                        };

                        vcInstallProcess.Start();
                        // Startup blocks until the installer exits. Its exit code is not checked,
                        // so startup continues either way.
                        vcInstallProcess.WaitForExit();
                    }
                    else
                    {
                        // Shuts down and returns false so that OnStartup stops.
                        System.Windows.Application.Current.Shutdown();
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure here, such as a registry error, a failed copy or a declined
                // elevation prompt, is only logged, and startup goes on.
                BaseLogEx.AddError(ex);
            }

            // Startup carries on unless the user declined the installation above.
            return true;
        }

        private void CheckForUpdates()
        {
            if (!RunningAsUwp) return;

            try
            {
                Package currentPackage = global::Windows.ApplicationModel.Package.Current;
                if (currentPackage == null)
                    return;

                // Fire-and-forget. The surrounding catch covers only getting the package and
                // starting the task, not failures inside it.
                Task.Run(async () => {
                    var packageUpdateAvailability = (await currentPackage.CheckUpdateAvailabilityAsync()).Availability;

                    if (packageUpdateAvailability == global::Windows.ApplicationModel.PackageUpdateAvailability.Available ||
                        packageUpdateAvailability == global::Windows.ApplicationModel.PackageUpdateAvailability.Required)
                    {
                        // Shown from a thread-pool thread, so only that thread waits for OK. The
                        // app installer is then launched and the process is killed, which skips
                        // OnExit and its cleanup.
                        System.Windows.Forms.MessageBox.Show("Para continuar utilizando o Brimetra Viewer é necessário atualizar agora. Clique em OK para atualizar agora.", "Nova Versão Detectada", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        Process.Start("ms-appinstaller:?source=" + currentPackage.GetAppInstallerInfo().Uri.ToString());
                        Process.GetCurrentProcess().Kill();
                    }
               });
            }
            catch (Exception e)
            {
                BaseLogEx.AddWarning("CheckForUpdates: " + e.Message);
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            BaseLogEx.AddInfo("OnExit [START]");
            // delete all cache files 
            var dir = new DirectoryInfo(DrawingControl3D.TempPath);
            // Only files directly in the per-app folder created at startup are scanned, where
            // downloaded models are saved.
            foreach (var file in dir.EnumerateFiles("*.ifc"))
            {
                BaseLogEx.AddInfo("Cleanup file: " + file.FullName);
                // A file that cannot be deleted throws here, and the remaining files are not
                // processed.
                file.Delete();
            }
            BaseLogEx.AddInfo("OnExit [END]");
        }
        #endregion
    }
}
