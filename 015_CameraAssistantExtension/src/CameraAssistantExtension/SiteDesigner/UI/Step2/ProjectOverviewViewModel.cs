/*
 * Drives wizard step 2, which loads the site design and the VMS device list and exposes their
 * names, counts and per-part statuses for binding. LoadAsync handles the two parts one after
 * another, and each part fails on its own: it sets its status to Error with the message as tool
 * tip, while the other part can still succeed. IsValid needs both statuses at Done. Exceptions
 * raised after cancellation is requested are not caught and reach the caller.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.SiteDesigner.Api;
using CameraAssistantExtension.SiteDesigner.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;

namespace CameraAssistantExtension.SiteDesigner.UI.Step2
{
    internal class ProjectOverviewViewModel : ObservableObject
    {
        private Step2ImportStatus designFetchStatus;
        private Step2ImportStatus vmsDeviceFetchStatus;
        private int vmsDevices;
        private int designDevices;
        private string designName;
        private bool isLoading;
        private string designErrorToolTip;
        private string vmsErrorToolTip;
        /// <summary>
        /// Each view model owns its own request service.
        /// </summary>
        private readonly ISiteDesignerWebRequestService webRequestService = new SiteDesignerWebRequestService();

        public Step2ImportStatus DesignFetchStatus
        {
            get => designFetchStatus;
            set => SetProperty(ref designFetchStatus, value);
        }

        public Step2ImportStatus VmsDeviceFetchStatus
        {
            get => vmsDeviceFetchStatus;
            set => SetProperty(ref vmsDeviceFetchStatus, value);
        }

        public string DesignName
        {
            get => designName;
            set => SetProperty(ref designName, value);
        }

        public string DesignErrorToolTip
        {
            get => designErrorToolTip;
            set => SetProperty(ref designErrorToolTip, value);
        }

        public string VmsErrorToolTip
        {
            get => vmsErrorToolTip;
            set => SetProperty(ref vmsErrorToolTip, value);
        }

        public bool IsLoading
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }

        public int VmsDevices
        {
            get => vmsDevices;
            set => SetProperty(ref vmsDevices, value);
        }

        public int DesignDevices
        {
            get => designDevices;
            set => SetProperty(ref designDevices, value);
        }

        /// <summary>
        /// True once both the design and the VMS devices are loaded.
        /// </summary>
        public bool IsValid => DesignFetchStatus == Step2ImportStatus.Done && VmsDeviceFetchStatus == Step2ImportStatus.Done;

        /// <summary>
        /// Loads the design (from the design server by access code, else from the chosen file's
        /// content) and the VMS devices into the shared data. A failure sets that part's status to
        /// Error with the reason as tool tip.
        /// </summary>
        public async Task LoadAsync(SiteDesignImportWizardData data, CancellationToken ct)
        {
            IsLoading = true;
            try
            {
                // An access code wins: the design is fetched from the server. Otherwise the text
                // read from the chosen file is used.
                var content = string.IsNullOrEmpty(data.AccessCode)
                    ? data.SiteDesignerFileContent
                    : await webRequestService.RequestProjectDataAsync(data.AccessCode, ct);
                // Content that yields no object, or an object without Settings.Items, is turned
                // into an exception so the catch below reports it like any parse error.
                data.SiteDesign = JsonConvert.DeserializeObject<SdRoot>(content ?? string.Empty);
                if (data.SiteDesign?.Settings?.Items == null)
                {
                    throw new JsonSerializationException("The file holds no site design");
                }
                DesignName = data.SiteDesign.Settings.Name;
                DesignDevices = data.SiteDesign.Settings.Items.Devices.Count();
                DesignFetchStatus = Step2ImportStatus.Done;
            }
            catch (Exception ex) when (!ct.IsCancellationRequested)
            {
                Log.Error("Could not load the site design", ex);
                // Clears a partly read design so later steps do not use it.
                data.SiteDesign = null;
                DesignErrorToolTip = ex.Message;
                DesignFetchStatus = Step2ImportStatus.Error;
            }

            try
            {
                // Runs device discovery on the thread pool to keep the UI responsive. The token
                // only stops a task that has not started yet.
                data.VmsDevices = await Task.Run(() => new DeviceFinder(false, true).FindAll().ToList(), ct);
                VmsDevices = data.VmsDevices.Count;
                VmsDeviceFetchStatus = Step2ImportStatus.Done;
            }
            catch (Exception ex) when (!ct.IsCancellationRequested)
            {
                Log.Error("Could not read the VMS devices", ex);
                VmsErrorToolTip = ex.Message;
                VmsDeviceFetchStatus = Step2ImportStatus.Error;
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
