using System.Collections.Generic;
using System.IO;

namespace MineNo.UpgradeTasks.SecureEntry
{
    /// <summary>
    /// The paths of a staged Secure Entry upgrade: the new build unpacked in the working
    /// directory takes over the data of the installed one from the data directory.
    /// </summary>
    internal class PrepareSecureEntryArguments
    {
        private const string ExecutableName = "SecureEntry.exe";
        private const string DataFolderName = "data";
        private const string DatabaseFolderName = "database";
        private const string DatabaseFileName = "secureentry.db";

        public PrepareSecureEntryArguments(string workingDirectory, string dataDirectory)
        {
            WorkingDirectory = workingDirectory;
            DataDirectory = dataDirectory;
        }

        public string WorkingDirectory { get; }

        public string DataDirectory { get; }

        public string WorkingDirExecutable => Path.Combine(WorkingDirectory, ExecutableName);

        public string WorkingDataDirectory => Path.Combine(WorkingDirectory, DataFolderName);

        public string OldDatabaseFile => Path.Combine(DataDirectory, DatabaseFolderName, DatabaseFileName);

        /// <summary>
        /// The folders below the data directory that the new build migrates.
        /// </summary>
        public IEnumerable<string> MigrationDataPaths => new[] { DatabaseFolderName, "certificates", "config" };

        public string CommonExecutableArgs => $"-data-dir \"{WorkingDataDirectory}\"";
    }
}
