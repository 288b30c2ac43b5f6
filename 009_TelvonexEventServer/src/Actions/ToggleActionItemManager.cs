using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Messaging;
using Telvonex.OptimizerCommon.Actions;

namespace Telvonex.EventServer.Actions
{
    internal class ToggleActionItemManager : ItemManager
    {
        /// <summary>
        /// These fixed ids identify the two toggle items. GetToggleState maps them back to on and
        /// off.
        /// </summary>
        private static readonly Guid OnId = new Guid("C1D14D1E-AC95-4AD1-8848-52F7005AE7CC");
        private static readonly Guid OffId = new Guid("23F437BE-24BF-4C4F-AB5F-7C305E2238DE");

        private Guid itemKind;
        private List<Item> items;
        private object configChangedReceiver;

        public ToggleActionItemManager()
        {
            // Items get the same kind as the toggle action element so rules can match them.
            itemKind = new ToggleActionElement().Kind;
        }

		/// <param name="itemId">Id of the toggle on or off action item</param>
		/// <returns>True if action is toggle on. False if action is toggle off. Throws ArgumentException if incompatible id</returns>
		public static bool GetToggleState(Guid itemId)
        {
            if (itemId == OnId)
                return true;

            else if (itemId == OffId)
                return false;

            else
                throw new ArgumentException("Incompatible toggle action item id");
        }

        /// <summary>
        /// If registration fails, the exception is tracked and items stays null. GetItems then
        /// returns null.
        /// </summary>
        public override void Init()
        {
            try
            {
                configChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(PluginConfigurationChangedAfter,
                    new MessageIdFilter(MessageId.System.SystemConfigurationChangedIndication));

                // There are exactly two static items, "Turn on" and "Turn off", owned by the
                // master site server.
                items = new List<Item>
                {
                    new Item(new FQID(EnvironmentManager.Instance.MasterSite.ServerId, Guid.Empty,
                        OnId, FolderType.No, itemKind) {ObjectId = OnId}, "Turn on"),

                    new Item(new FQID(EnvironmentManager.Instance.MasterSite.ServerId, Guid.Empty,
                        OffId, FolderType.No, itemKind) {ObjectId = OffId}, "Turn off"),
                };
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, null, null, null);
            }
        }

        public override void Close()
        {
            try
            {
                // Close assumes Init registered a receiver. A failure here is only tracked.
                EnvironmentManager.Instance.UnRegisterReceiver(configChangedReceiver);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, null, null, null);
            }
        }

        public override List<Item> GetItems()
        {
            return items;
        }

        /// <summary>
        /// On any system configuration change, a server configuration change for this item kind is
        /// re-posted so clients refresh the toggle items.
        /// </summary>
        private object PluginConfigurationChangedAfter(Message message, FQID dest, FQID source)
        {
            // When MIP SDK client (e.g. Smart Client) receives SERVER_CONFIGURATION_CHANGED_INDICATION msg it marks item as changed even if Item is not on event server.
            // If the event server sends SERVER_CONFIGURATION_CHANGED_INDICATION when source plugin sends SYSTEM_CONFIGURATION_CHANGED_IND_A
            // then the MIP SDK client does not mark such item as changed.

            EnvironmentManager.Instance.PostMessage(new Message(MessageId.Server.ConfigurationChangedIndication,
                new FQID(EnvironmentManager.Instance.MasterSite.ServerId, FolderType.No, itemKind)));
            return null;
        }
    }
}
