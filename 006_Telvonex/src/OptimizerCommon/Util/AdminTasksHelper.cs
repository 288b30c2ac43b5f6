using Telvonex.LoggerRegistryConfig;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// Helper for interacting with the AdminTasks
    /// </summary>
    [Localizable(false)]
    public class AdminTasksHelper
    {
        /// <summary>
        /// The admin-task executable
        /// </summary>
        public static FileInfo AdminTasksExecutable
        {
            get
            {
                // CodeBase is a URI, so the path is unescaped to handle spaces; AdminTasks.exe is
                // expected next to this assembly.
                var codeBaseUri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                return new FileInfo(Path.GetDirectoryName(Uri.UnescapeDataString(codeBaseUri.Path)) + @"\AdminTasks.exe");
            }
        }

        /// <summary>
        /// The admin-task executable for remote administration
        /// </summary>
        public static FileInfo AdminTasksDownloadManagerExecutable => new FileInfo(GetDownloadManagerFolder() + @"\AdminTasks.exe");

        /// <summary>
        /// Result log for commands written by AdminTasks.exe
        /// </summary>
        private static FileInfo RemoteLogFile => new FileInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Telvonex Communications\TELVONEX Optimizer\AdminTask.log");

        /// <summary>
        /// Updates the administrator tasks data collection setting for Telvonex Products
        /// </summary>
        /// <param name="type">Setting type to update eg: device, general etc..</param>
        /// <param name="enable">true to enable the setting</param>
        /// <returns></returns>
        public static bool UpdateUsageDataSetting(string type, bool enable) =>
            RunCommand($"/uuds {type} {(enable ? 1 : 0)}", TimeSpan.FromSeconds(10));

        /// <summary>
        /// Publishing runs the AdminTasks copy found in the download manager folder, not the one
        /// next to this assembly.
        /// </summary>
        public static bool PublishOptimizer() => RunCommand("/publish", TimeSpan.FromSeconds(60), true);

        public static bool UnPublishOptimizer() => RunCommand("/unpublish", TimeSpan.FromSeconds(60), true);

        /// <summary>
        /// Remove remote log from last command
        /// </summary>
        public static void ClearRemoteLog()
        {
            if (File.Exists(RemoteLogFile.FullName))
            {
                File.Delete(RemoteLogFile.FullName);
            }
        }

        /// <summary>
        /// Write in internal remote log
        /// </summary>
        /// <param name="text">text to write</param>
        public static void WriteRemoteLog(string text)
        {
            Console.WriteLine(text);
            if (!RemoteLogFile.Directory.Exists)
            {
                Directory.CreateDirectory(RemoteLogFile.DirectoryName);
            }

            // Overwrites instead of appending, so the file holds only the last command's result;
            // RunCommand shows it when an exit code is nonzero.
            File.WriteAllText(RemoteLogFile.FullName, text);
        }

        /// <summary>
        /// Copy the AdminTasks.exe and TELVONEX Optimizer Secure Entry.exe to specified directory.
        /// </summary>
        /// <param name="destinationDir"></param>
        /// <returns>true if execution succeeded.</returns>
        public static bool CopySecureEntryFiles(DirectoryInfo destinationDir) => RunCommand($"/cpse \"{destinationDir.FullName}\"", TimeSpan.FromSeconds(60));

        /// <summary>
        /// Read internal remote log
        /// </summary>
        /// <returns>File content</returns>
        private static string ReadRemoteLog()
        {
            if (!RemoteLogFile.Exists)
            {
                return string.Empty;
            }

            return File.ReadAllText(RemoteLogFile.FullName);
        }

        /// <summary>
        /// Run a command with the AdminTask executable
        /// </summary>
        /// <param name="arguments">Arguments to pass to to the executable</param>
        /// <param name="timeout">Time to wait before timing the call out</param>
        /// <param name="isDownloadsManager">if true, executable will be downloads manager path</param>
        /// <returns>True if execution succeeded</returns>
        private static bool RunCommand(string arguments, TimeSpan timeout, bool isDownloadsManager = false)
        {
            FileInfo adminTasksExe = isDownloadsManager ? AdminTasksDownloadManagerExecutable : AdminTasksExecutable;
            if (!adminTasksExe.Exists)
            {
                // A missing executable throws rather than returning false, so callers can tell it
                // apart from a cancelled UAC prompt.
                throw new Exception("AdminTasks.exe not found");
            }

            try
            {
                Log.Debug($"{adminTasksExe.FullName} {arguments}");
                var startInfo = new ProcessStartInfo
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Verb = "runas", // Required to enable admin permissions on Windows 6+
                    FileName = adminTasksExe.FullName,
                    Arguments = arguments
                };

                var process = Process.Start(startInfo);
                // On timeout the elevated process is left running and the caller gets a
                // TimeoutException.
                if (!process.WaitForExit((int)timeout.TotalMilliseconds))
                {
                    throw new TimeoutException($"The operation didn't complete within the set timeout period: {timeout.TotalSeconds}");
                }

                if (process.ExitCode != 0)
                {
                    throw new Exception($"Error, exitcode: {process.ExitCode} {ReadRemoteLog()}");
                }

                return true;
            }
            catch (Exception ex)
            {
                // Win32 error 1223 means the operation was cancelled at the UAC prompt; this is
                // the only failure reported as false, all others throw.
                if (ex is Win32Exception && ((Win32Exception)ex).NativeErrorCode == 1223)
                {
                    // User said "No" to UAC popup
                    Log.Debug("AdminTasks was aborted by user");
                    return false;
                }

                throw;
            }
        }

        private static string GetDownloadManagerFolder()
        {
            String installPath = (String)Registry.GetValue(Registry.LocalMachine.Name + @"\SOFTWARE\VideoOS\SSCM",
                                                           "InstalledPath",
                                                             null);

            // Falls back to the 32-bit registry view when the 64-bit key has no value; either
            // lookup may still return null.
            if (installPath == null)
            {
                // Support for XPC64
                return (String)Registry.GetValue(Registry.LocalMachine.Name + @"\SOFTWARE\WOW6432Node\VideoOS\SSCM",
                                                 "InstalledPath",
                                                 null);
            }
            else
            {
                return installPath;
            }
        }
    }
}
