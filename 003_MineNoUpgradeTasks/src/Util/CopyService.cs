/*
 * Mirrors one subfolder of a source tree into the same relative place under a target root and
 * counts the files written. Copy builds both paths and hands them to CopyDirectory, which copies
 * the folder's files and can recurse into subfolders, optionally passing over any folder named
 * "drivers".
 */
using System;
using System.IO;

namespace MineNo.UpgradeTasks.Util
{
    internal static class CopyService
    {
        private const string DriverDirectoryName = "drivers";

        /// <summary>
        /// Copies sourceRoot\subPath to targetRoot\subPath, overwriting files that are there, and
        /// returns the number of files copied. A missing source copies nothing.
        /// </summary>
        public static int Copy(string sourceRoot, string targetRoot, string subPath, bool copySubDirectories, bool skipDriverDir)
        {
            return CopyDirectory(new DirectoryInfo(Path.Combine(sourceRoot, subPath)), Path.Combine(targetRoot, subPath), copySubDirectories, skipDriverDir);
        }

        private static int CopyDirectory(DirectoryInfo source, string target, bool copySubDirectories, bool skipDriverDir)
        {
            // Returning before CreateDirectory means a missing source leaves no empty target
            // folder behind.
            if (!source.Exists)
            {
                return 0;
            }

            Directory.CreateDirectory(target);
            var count = 0;
            foreach (var file in source.GetFiles())
            {
                // Existing target files are overwritten, but target files with no source
                // counterpart stay.
                file.CopyTo(Path.Combine(target, file.Name), true);
                count++;
            }

            if (copySubDirectories)
            {
                foreach (var directory in source.GetDirectories())
                {
                    // The check is case-insensitive and, because recursion passes the flag on, it
                    // applies at every depth. For example, with a.txt, drivers\x.sys and sub\b.txt
                    // under the source and both flags set, the result is 2.
                    if (skipDriverDir && directory.Name.Equals(DriverDirectoryName, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    count += CopyDirectory(directory, Path.Combine(target, directory.Name), true, skipDriverDir);
                }
            }

            return count;
        }
    }
}
