/*
 * Admin tree item manager for the root node; each detail request returns a new RootNodeControl.
 */
using System;
using System.Windows.Forms;
using CameraAssistantExtension.Admin.RootNode.Forms;
using VideoOS.Platform.Admin;

namespace CameraAssistantExtension.Admin.RootNode
{
    public class RootNodeManager : ItemManager
    {
        #region Private fields

        private UserControl userControl;

        #endregion

        public RootNodeManager()
        {
        }

        public override void FillUserControl()
        {
        }

        public override UserControl GenerateDetailUserControl()
        {
            // The control is returned without being stored in the userControl field.
            var rootNodeControl = new RootNodeControl();

            return rootNodeControl;
        }

        public override void ReleaseUserControl()
        {
            if (userControl != null)
            {
                userControl.Dispose();
                userControl = null;
            }
            // A full collection is forced on every release, whether or not a control was disposed.
            GC.Collect();
        }
    }
}
