using Telvonex.OptimizerCommon.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telvonex.OptimizerCommon
{
    /// <summary>
    /// Class containing the app level constants
    /// </summary>
    public class Definitions
    {
        /// <summary>
        /// Company shown on UI
        /// </summary>
        [Localizable(false)]
        public const string TelvonexCompanyName = "Telvonex Communications AB";

        /// <summary>
        /// The full path of the Application Data directory
        /// </summary>
        [Localizable(false)]
        public static string ApplicationDataPath =>
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect\";


        /// <summary>
        /// For the secure entry configuration
        /// </summary>
        [Localizable(false)]
        public static string SecureEntryDataDir =>
            $@"{Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)}\Telvonex Communications\TELVONEX Optimizer Secure Entry\";

        /// <summary>
        /// The path of the Application Data directory for the event server service.
        /// </summary>
        [Localizable(false)]
        public static string EventServerSecureEntryAppData =>
            $@"{Environment.GetFolderPath(Environment.SpecialFolder.Windows)}\ServiceProfiles\NetworkService\AppData\Local\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect\SecureEntry";

        /// <summary>
        /// The path of the MIP SDK Extensions executable
        /// </summary>
        [Localizable(false)]
        public static string MipSdkExtensionsExe =>
            $@"{Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)}\Telvonex Communications\{TelvonexProductName}\MIP SDK Extensions\Telvonex.MipSdkExtensions.exe";

        /// <summary>
        /// The folder where all browers session caches are stored, below the Application Data directory
        /// </summary>
        [Localizable(false)]
        public static string RootBrowserCache => $@"{ApplicationDataPath}CefCache\";

        /// <summary>
        /// Telvonex shared folder node Guid
        /// </summary>
        [Localizable(false)]
        public static Guid TelvonexSharedNodeId => new Guid("AA440477-7402-480D-ABE6-F7E9F4D9A41A");

        /// <summary>
        /// Camera Assistant plugin Guid
        /// </summary>
        [Localizable(false)]
        public static Guid CameraAssistantPluginId => new Guid("19870450-440c-4be7-8e19-53f4bd544693");

        /// <summary>
        /// LP tab workspea plugin Guid
        /// </summary>
        [Localizable(false)]
        public static Guid LpTabWorkSpacePluginId => new Guid("67FA9F33-C336-404D-981C-3C8C058C9DEE");

        /// <summary>
        /// Common Telvonex folder in the Milestone configuration tree
        /// </summary>
        [Localizable(false)]
        public static string CommonTelvonexNode => TelvonexProductName;

        /// <summary>
        /// General telvonex product prefix
        /// </summary>
        [Localizable(false)]
        public static string TelvonexProductName => "TELVONEX Optimizer";

        /// <summary>
        /// Telvonex Secure Entry Name
        /// </summary>
        [Localizable(false)]
        public static string TelvonexSecureEntryProductName => "TELVONEX Secure Entry";

        /// <summary>
        /// General telvonex installer file name
        /// </summary>
        [Localizable(false)]
        public static string OptimizerInstallerFile => "MineNo.exe";

        /// <summary>
        /// The Html page that is uploaded onto the server and is presented to the client during installation
        /// </summary>
        [Localizable(false)]
        public static string OptimizerInstallerPage => "index.htm";

        /// <summary>
        /// The program files folder containing all common telvonex applications
        /// </summary>
        [Localizable(false)]
        public static string OptimizerProgramx86Folder =>
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) +
            $@"\Telvonex Communications\{TelvonexProductName}\";

        /// <summary>
        /// The program files folder containing the MineNo.exe and the index.htm
        /// </summary>
        [Localizable(false)]
        public static string OptimizerPublishFolder =>
            OptimizerProgramx86Folder + "PublishWebPage" + @"\";

        /// <summary>
        /// The list of language codes that is supported
        /// </summary>
        [Localizable(false)]
        public static List<string> SupportedLanguageCodes => new List<string> {"en", "fr", "it", "de", "es"};

        /// <summary>
        /// Name used for the Secure Entry system, separate from the Secure Entry product name.
        /// </summary>
        [Localizable(false)]
        public static string TelvonexSecureEntrySystemName => "TELVONEX Secure Entry system";
    }
}
