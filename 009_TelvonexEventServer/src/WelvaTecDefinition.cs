/*
 * Main event-server plugin definition. Init sets up logging and tracking, subscribes to
 * configuration-changed indications, and starts the system manager in the background after a
 * delay. It then creates the action manager and background plugin, builds item nodes for custom
 * action elements, and arms a one-shot timer. The first successful indication refreshes all
 * action-preset item managers, and the timer refreshes them again whenever the preset library's
 * save date moves forward. The timer re-arms every second, but checks the library only once the
 * library's update interval has passed. Close unregisters, releases the system manager and
 * disposes the timer.
 */
using Telvonex.ApplicationTracking;
using Telvonex.EventServer.Actions;
using Telvonex.EventServer.Background;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Actions;
using Telvonex.OptimizerCommon.Actions.Library;
using Telvonex.OptimizerCommon.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Background;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.RuleAction;
using LogLog = Telvonex.LoggerRegistryConfig.Log;

namespace Telvonex.EventServer
{
    public class WelvaTecDefinition : PluginDefinition, IDisposable
    {
        /// <summary>
        /// Only the first timer callback waits this long; afterwards the callback re-arms itself at
        /// one second.
        /// </summary>
        private static readonly TimeSpan DelayBeforeFirstCustomItemsUpdate = TimeSpan.FromMinutes(5);

        private IActionPresetLibraryService libraryService = new ActionPresetLibraryService(true);
        private List<BackgroundPlugin> backgroundPlugins = new List<BackgroundPlugin>();
        private List<ItemNode> itemNodes = new List<ItemNode>();
        private ActionManager actionManager;
        private object configMessageReceiver;
        private Timer timer;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first callback always checks the library; it is
        /// stamped on every attempt, successful or not.
        /// </summary>
        private DateTime latestCustomItemsUpdate;
        /// <summary>
        /// Only library saves strictly later than this value trigger a timer-driven refresh; it
        /// starts at construction time.
        /// </summary>
        private DateTime latestSave = DateTime.Now;
        /// <summary>
        /// 0 until an indication finds the library loaded; reset to 0 on a failed or empty read so
        /// the next indication retries.
        /// </summary>
        private int isConnected;
        /// <summary>
        /// Each of these flags lets only the first generic error from its path go to tracking;
        /// later ones are only logged.
        /// </summary>
        private bool hasTrackedError;
        private bool hasTrackedErrorFromTimer;

        public static Guid PluginId
        {
            get { return new Guid("757C9D48-1A07-4B6E-91F6-042528CE800E"); }
        }

        public static Guid BackgroundPlugin
        {
            get { return new Guid("FA873430-034D-41B3-987E-C80B99BFC3DC"); }
        }

        public override System.Drawing.Image Icon
        {
            get { return OptimizerCommon.Properties.Resources.Optimizer_16x16; }
        }
        public override Guid Id
        {
            get { return PluginId; }
        }

        public override string Name
        {
            get { return Assembly.GetExecutingAssembly().GetName().Name; }
        }

        public override List<ItemNode> ItemNodes
        {
            get { return itemNodes; }
        }

        public override string Manufacturer
        {
            get { return ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute), false)).Company; }
        }

        public override string VersionString
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public override List<BackgroundPlugin> BackgroundPlugins
        {
            get { return backgroundPlugins; }
        }

        public override ActionManager ActionManager
        {
            get { return actionManager; }
        }

        public override void Init()
        {
            try
            {
                // The logger is installed first so the following messages and any tracking-init
                // failure are recorded.
                LogLog.Init(new EventPluginLogger());

                LogLog.Info("Init {0} {1}", Name, VersionString);

                try
                {
                    // A tracking-init failure is logged and Init continues with the default
                    // tracker instance.
                    Tracker.Init("EVT", false);
                }
                catch (Exception ex)
                {
                    LogLog.Error("Failed to init application tracking", ex);
                }

                InitConfigurationChangeIndicationReceiver();

                // Started without waiting; the returned task is handed to Track along with the
                // tracker.
                InitSystemManagerAsync().Track(Tracker.Instance, "Init System Manager");

                actionManager = new EventServerActionManager();

                backgroundPlugins.Add(new EventServerBackgroundPlugin());

                // Item nodes are built before the timer exists, since the timer callback reads
                // them.
                InitItemNodesForCustomActionElements();

                // An infinite period makes the timer fire once; the callback re-arms it.
                timer = new Timer(Timer_Callback, null, DelayBeforeFirstCustomItemsUpdate, Timeout.InfiniteTimeSpan);
            }
            catch (Exception ex)
            {
                TrackerFactory.Instance.TrackException(ex);
            }
        }

        public override void Close()
        {
            try
            {
                EnvironmentManager.Instance.UnRegisterReceiver(configMessageReceiver);

                OptimizerCommon.SystemControl.SystemManager.Release();

                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
            catch (Exception ex)
            {
                TrackerFactory.Instance.TrackException(ex);
            }
        }


        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Dispose only releases the timer; unregistering the receiver and releasing the system
            // manager happen in Close.
            if (disposing)
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        private string GetSiteId()
        {
            try
            {
                // The first system-defined item's ObjectId is hashed before use; an empty string
                // is returned if there is no item or reading fails.
                var items = Configuration.Instance.GetItems(ItemHierarchy.SystemDefined);
                var item = items?.FirstOrDefault();

                if(item != null)
                {
                    Guid id = item.FQID.ObjectId;
                    return HashUtil.GetHashedId(id.ToString());
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Couldn't get Site id", ex);
            }

            return string.Empty;
        }

        private void Timer_Callback(object o)
        {
            try
            {
                // For example, with an interval of 60000 ms and a last attempt 30 s ago, this
                // callback skips the update, and the timer fires again in one second.
                if (DateTime.Now - latestCustomItemsUpdate >= TimeSpan.FromMilliseconds(ActionPresetLibraryService.UpdateFrequencyMs))
                {
                    DoCustomItemsUpdate();
                }
            }
            catch (TaskCanceledException) { } 
            catch (OptimizerCommon.Persistence.MilestoneItemStoreServiceException ex1)
            {
                LogLog.Error("Action preset library could not be loaded. " + ex1.Message);
            }
            catch (TypeLoadException ex2)
            {
                LogLog.Error("Action preset library could not be loaded", ex2);
            }
            catch(ArgumentMIPException ex3)
            {
                LogLog.Error("Action preset library could not be loaded", ex3);
            } 
            catch (Exception ex)
            {
                // Only the first unexpected error is sent to tracking; later ones are written to
                // the log only.
                if(!hasTrackedErrorFromTimer)
                {
                    hasTrackedErrorFromTimer = true;

                    Tracker.Instance.TrackError("Couldn't Load Action Preset Library", ex);
                }
                else
                {
                    LogLog.Error("Couldn't load action preset library: " + ex.Message);
                }
            }
            finally
            {
                // Runs after every callback, failures included, and re-arms one second out; if
                // Close has nulled the timer, nothing is re-armed.
                timer?.Change(TimeSpan.FromSeconds(1), Timeout.InfiniteTimeSpan);
            }
        }

        private void DoCustomItemsUpdate()
        {
            try
            {
                var latestDate = libraryService.GetLatestSaveDate();

                // Equal or older dates do nothing; only a newer save refreshes the items.
                if(latestDate > latestSave)
                {
                    latestSave = latestDate;

                    foreach(var presetItemManager in GetItemPresetManagers())
                    {
                        presetItemManager.UpdateItems();
                    }

                    LogLog.Debug("Custom item list was updated");
                }
            }
            finally
            {
                // Stamped even when reading the library throws, so a failing library is retried
                // only after the update interval has passed again.
                latestCustomItemsUpdate = DateTime.Now;
            }
        }

        private void InitItemNodesForCustomActionElements()
        {
            // Clearing first keeps a rebuild from duplicating nodes.
            itemNodes.Clear();

            foreach(var action in ActionTypeDefinitionRepository.List.Where(def => def.CustomActionElement != null))
            {
                // One node per item kind: the first definition with a given kind supplies its
                // texts and item manager, and later definitions of that kind are skipped.
                if(!itemNodes.Any(n => n.ItemKind == action.CustomActionElement.Kind))
                    itemNodes.Add(new ItemNode(action.CustomActionElement.Kind, Guid.Empty, action.CustomActionElement.DefaultText, OptimizerCommon.Properties.Resources.Optimizer_16x16, action.CustomActionElement.DefaultTextMultiple, OptimizerCommon.Properties.Resources.Optimizer_16x16, Category.Adapters, true, ItemsAllowed.Many, ItemManagerFactory.CreateFromActionTypeDefinition(action)));
            }
        }

        [SuppressMessage("Usage", "VSTHRD110:Observe result of async calls", Justification = "Background init")]
        private async Task InitSystemManagerAsync()
        {
            // The system manager is initialised only after a fixed ten-second wait.
            await Task.Delay(TimeSpan.FromSeconds(10));

            OptimizerCommon.SystemControl.SystemManager.Init(() =>
                            {
                                return new OptimizerCommon.SystemControl.Module(OptimizerCommon.SystemControl.ModuleType.EventServer, Settings.CurrentVersion);
                            });
        }

        private IEnumerable<ActionPresetItemManager> GetItemPresetManagers()
        {
            // Nodes whose manager is not an ActionPresetItemManager are skipped.
            return itemNodes.Select(n => n.ItemManager).OfType<ActionPresetItemManager>();
        }

        private void InitConfigurationChangeIndicationReceiver()
        {
            configMessageReceiver = EnvironmentManager.Instance.RegisterReceiver(
                OnConfigurationChangedIndication, new MessageIdFilter(MessageId.Server.ConfigurationChangedIndication));
        }

        private object OnConfigurationChangedIndication(Message message, FQID dest, FQID source)
        {
            try
            {
                if (Interlocked.CompareExchange(ref isConnected, 1, 0) == 0)
                {
                    DateTime latestDate;
                    try
                    {
                        latestDate = libraryService.GetLatestSaveDate();
                    }
                    catch
                    {
                        // The flag is reset before rethrowing so the next indication tries again;
                        // the exception then goes to the outer handlers.
                        isConnected = 0;
                        throw;
                    }

                    // A default date means the library has not loaded yet.
                    if (latestDate == default(DateTime))
                    {
                        isConnected = 0;

                        // library is not loaded yet, wait for another indication
                        return null;
                    }

                    // Sent once per successful connection, since the flag blocks later
                    // indications.
                    Tracker.Instance.TrackEvent("Session Started", "SiteId", GetSiteId());

                    LogLog.Info("Event server connected to management server");

                    // Refresh item managers when event server connected 
                    GetItemPresetManagers().ToList().ForEach(i => i.UpdateItems());
                }
            }
            catch (OptimizerCommon.Persistence.MilestoneItemStoreServiceException ex) when (ex.InnerException is TypeLoadException)
            {
                // An inner TypeLoadException is reported separately from other library-load
                // failures.
                LogLog.Error("Could not load action preset library. Too old system? " + ex.InnerException.Message);
            }
            catch (OptimizerCommon.Persistence.MilestoneItemStoreServiceException ex)
            {
                LogLog.Error("Action preset library could not be loaded. " + ex.Message);
            }
            catch (TaskCanceledException) 
            { 
            }
            catch (Exception ex)
            {
                if(!hasTrackedError)
                {
                    hasTrackedError = true;

                    Tracker.Instance.TrackError("Handle Configuration Changed Indication Error", ex);
                }
                else
                {
                    LogLog.Error("Error when handling ConfigurationChangedIndication message", ex);
                }
            }

            return null;
        }
    }
}
