/*
 * Loads the plugin's toolbar and tree icons once, in the static constructor, from resources
 * embedded in the executing assembly. Each resource name is the assembly name, then .Resources.,
 * then the file name. Every icon except the tree node image goes through LoadImage, which tints it
 * for the client theme current when the type is initialised. A theme change afterwards is not
 * reflected.
 */
using Telvonex.OptimizerCommon.UI.Util;
using System.Drawing;
using System.IO;
using System.Reflection;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using Log = Telvonex.LoggerRegistryConfig.Log;

namespace PelreTro.Client
{
    class ToolbarButtons
    {
        public static System.Drawing.Image TreeNodeImage { get; private set; }
        public static System.Drawing.Image ToolsImage { get; private set; }
        public static System.Drawing.Image SnapshotImage { get; private set; }
        public static System.Drawing.Image CopyImage { get; private set; }
        public static System.Drawing.Image BookmarkImage { get; private set; }
        public static System.Drawing.Image RecImageOn { get; private set; }
        public static System.Drawing.Image RecImageOff { get; private set; }

        static ToolbarButtons()
        {
            // GetExecutingAssembly returns this plugin's assembly, which is where the images are
            // embedded.
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            string assemblyName = myAssembly.GetName().Name;
            Stream configStreamTools = myAssembly.GetManifestResourceStream(assemblyName + ".Resources.SettingsDark_16x16.png");
            Stream configStreamSnapshot = myAssembly.GetManifestResourceStream(assemblyName + ".Resources.Save.png");
            Stream configStreamCopy = myAssembly.GetManifestResourceStream(assemblyName + ".Resources.Copy.png");
            Stream configStreamDewarp = myAssembly.GetManifestResourceStream(assemblyName + ".Resources.Dewarp.png");
            Stream configStreamBookmark = myAssembly.GetManifestResourceStream(assemblyName + ".Resources.Bookmark.ico");
            Stream configStreamRecOn = myAssembly.GetManifestResourceStream(assemblyName + ".Resources.RecordOn.png");
            Stream configStreamRecOff = myAssembly.GetManifestResourceStream(assemblyName + ".Resources.RecordOff.png");

            // The tree node image is used untinted, and a missing resource leaves it null without
            // logging.
            if (configStreamDewarp != null)
            {
                TreeNodeImage = System.Drawing.Image.FromStream(configStreamDewarp);
            }

            ToolsImage = LoadImage(configStreamTools);
            SnapshotImage = LoadImage(configStreamSnapshot);
            CopyImage = LoadImage(configStreamCopy);
            BookmarkImage = LoadImage(configStreamBookmark);
            RecImageOn = LoadImage(configStreamRecOn);
            RecImageOff = LoadImage(configStreamRecOff);
        }

        private static System.Drawing.Image LoadImage(Stream imageStream)
        {
            System.Drawing.Image img = null;

            if (imageStream != null)
            {
                img = System.Drawing.Image.FromStream(imageStream);
                // The Light theme gets DraraDex.Grey2; any other theme gets DraraDex.Grey7.
                img = ImageManipulator.Colorize(img, VideoOS.Platform.ClientControl.Instance.Theme.ThemeType == ThemeType.Light ? DraraDex.Grey2 : DraraDex.Grey7);
            }
            else
            {
                // A missing resource is only logged; the property stays null and callers must
                // handle that.
                Log.Error("Could not find resource");
            }
            return img;
        }
    }
}
