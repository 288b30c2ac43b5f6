/*
 * Registers the cardholder management view item with a fixed id, a shared icon and a localized tab
 * title, and hides its setup item. Each request gets a new CardholderManagementViewItemManager,
 * and creation failures are tracked and then rethrown. Init and Close do nothing.
 */
using Telvonex.OptimizerCommon.Properties;
using System;
using System.Drawing;
using VideoOS.Platform.Client;

namespace CameraAssistantExtension.SecureEntry.Client.CardholderManagement
{
    internal class CardholderManagementViewItemPlugin : ViewItemPlugin
    {
        /// <summary>
        /// Parsed from a constant string on each read, so every read yields the same Guid.
        /// </summary>
        public override Guid Id => Guid.Parse("A132EB26-70C0-4CDD-A9B6-82457662F825");
        public override Image Icon => Resources.Optimizer_16x16;
        public override string Name => CameraAssistantExtension.Properties.Resources.CardholderManagementTabTitle;
        public override bool HideSetupItem => true;

        public override void Close()
        { }

        public override ViewItemManager GenerateViewItemManager()
        {
            try
            {
                return new CardholderManagementViewItemManager();
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
                // Rethrown after tracking so the caller still sees the failure.
                throw;
            }
        }

        public override void Init()
        { }
    }
}
