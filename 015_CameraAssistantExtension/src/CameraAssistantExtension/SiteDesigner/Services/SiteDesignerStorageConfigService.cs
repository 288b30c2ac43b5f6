/*
 * For each recording server, storages are set up to match the retention times of the paired
 * cameras hosted on that server. The server's cameras, including the channels of multi-channel
 * cameras, are grouped by retention time. If the default storage has no additional storage devices
 * and all cameras share one retention time, the default storage is renamed and re-timed in place.
 * Otherwise each retention group gets a storage named by its day count, created from the default
 * storage's size and path unless a storage of that name already exists. Results form a tree with
 * one root, one child per recording server and one grandchild per storage action.
 */
namespace CameraAssistantExtension.SiteDesigner.Services;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Telvonex.OptimizerCommon.Administration;
using CameraAssistantExtension.SiteDesigner.Api;
using CameraAssistantExtension.SiteDesigner.Services.Private;
using Newtonsoft.Json.Linq;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

/// <summary>
/// Configures storages on the system according to aggregated storage specifications from devices.
/// </summary>
internal class SiteDesignerStorageConfigService : ISiteDesignerConfigurationService
{
    private readonly IConfigApiUtilityService configApiUtilityService;
    private readonly StorageConfigurationService storageConfigService;
    /// <summary>
    /// Filtered per recording server in Run through GetIfHardwareIsOnRecordingServer.
    /// </summary>
    private readonly List<PairedDevice> pairedDevices;

    /// <summary>
    /// Initializes a new instance of the <see cref="SiteDesignerStorageConfigService"/> class.
    /// </summary>
    /// <param name="pairedDevices">The paired devices ready for configuration.</param>
    public SiteDesignerStorageConfigService(List<PairedDevice> pairedDevices)
    {
        // The server id from the platform configuration singleton scopes every
        // StorageConfigurationService call.
        var serverFqid = Configuration.Instance.ServerFQID.ServerId;
        this.configApiUtilityService = new ConfigApiUtilityService();
        this.storageConfigService = new StorageConfigurationService(serverFqid);
        this.pairedDevices = pairedDevices;
    }

    /// <inheritdoc />
    public string OperationName => Properties.Resources.SiteDesignerProgressCreatingStorages;

    /// <inheritdoc />
    [System.ComponentModel.Localizable(false)]
    public IResult Run(CancellationToken ct, IProgress<ConfigurationStatus> progress)
    {
        IResult results = new Result(Properties.Resources.SdResultCategoryStorageSetupTitle, ResultType.Success);

        // Get all recording servers
        var recordingServers = this.configApiUtilityService.GetAllRecordingServers();

        foreach (var recordingServer in recordingServers)
        {
            IResult recordingServerResult = new Result(recordingServer.DisplayName, ResultType.Success);
            results.Children.Add(recordingServerResult);

            // Keeps only devices whose hardware parent path names this recording server, so each
            // device is handled under at most one server.
            var recordingServerDevices = this.pairedDevices.Where(d => this.GetIfHardwareIsOnRecordingServer(d.Hardware, recordingServer)).ToList();

            var recorderStorages = this.configApiUtilityService.GetRecordingServerStorages(recordingServer);
            var defaultSystemStorage = recorderStorages.FirstOrDefault(s => this.storageConfigService.GetIsDefault(s));

            // With no cameras the lookup is empty, so Count is 0, the in-place branch is skipped,
            // the loop below does nothing and the server result has no children.
            var uniqueRetentionTimes = this.GetUniqueRetentionTimes(recordingServerDevices);

            var containsAdditionalStorages = this.storageConfigService.GetStorageDevices(defaultSystemStorage).Any();
            // Example: cameras at 7 and 30 days give two groups, so separate storages are created
            // even when the default has no additional storage devices.
            if (!containsAdditionalStorages && uniqueRetentionTimes.Count == 1)
            {
                // Modify the default storage to match the retention days
                recordingServerResult.Children.Add(
                    this.ModifyExistingStorage(defaultSystemStorage, uniqueRetentionTimes.First().Key));
                continue;
            }

            foreach (var group in uniqueRetentionTimes)
            {
                // Only the day component counts, so a retention of 7 days 12 hours gives "Keep
                // recordings for 7 days".
                var newStorageName = $"Keep recordings for {group.Key.Days} days";
                // The retention is passed to AddStorage as minutes in string form, for example 30
                // days becomes "43200".
                var retentionStringTotalMinutes = group.Key.TotalMinutes.ToString();

                // Only storages read before the loop are searched, so the match is by exact name
                // against the server's existing storages.
                var currentStorage = recorderStorages.FirstOrDefault(s => this.storageConfigService.GetName(s) == newStorageName);
                if (currentStorage is null)
                {
                    // Use the system default storage as template for a new storage
                    var defaultStorage = recorderStorages.FirstOrDefault(c =>
                        ConfigApiHelper.TryGetProperty(
                            c,
                            StorageProperties.IsDefault,
                            out var storage) &&
                        storage.Value == bool.TrueString);

                    // The size string is passed to AddStorage unchanged. The derived maxSize uses
                    // integer division and appears only in the result message, for example
                    // "500000" MB gives 488.
                    var maxSizeString = defaultStorage.Properties
                        .First(p => p.Key == StorageProperties.MaxSizeInMb).Value;
                    var maxSize =
                        int.Parse(maxSizeString) / 1024;

                    var location = this.storageConfigService.GetDiskPath(defaultStorage);

                    this.storageConfigService.AddStorage(
                        recordingServer,
                        newStorageName,
                        Properties.Resources.SiteDesignerStorageDescription,
                        retentionStringTotalMinutes,
                        maxSizeString,
                        location,
                        false);

                    IResult createdStorageResult =
                        new Result(string.Format(Properties.Resources.SiteDesignerSuccessCreatedStorage, newStorageName, maxSize), ResultType.Success);
                    recordingServerResult.Children.Add(createdStorageResult);
                }
                else
                {
                    // Storage already exists so just report the name
                    IResult setupResult =
                        new Result(string.Format(Properties.Resources.SdResultSuccessStorageExists, newStorageName), ResultType.Success);
                    recordingServerResult.Children.Add(setupResult);
                }
            }
        }

        return results;
    }

    /// <summary>
    /// The result is titled with the storage's display name as read before the rename. It gets one
    /// child for the rename and one for the retention change.
    /// </summary>
    private IResult ModifyExistingStorage(ConfigurationItem storage, TimeSpan timeSpan)
    {
        var successResult = new Result(
            string.Format(Properties.Resources.SdResultSuccessModifiedStorage, storage.DisplayName), ResultType.Success);

        var newStorageName = $"Keep recordings for {timeSpan.Days} days";

        this.storageConfigService.SetName(
            storage,
            newStorageName);

        successResult.Children.Add(
            new Result(string.Format(Properties.Resources.SdResultSuccessSetStorageName, newStorageName), ResultType.Success));

        // Update the default to match the retention times
        this.storageConfigService.SetRetainMinutes(
            storage,
            timeSpan);

        // TotalDays can be fractional, for example 1.5 for 36 hours.
        successResult.Children.Add(
            new Result(string.Format(Properties.Resources.SdResultSuccessSetStorageRetentionDays, timeSpan.TotalDays), ResultType.Success));

        return successResult;
    }

    /// <summary>
    /// Devices whose Design is neither camera type add nothing. Because GroupBy already makes the
    /// keys unique, each key maps to exactly one list, and Count equals the number of distinct
    /// retention times.
    /// </summary>
    private ILookup<TimeSpan, List<SdCamera>> GetUniqueRetentionTimes(List<PairedDevice> pairedDevices)
    {
        // Collect all cameras, including the channels of multi-channel cameras, and group them by retention time.
        List<SdCamera> cameras = new List<SdCamera>();
        foreach (var device in pairedDevices)
        {
            if (device.Design is SdCamera camera)
            {
                cameras.Add(camera);
            }
            else if (device.Design is SdMultiChannelCamera multiChannel)
            {
                cameras.AddRange(multiChannel.Cameras);
            }
        }

        var grouped = cameras
            .GroupBy(c => c.Recording.Storage.RetentionTimeDays)
            .ToLookup(g => g.Key, g => g.ToList());

        return grouped;
    }

    [System.ComponentModel.Localizable(false)]
    private static readonly string RecordingServerPathRegex = @"RecordingServer\[\w{8}-\w{4}-\w{4}-\w{4}-\w{12}\]";

    private bool GetIfHardwareIsOnRecordingServer(ConfigurationItem hardware, ConfigurationItem recordingServerToCheck)
    {
        // Only the first match in the parent path is used. It must equal the server's Path
        // exactly, and hardware without a match is excluded.
        var regex = Regex.Match(hardware.ParentPath, RecordingServerPathRegex);
        return regex.Success && regex.Value == recordingServerToCheck.Path;
    }
}
