// Stand-in for the VMS SDK (VideoOS.*): the base of a plug-in's part in a Smart Client export. See the README.
namespace VideoOS.Platform.Client
{
    public abstract class ExportManager
    {
        protected ExportManager(ExportParameters exportParameters)
        {
            ExportParameters = exportParameters;
        }

        public ExportParameters ExportParameters { get; }

        public virtual bool IncludePluginFilesInExport => false;
        public virtual string LastErrorMessage => string.Empty;
        public virtual int Progress => 0;

        public virtual void ExportStarting()
        {
        }

        public virtual void ExportComplete()
        {
        }

        public virtual void ExportFailed()
        {
        }

        public virtual void ExportCancelled()
        {
        }
    }
}
