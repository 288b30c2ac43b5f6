/*
 * Supplies the detail control for the site designer node. It builds a new import control on every
 * request and keeps only the latest in a field, which is the one Dispose releases.
 */
using System;
using System.Windows.Forms;
using VideoOS.Platform.Admin;
using Telvonex.LoggerRegistryConfig;

namespace CameraAssistantExtension.SiteDesigner
{
    internal class SiteDesignerItemManager : ItemManager, IDisposable
    {

        private UserControl userControl;

        public override UserControl GenerateDetailUserControl()
        {
            try
            {
                //Cleanup and refresh
                if (userControl is SiteDesignImportUserControl existingUserControl)
                {
                    existingUserControl.MarkAsRefreshed();
                }

                userControl = new SiteDesignImportUserControl();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
            
            return userControl;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                userControl?.Dispose();
            }
        }
    }
}
