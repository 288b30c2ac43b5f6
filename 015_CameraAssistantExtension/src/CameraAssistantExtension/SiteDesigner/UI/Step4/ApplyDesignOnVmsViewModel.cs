/*
 * Applies the loaded design to the VMS in wizard step 4. It runs the configuration services in
 * list order on a background thread, gathers their results into a tree, and pushes progress text
 * to the UI thread. The services report progress back through this object as IProgress. Unless the
 * token is cancelled, step 5 is unlocked afterwards, even when configuration failed, so the
 * results can be shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.SiteDesigner.Api;
using CameraAssistantExtension.SiteDesigner.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace CameraAssistantExtension.SiteDesigner.UI.Step4
{
    internal class ApplyDesignOnVmsViewModel : ObservableObject, IProgress<ConfigurationStatus>
    {
        private bool isLoading;
        private string progressHeaderLabelText;
        private ResultType importStatus;
        /// <summary>
        /// Replaced by InitVmsSetupAsync before each run.
        /// </summary>
        private List<ISiteDesignerConfigurationService> configurationServices = new List<ISiteDesignerConfigurationService>();

        public event EventHandler IsValidChanged;

        public IEnumerable<SdItem> DesignDevices { get; private set; }
        public List<SdMap> Maps { get; private set; }
        public List<SdSchedule> Schedules { get; private set; }
        public List<PairedDevice> PairedDevices { get; private set; }

        public ResultType ImportStatus
        {
            get => importStatus;
            private set => SetProperty(ref importStatus, value);
        }

        public List<IResult> Results { get; private set; }

        public bool IsLoading
        {
            get => isLoading;
            private set => SetProperty(ref isLoading, value);
        }

        public string ProgressHeaderLabelText
        {
            get => progressHeaderLabelText ?? string.Empty;
            private set => SetProperty(ref progressHeaderLabelText, value);
        }

        public bool IsValid { get; private set; }

        public async Task InitVmsSetupAsync(SiteDesignImportWizardData data, CancellationToken ct)
        {
            // Expects data.SiteDesign.Settings.Items to be set, which
            // ProjectOverviewViewModel.LoadAsync checks before marking the design Done.
            DesignDevices = data.SiteDesign.Settings.Items.Devices;
            PairedDevices = data.PairedDevices;
            Maps = data.SiteDesign.Settings.Maps;
            Schedules = data.SiteDesign.Settings.Schedules;
            IsLoading = true;
            // Services run in this order, and an exception from one stops the ones after it.
            configurationServices = new List<ISiteDesignerConfigurationService>
            {
                new SiteDesignerStorageConfigService(PairedDevices),
                new SiteDesignerScheduleConfigService(DesignDevices, Schedules),
                new SiteDesignerDeviceInfoConfigService(PairedDevices, Maps),
                new SiteDesignerStreamConfigService(PairedDevices),
                new SiteDesignerRecordingRulesConfigService(PairedDevices, Schedules),
            };
            
            try
            {
                // The token is not passed to Task.Run. Cancellation arrives as an
                // OperationCanceledException from a service, which RunDeviceConfiguration
                // rethrows.
                await Task.Run(() => RunDeviceConfiguration(ct));
            }
            catch (OperationCanceledException)
            {
                Log.Info("The import was aborted");
            }
            finally
            {
                IsLoading = false;
                // Only cancellation keeps step 5 locked. Errors reported by the services still
                // unlock it.
                if (!ct.IsCancellationRequested)
                {
                    UnlockStep5();
                }
            }
        }

        public void Report(ConfigurationStatus status)
        {
            // Progress is treated as a fraction and truncated. For example, Title "Streams" with
            // Progress 0.456 shows "Streams 45%".
            UpdateProgressHeader($"{status.Title} {(int)(100 * status.Progress)}%");
        }

        /// <summary>
        /// Sets this instance as valid and triggers IsValidChanged event.
        /// </summary>
        public void UnlockStep5()
        {
            IsValid = true;
            // IsValid raises no PropertyChanged, so listeners learn of the change only through
            // this event.
            IsValidChanged.Invoke(this, EventArgs.Empty);
        }
                
        private void RunDeviceConfiguration(CancellationToken ct)
        {
            List<IResult> moduleResults = new List<IResult>();
            Result operationsResult = new Result(Resources.SdResultConfiguration);
            string currentOperationTitle = string.Empty;
            try
            {
                foreach (ISiteDesignerConfigurationService service in configurationServices)
                {
                    // Kept outside the loop so the catch below can name the service that failed.
                    currentOperationTitle = service.OperationName;
                    UpdateProgressHeader(currentOperationTitle);
                    operationsResult.Children.Add(service.Run(ct, this));
                }
            }
            catch (OperationCanceledException)
            {
                // Rethrown so that a cancellation is not recorded as a fatal error.
                throw;
            }
            catch (Exception ex)
            {
                // Placed first in the list. Results from services that had already finished stay
                // in operationsResult.
                moduleResults.Insert(0, CreateFatalErrorResult(currentOperationTitle, ex));
            }
            moduleResults.Add(operationsResult);

            Results = moduleResults;

            // Collects warnings from the whole tree, not just its top level.
            var warnings = GetWarningsFromResult(operationsResult);
            // Checks only the types of the top-level entries: the fatal error entry, if any, and
            // operationsResult itself.
            if (moduleResults.Any(r => r.Type == ResultType.Error))
            {
                UpdateProgressHeader(Resources.SiteDesignerProgressDesignFailed, ResultType.Error);
                // For a fatal error, this is the exception that CreateFatalErrorResult stored as
                // UserData on its child.
                Exception introducedException = moduleResults.First(r => r.Type == ResultType.Error).Children.FirstOrDefault(r => r.Type == ResultType.Error).UserData as Exception;
                Tracker.Instance.TrackError("Fatal Site Designer Import Error", introducedException);
            }
            else if (warnings.Any())
            {
                UpdateProgressHeader(Resources.SiteDesignerProgressDesignAppliedWarnings, ResultType.Warning);
            }
            else
            {
                UpdateProgressHeader(Resources.SiteDesignerProgressDesignApplied);
            }

            TrackWarnings(warnings);

            Tracker.Instance.TrackEvent("Site Designer Import Complete", properties: new Dictionary<string, string>
            {
                { "IsFailure", moduleResults.Any(r => r.Type == ResultType.Error).ToString() },
            }, metrics: new Dictionary<string, double>
            {
                { "WarningCount", warnings.Count() },
                { "DeviceCount", PairedDevices.Count },
                { "Schedules", Schedules.Count },
            });
        }

        /// <summary>
        /// Updates the "Progress header label text". The text describes the current configured module.
        /// </summary>
        /// <param name="text">The text to be shown in the WPF Label.</param>
        private void UpdateProgressHeader(string text, ResultType resultType = ResultType.Success)
        {
            Log.Info("Progress: " + text);
            // Called from the background thread, so bound properties are set on the UI thread.
            // Without a running Application, the text is only logged.
            System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                ProgressHeaderLabelText = text;
                ImportStatus = resultType;
            }));
        }

        private void TrackWarnings(List<IResult> warnings)
        {
            // Identical warnings are merged. For example, three warnings with the same title and
            // description send one event with Count 3.
            var groupedWarnings = warnings.Where(w => w.Type == ResultType.Warning).GroupBy(w => w.Title + " - " + w.Description);
            foreach (var group in groupedWarnings)
            {
                Tracker.Instance.TrackEvent("Site Designer Import Warning", metrics: new Dictionary<string, double>
                {
                    { "Count", group.Count() },
                }, properties: new Dictionary<string, string>
                {
                    { "Name", group.First().Title},
                    { "Description", group.First().Description },
                });
            }
        }

        private IResult CreateFatalErrorResult(string currentOperationTitle, Exception ex)
        {
            // Rebuilds the stack trace by splitting on one separator and rejoining with a
            // separator followed by a line break, so the details text spans several lines.
            string stackTrace = string.Join("at\", \r\n", ex.StackTrace.Split(new string[] { "at\"," }, StringSplitOptions.RemoveEmptyEntries));
            Result resultAbortedImport = new Result(Resources.SdResultErrorAbortedImport, ResultType.Error);
            string resultModuleErrorDescription = string.Format(Resources.SdResultErrorAbortedImportModule, currentOperationTitle);
            string resultErrorTypeDescription = string.Format(Resources.SdResultErrorAbortedImportErrorDetails, ex.Message, ex.GetType().Name, stackTrace);
            // The exception is kept as UserData, where RunDeviceConfiguration reads it back for
            // tracking.
            Result resultModuleFailed = new Result(resultModuleErrorDescription, ResultType.Error, resultErrorTypeDescription, ex);
            resultAbortedImport.Children.Add(resultModuleFailed);
            return resultAbortedImport;
        }

        /// <summary>
        /// Depth-first walk: a warning is added before any warnings nested under it.
        /// </summary>
        private List<IResult> GetWarningsFromResult(IResult result)
        {
            List<IResult> warnings = new List<IResult>();
            foreach (IResult child in result.Children)
            {
                if (child.Type == ResultType.Warning)
                {
                    warnings.Add(child);
                }

                warnings.AddRange(GetWarningsFromResult(child));
            }
            return warnings;
        }
    }
}
