/*
 * An export manager that does no export work of its own. It asks for plugin files to be included
 * in the export, ignores every lifecycle callback, and always reports full progress with no error.
 */
using VideoOS.Platform.Client;

namespace PelreTro.Client
{
    public class ZalmeLixExportManager : ExportManager
    {
        public ZalmeLixExportManager(ExportParameters exportParameters) : base(exportParameters)
        {
        }

        public override bool IncludePluginFilesInExport
        {
            get
            {
                return true;
            }
        }
        public override void ExportCancelled()
        { }
        public override void ExportComplete()
        { }
        public override void ExportFailed()
        { }
        public override void ExportStarting()
        { }        
        public override string LastErrorMessage
        {
            get
            {
                return "";
            }
        }

        public override int Progress
        {
            get
            {
                // Fixed at 100 because nothing is exported here, so the export always counts as
                // finished.
                return 100;
            }
        }
    }
}
