/*
 * Asks the user for a target path with a save dialog, then zips a directory to that path on a
 * worker thread. If the dialog is cancelled, the method returns a completed task whose result is
 * null. Otherwise any file already at the path is deleted first, because creating a zip onto an
 * existing file fails. Explorer can then be opened with the new archive selected.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Properties;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Telvonex.OptimizerCommon.Util
{
    public class ArchiveCreator
    {
        #region Constants
        [Localizable(false)]
        private const string ZipExtension = ".zip";
        #endregion

        #region Public static methods
        public static Task<FileInfo> CreateAsync(DirectoryInfo directory, string defaultName, bool openFolder = false)
        {
            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.Filter = Resources.ZipArchives + " | *.zip";
            fileDialog.FileName = defaultName + ZipExtension;

            // The dialog runs on the calling thread, and only the compression moves to the thread
            // pool.
            if (DialogResult.OK == fileDialog.ShowDialog())
            {
                return Task.Run(() =>
                {
                    FileInfo fileInfo = new FileInfo(fileDialog.FileName);

                    if (fileInfo.Exists)
                    {
                        fileInfo.Delete();
                    }

                    ZipFile.CreateFromDirectory(directory.FullName, fileInfo.FullName);

                    if (openFolder)
                    {
                        Process.Start("explorer.exe", "/select,\"" + fileInfo.FullName + "\"");
                    }

                    return fileInfo;
                });
            }

            return Task.FromResult<FileInfo>(null);
        }
        #endregion
    }
}
