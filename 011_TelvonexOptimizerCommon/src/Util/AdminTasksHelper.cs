/*
 * Runs privileged operations by starting a separate helper executable with elevation and passing
 * each operation as a command-line switch. Each outcome becomes a boolean or an exception. The
 * helper is looked up either next to the running assembly or in a folder read from the registry.
 * On a non-zero exit code, the text in a shared log file under the common application data folder
 * is added to the exception message. The class also has methods that write and clear that file.
 */
using Telvonex.LoggerRegistryConfig;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Telvonex.OptimizerCommon.Util
{
    [Localizable(false)]
    public class AdminTasksHelper
    {
        #region Property
        public static FileInfo AdminTasksExecutable
        {
            get
            {
                // CodeBase is a URI, so the path is unescaped before its directory is taken;
                // otherwise a folder with spaces would keep its escaped form.
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                return new FileInfo(Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path)) + @"\AdminTasks.exe");
            }
        }
        public static FileInfo AdminTasksDownloadManagerExecutable
        {
            get
            {
                // If neither registry key holds a path, the folder part is null and the string is
                // only the backslash and the file name.
                return new FileInfo(GetDownloadManagerFolder() + @"\AdminTasks.exe");
            }
        }
        private static FileInfo RemoteLogFile
        {
            get
            {
                return new FileInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Telvonex Communications\TELVONEX Optimizer\AdminTask.log");
            }
        }
        #endregion

        #region Public methods
        public static bool UpdateUsageDataSetting(string type, bool enable)
        {
            // Encodes the flag as 1 or 0 after the type, so type 'x' with enable true gives '/uuds
            // x 1'.
            string args = $"/uuds {type} {(enable ? 1 : 0)}";
            return RunCommand(args, TimeSpan.FromSeconds(10), false);
        }
        public static bool PublishOptimizer()
        {
            // Publishing and unpublishing use the helper found through the registry folder and
            // allow up to 60 seconds.
            return RunCommand("/publish", TimeSpan.FromSeconds(60), true);
        }
        public static bool UnPublishOptimizer()
        {
            return RunCommand("/unpublish", TimeSpan.FromSeconds(60), true);
        }
        public static void ClearRemoteLog()
        {
            if (File.Exists(RemoteLogFile.FullName))
            {
                File.Delete(RemoteLogFile.FullName);
            }
        }
        /// <summary>
        /// Echoes the text to the console, creates the folder if it is missing, and overwrites the
        /// log instead of appending to it.
        /// </summary>
        public static void WriteRemoteLog(string text)
        {
            Console.WriteLine(text);

            if (!RemoteLogFile.Directory.Exists)
            {
                Directory.CreateDirectory(RemoteLogFile.DirectoryName);
            }
            File.WriteAllText(RemoteLogFile.FullName, text);
        }
        public static bool CopySecureEntryFiles(DirectoryInfo destinationDir)
        {
            // The destination path is quoted so that a folder name with spaces stays a single
            // argument.
            string args = $"/cpse \"{destinationDir.FullName}\"";
            return RunCommand(args, TimeSpan.FromSeconds(60));
        }
        #endregion

        #region Private methods
        private static string ReadRemoteLog()
        {
            if (RemoteLogFile.Exists)
            {
                return File.ReadAllText(RemoteLogFile.FullName);
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Starts the helper with the runas verb in a hidden window and waits up to the timeout,
        /// for example 10000 ms for 10 seconds. It returns true only for exit code 0. A missing
        /// executable, a timeout or a non-zero exit throws. A Win32Exception with native code 1223
        /// is logged as aborted by the user and returns false; every other exception is rethrown.
        /// </summary>
        private static bool RunCommand(string arguments, TimeSpan timeout, bool isDownloadsManager = false)
        {
            FileInfo adminTasksExecutable;
            if (isDownloadsManager)
                adminTasksExecutable = AdminTasksDownloadManagerExecutable;
            else
                adminTasksExecutable = AdminTasksExecutable;

            if (!adminTasksExecutable.Exists)
            {
                throw new Exception("AdminTasks.exe not found");
            }

            try
            {
                Log.Debug(adminTasksExecutable.FullName + " " + arguments);

                var startInfo = new ProcessStartInfo
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Verb = "runas",
                    FileName = adminTasksExecutable.FullName,
                    Arguments = arguments
                };
                var process = Process.Start(startInfo);

                if (!process.WaitForExit((int)timeout.TotalMilliseconds))
                {
                    throw new TimeoutException($"The operation didn't complete within the set timeout period: {timeout.TotalSeconds}");
                }

                if (process.ExitCode != 0)
                {
                    // The log text read here goes into the message, so the caller sees the
                    // helper's output together with the exit code.
                    throw new Exception($"Error, exitcode: {process.ExitCode} {ReadRemoteLog()}");
                }

                return true;
            }
            catch (Exception ex)
            {
                if (ex is Win32Exception && ((Win32Exception)ex).NativeErrorCode == 1223)
                {
                    Log.Debug("AdminTasks was aborted by user");
                    return false;
                }
                else
                {
                    throw;
                }
            }
        }
        private static string GetDownloadManagerFolder()
        {
            // Reads InstalledPath from the native registry view first, then from the WOW6432Node
            // key; the result is null when neither key has the value.
            string registryValue = Microsoft.Win32.Registry.GetValue(Microsoft.Win32.Registry.LocalMachine.Name + @"\SOFTWARE\VideoOS\SSCM", "InstalledPath", null) as string;
            if(registryValue == null)
                return Microsoft.Win32.Registry.GetValue(Microsoft.Win32.Registry.LocalMachine.Name + @"\SOFTWARE\WOW6432Node\VideoOS\SSCM", "InstalledPath", null) as string;

            return registryValue;
        }
        #endregion
    }
}
