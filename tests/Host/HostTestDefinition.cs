/*
 * Minimal plug-in definition for the host tests. Init builds one admin item node, whose manager
 * lists the items of ItemKind stored under PluginId in the configuration. The definition also
 * offers one view item plug-in. The Initialized flag records Init and Close, so a test can check
 * that the host called both.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Client;

namespace Telvonex.Tests.Host
{
    /// <summary>
    /// The smallest plug-in the host stand-in can load while the project's own plug-ins do not build:
    /// one admin node whose items are kept in the item store, and one view item.
    /// </summary>
    internal class HostTestDefinition : PluginDefinition
    {
        /// <summary>
        /// Fixed ids, so a test can save items for this plug-in before the host loads it.
        /// </summary>
        public static readonly Guid PluginId = new Guid("3c5e8e4e-8d1f-4c61-9a52-8a1f0c6d2b01");
        public static readonly Guid ItemKind = new Guid("3c5e8e4e-8d1f-4c61-9a52-8a1f0c6d2b02");

        /// <summary>
        /// Null until Init runs, so the host has to call Init before reading ItemNodes.
        /// </summary>
        private List<ItemNode> itemNodes;

        public bool Initialized { get; private set; }

        public override Guid Id => PluginId;
        public override string Name => "Host test plug-in";
        public override List<ItemNode> ItemNodes => itemNodes;
        /// <summary>
        /// A new view item plug-in instance is returned on every read.
        /// </summary>
        public override List<ViewItemPlugin> ViewItemPlugins => new List<ViewItemPlugin> { new TestViewItemPlugin() };

        public override void Init()
        {
            Initialized = true;
            itemNodes = new List<ItemNode>
            {
                new ItemNode(ItemKind, Guid.Empty, "Test item", null, "Test items", null, Category.GeneralSettings, false, ItemsAllowed.Many, new TestItemManager())
            };
        }

        public override void Close()
        {
            Initialized = false;
        }

        private class TestItemManager : ItemManager
        {
            public override List<Item> GetItems()
            {
                // Returns the items saved with SaveItemConfiguration under PluginId and ItemKind,
                // with no parent.
                return Configuration.Instance.GetItemConfigurations(PluginId, null, ItemKind);
            }
        }

        private class TestViewItemPlugin : ViewItemPlugin
        {
            public override Guid Id => new Guid("3c5e8e4e-8d1f-4c61-9a52-8a1f0c6d2b03");
            public override string Name => "Host test view item";
            public override void Init() { }
            public override void Close() { }
            public override ViewItemManager GenerateViewItemManager() => null;
        }
    }
}
