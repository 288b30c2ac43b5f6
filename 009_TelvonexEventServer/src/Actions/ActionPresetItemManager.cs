/*
 * Exposes the stored action presets of one action type as items of one item kind, and tells
 * clients when that set changes. Init and Close do nothing. UpdateItems is the only path that
 * fills the list. It rebuilds the list from the preset library and then posts a
 * configuration-changed indication for the kind. Some library failures are logged and swallowed,
 * so the indication is still posted. Store failures and type-load failures are rethrown, so the
 * indication is skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Messaging;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Actions;
using Telvonex.OptimizerCommon.Actions.Library;
using Telvonex.OptimizerCommon.Persistence;

namespace Telvonex.EventServer.Actions
{
    internal class ActionPresetItemManager : ItemManager
    {
        private readonly IActionPresetLibraryService libraryService;

        private readonly ActionType actionType;
        private readonly Guid itemKind;

        /// <summary>
        /// GetItems returns this same instance, and InitItems refills it in place. It is empty
        /// until UpdateItems first runs.
        /// </summary>
        private readonly List<Item> items = new List<Item>();

        public ActionPresetItemManager(ActionType actionType, Guid itemKind)
        {
            this.actionType = actionType;
            this.itemKind = itemKind;

            libraryService = new ActionPresetLibraryService(loggerInDesktopApp: true);
        }

        public override void Init()
        {
        }

        public override void Close()
        {
        }

        public override List<Item> GetItems()
        {
            return items;
        }

        /// <summary>
        /// Updates items of the client with current action presets
        /// </summary>
        public void UpdateItems()
        {
            InitItems();
            NotifyItemsUpdate();
        }

        private void InitItems()
        {
            try
            {
                var presets = libraryService.GetActionPresets();
                // The list is cleared only after GetActionPresets returns, so an exception from
                // that call leaves the previous items in place.
                items.Clear();

                // Each item's FQID has the master site's server id, an empty parent and this
                // manager's kind. Its object id is the preset id and its display name is the
                // preset name.
                foreach (var preset in presets.Where(a => a.ActionType == actionType))
                {
                    items.Add(new Item(new FQID(EnvironmentManager.Instance.MasterSite.ServerId,
                        Guid.Empty, preset.Id, FolderType.No, itemKind) { ObjectId = preset.Id }, preset.Name));
                }

                Log.Debug($"Action preset items for {actionType} initialized.");
            }
            catch (IncompatibleLibraryVersionException ex)
            {
                // A version mismatch or a cancellation is only logged. The other two exception
                // types are rethrown, so UpdateItems never reaches NotifyItemsUpdate in those
                // cases.
                Log.Error("Incompatible action preset library", ex);
            }
            catch (MilestoneItemStoreServiceException ex)
            {
                Log.Error("Action preset library could not be loaded", ex);
                throw;
            }
            catch (TypeLoadException ex)
            {
                Log.Error("Action preset library could not be loaded", ex);
                throw;
            }
            catch (TaskCanceledException)
            {
                Log.Error("Loading action preset library operation canceled");
            }
        }

        private void NotifyItemsUpdate()
        {
            Log.Debug("Sending ConfigurationChangedIndication...");

            // When MIP SDK client (e.g. Smart Client) receives SERVER_CONFIGURATION_CHANGED_INDICATION msg it marks only item with type equal source.Kind
            EnvironmentManager.Instance.PostMessage(new Message(MessageId.Server.ConfigurationChangedIndication,
                new FQID(EnvironmentManager.Instance.MasterSite.ServerId, FolderType.No, itemKind)));
        }
    }
}
