/*
 * Holds shared fixed values: the vendor and product display names, three fixed GUIDs, installer
 * file and page names, and folder paths built from Windows special folders. The paths are
 * recomputed on every read from the current user's environment.
 */
using System;
using System.ComponentModel;

namespace Telvonex.OptimizerCommon
{
    class Definitions
    {
        /// <summary>
        /// Localizable(false) marks these values as not for translation, so they stay identical in
        /// every language.
        /// </summary>
        [Localizable(false)]
        public const string TelvonexCompanyName = "Telvonex Communications AB";

        /// <summary>
        /// Ends with a backslash so callers can append a file name directly.
        /// </summary>
        [Localizable(false)]
        public static string ApplicationDataPath => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect\";

        /// <summary>
        /// Each read builds a new Guid from the literal, so every read returns an equal value.
        /// </summary>
        [Localizable(false)]
        public static Guid TelvonexSharedNodeId => new Guid("AA440477-7402-480D-ABE6-F7E9F4D9A41A");

        [Localizable(false)]
        public static Guid CameraAssistantPluginId => new Guid("19870450-440c-4be7-8e19-53f4bd544693");

        [Localizable(false)]
        public static Guid LpTabWorkSpacePluginId => new Guid("67FA9F33-C336-404D-981C-3C8C058C9DEE");

        [Localizable(false)]
        public static string CommonTelvonexNode => "TELVONEX Optimizer";

        [Localizable(false)]
        public static string TelvonexProductName => "TELVONEX Optimizer";

        [Localizable(false)]
        public static string OptimizerInstallerFile => "MineNo.exe";

        [Localizable(false)]
        public static string OptimizerInstallerPage => "index.htm";

        [Localizable(false)]
        public static string OptimizerProgramx86Folder => Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + @"\Telvonex Communications\TELVONEX Optimizer\";

        /// <summary>
        /// Relies on OptimizerProgramx86Folder ending in a backslash, giving
        /// &lt;ProgramFilesX86&gt;\...\TELVONEX Optimizer\PublishWebPage\.
        /// </summary>
        [Localizable(false)]
        public static string OptimizerPublishFolder => OptimizerProgramx86Folder + @"PublishWebPage\";
    }
}
