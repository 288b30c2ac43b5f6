/*
 * Creates or extends VMS recording rules so that cameras in a site design record on the schedules
 * assigned to them. Run walks each schedule that has paired items, maps the design cameras of each
 * paired device to camera item paths on the VMS hardware, and splits those paths into a continuous
 * set and a motion set. Each non-empty set either goes into a new rule bound to the time profile
 * named after the schedule, or is merged into an existing rule with the same name. The time
 * profiles must already exist under the schedule names, and the returned result holds one success
 * or warning entry per rule.
 */
using Telvonex.OptimizerCommon.Administration;
using CameraAssistantExtension.SiteDesigner.Api;
using CameraAssistantExtension.SiteDesigner.Services.Private;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace CameraAssistantExtension.SiteDesigner.Services
{
    [System.ComponentModel.Localizable(false)]
    internal class SiteDesignerRecordingRulesConfigService : ISiteDesignerConfigurationService
    {
        /// <summary>
        /// Message prefix that Run checks with StartsWith to turn a failed update of an existing
        /// rule into a warning instead of rethrowing the exception.
        /// </summary>
        private const string MissingTimeProfileExceptionStart = "Value for WithinTimeProfile.TimeProfile";
        /// <summary>
        /// Selector values for GetCameraPaths; they decide whether a camera's continuous or motion
        /// recording schedule is compared with the schedule id.
        /// </summary>
        private const string RecordingTypeContinuous = "continuous";
        private const string RecordingTypeMotion = "motion";
        /// <summary>
        /// Property key on a hardware camera sub-item; GetCameraPaths parses its value as an
        /// integer and compares it with the camera's position in the device's design camera list.
        /// </summary>
        private const string ChannelKey = "Channel";
        /// <summary>
        /// Name of the existing rule that CreateScheduledMotionDetectionRule looks up among the
        /// fetched rules.
        /// </summary>
        private const string VmsDefaultRecordOnMotionName = "Default Record on Motion Rule";
        private const string VmsDeviceIdsName = "DeviceIds";
        private const string VmsDelayName = "Delay";
        /// <summary>
        /// Event group and event names passed to AddEventRule as the start and stop triggers of a
        /// new motion rule.
        /// </summary>
        private const string VmsDevicesPredefinedEvents = "Devices - Predefined events";
        private const string VmsMotionStartedName = "Motion Started";
        private const string VmsMotionStoppedName = "Motion Stopped";
        /// <summary>
        /// Value placed in the DeviceIds parameter of a motion rule's start action, in place of a
        /// list of camera paths.
        /// </summary>
        private static readonly string EventTriggerCamera = "Camera[00000000-0000-0000-0000-000000000000]";

        private readonly IConfigApiUtilityService configApiUtilityService;
        private readonly RulesConfigurationService rulesConfigService;
        /// <summary>
        /// Pairs of design item and VMS item; Vms.UserData is expected to hold the VMS hardware
        /// ConfigurationItem, and devices where it does not are skipped.
        /// </summary>
        private readonly List<PairedDevice> pairedDevices;
        /// <summary>
        /// All design schedules; Run narrows them to the ones used by paired designs.
        /// </summary>
        private readonly List<SdSchedule> schedules;

        /// <summary>
        /// Keeps both lists by reference and builds the helper services against the server id of
        /// the current platform configuration, so that configuration must already be initialised
        /// when this object is constructed.
        /// </summary>
        public SiteDesignerRecordingRulesConfigService(List<PairedDevice> pairedDevices, List<SdSchedule> schedules)
        {
            this.pairedDevices = pairedDevices;
            this.schedules = schedules;

            var serverId = Configuration.Instance.ServerFQID.ServerId;

            this.configApiUtilityService = new ConfigApiUtilityService();
            this.rulesConfigService = new RulesConfigurationService(serverId);
        }

        public string OperationName => Properties.Resources.SiteDesignerProgressDefiningRecordingRules;

        /// <summary>
        /// Builds the rules one schedule at a time and returns one result whose children hold an
        /// entry for each rule created, extended or skipped with a warning. The rule list and the
        /// time-profile list are fetched once, before the loop, so rules created here for one
        /// schedule are not in existingRules when later schedules are handled. Other failures
        /// propagate as exceptions, and neither ct nor progress is read.
        /// </summary>
        public IResult Run(CancellationToken ct, IProgress<ConfigurationStatus> progress)
        {
            var designOutcome = new Result(
                Properties.Resources.SdResultCategoryRecordingRulesTitle,
                ResultType.Success,
                null);

            var rulesFolder = configApiUtilityService.GetServerSubFolderByItemType("RuleFolder");
            var existingRules = configApiUtilityService.GetAllRules();
            var existingTimeProfiles = configApiUtilityService.GetAllTimeProfiles();
            var pairedCameras = GetPairedCameras(pairedDevices);
            // Keeps only the schedules referenced by the paired design items, so schedules that no
            // paired camera uses produce no rules.
            var schedulesWithPairedItems = SiteDesignerConfigurationHelper.GetFilteredSchedules(
                schedules,
                pairedDevices.Select(pd => pd.Design));

            foreach (SdSchedule schedule in schedulesWithPairedItems)
            {
                // Camera item paths collected across all paired devices for this schedule, one
                // list for continuous recording and one for motion recording; each list feeds one
                // rule.
                var csPaths = new List<string>();
                var motionPaths = new List<string>();

                foreach (var pairedDevice in pairedDevices)
                {
                    // Devices whose VMS side is not a ConfigurationItem add no paths.
                    var vmsItem = pairedDevice.Vms.UserData as ConfigurationItem;

                    if (vmsItem != null)
                    {
                        // Only the camera folder's items are fetched, so subItems are the
                        // hardware's camera channels, which GetCameraPaths matches by channel
                        // number.
                        var subItemTypes = new List<string> { "CameraFolder" };
                        var subItems = configApiUtilityService.GetSubItemsForHardware(vmsItem, false, subItemTypes);
                        var sdCameras = new List<SdCamera>();

                        // A single camera becomes a one-item list, and a multi-channel camera adds
                        // its cameras in order. That order must match the hardware channel
                        // numbers, because GetCameraPaths matches cameras by list index. Other
                        // design types give an empty list and add no paths.
                        var cam = pairedDevice.Design as SdCamera;
                        if (cam != null)
                        {
                            sdCameras.Add(cam);
                        }
                        else
                        {
                            var multicam = pairedDevice.Design as SdMultiChannelCamera;

                            if (multicam != null)
                            {
                                sdCameras.AddRange(multicam.Cameras);
                            }
                        }

                        csPaths.AddRange(GetCameraPaths(schedule, sdCameras, subItems, RecordingTypeContinuous));
                        motionPaths.AddRange(GetCameraPaths(schedule, sdCameras, subItems, RecordingTypeMotion));
                    }
                }

                // The time profile is found by a name equal to the schedule name, and the rules
                // are bound to it. It must have been created before this runs; otherwise Run stops
                // with an exception.
                var timeProfile = existingTimeProfiles.FirstOrDefault(c =>
                    ConfigApiHelper.TryGetProperty(c, TimeProfileProperties.Name, out Property name) &&
                    name.Value == schedule.Name);

                if (timeProfile == null)
                {
                    throw new Exception(string.
                        Format(Properties.Resources.SiteDesignerExceptionGetTimeProfileBySdScheduleNameFailed, schedule.Name));
                }

                // The profile's name property is read again to build both rule names; a profile
                // without this property stops Run.
                if (!Telvonex.OptimizerCommon.Administration.ConfigApiHelper.TryGetProperty(timeProfile, TimeProfileProperties.Name, out Property timeProfileNameProperty))
                {
                    throw new Exception(Properties.Resources.SiteDesignerExceptionGetTimeProfileNameFailed);
                }

                if (csPaths.Any())
                {
                    var hasWarning = false;

                    var ruleName = string.Format(Properties.Resources.SdRecordingRule, timeProfileNameProperty.Value);
                    // An existing rule whose name property equals the generated name is extended
                    // rather than duplicated.
                    var existingRuleWithSameName = existingRules.FirstOrDefault(c =>
                        ConfigApiHelper.TryGetProperty(c, TimeProfileProperties.Name, out Property name) &&
                        name.Value == ruleName);

                    if (existingRuleWithSameName != null)
                    {
                        // add new camera ids to existing rule
                        try
                        {
                            // The existing rule's start action holds the recorded cameras as a
                            // single DeviceIds string separated by semicolons.
                            var action = rulesConfigService.GetActionByName(existingRuleWithSameName, "StartRecording", RuleActionTypes.Start);

                            if (!action.Parameters.TryGetValue("DeviceIds", out string actionDevices))
                            {
                                throw new Exception(Properties.Resources.SiteDesignerExceptionGetDevicesFromExistingRuleFailed);
                            }

                            // Union keeps the existing order, appends only new paths and drops
                            // duplicates; for example "A;B" merged with [B, C] becomes "A;B;C".
                            var devices = actionDevices.Split(';').ToList();
                            devices = devices.Union(csPaths).ToList();
                            var newValue = string.Join(";", devices) ?? string.Empty;
                            action.Parameters["DeviceIds"] = newValue; // Sets the new devices
                            rulesConfigService.SetRuleAction(existingRuleWithSameName, action);
                        }
                        catch (Exception ex)
                        {
                            // VMS cannot set existing rule with missing time profiles
                            if (ex.Message.StartsWith(MissingTimeProfileExceptionStart))
                            {
                                designOutcome.Children.Add(new Result(string.Format(Properties.Resources.SiteDesignerWarningCouldNotConfigureExistingRule, ruleName), ResultType.Warning, Properties.Resources.SiteDesignerWarningDescriptionTryDeleteRule));
                            }
                            else
                            {
                                throw;
                            }

                            // Reached only in the warning case, so the success entry below is not
                            // added for this rule.
                            hasWarning = true;
                        }
                    }
                    else
                    {
                        // No rule with this name exists yet, so a new interval rule bound to the
                        // time profile is created.
                        CreateScheduledContinuousRecordingRule(ruleName, csPaths, timeProfile, rulesFolder);
                    }

                    if (!hasWarning)
                    {
                        designOutcome.Children.Add(new Result(string.Format(Properties.Resources.SdResultSuccessRecordingRuleCreated, ruleName), ResultType.Success));
                    }
                }

                // For motion recording the cameras are the event sources of motion events, not
                // parameters of an action.
                if (motionPaths.Any())
                {
                    var hasWarning = false;
                    var ruleName = string.Format(Properties.Resources.SdRecordOnMotionRule, timeProfileNameProperty.Value);

                    var existingRuleWithSameName = existingRules.FirstOrDefault(c =>
                        ConfigApiHelper.TryGetProperty(c, TimeProfileProperties.Name, out Property name) &&
                        name.Value == ruleName);

                    if (existingRuleWithSameName != null)
                    {
                        // add new camera ids to existing rule
                        try
                        {
                            // The existing rule's start event sources hold its cameras. The merged
                            // list is written to both the start sources and the stop sources, so
                            // motion start and motion stop come from the same cameras.
                            var paths = rulesConfigService.GetEventSources(existingRuleWithSameName, RuleProperties.StartEventSources);
                            paths = paths.Union(motionPaths).ToList();
                            rulesConfigService.SetEventSources(existingRuleWithSameName, paths, RuleProperties.StartEventSources);
                            rulesConfigService.SetEventSources(existingRuleWithSameName, paths, RuleProperties.StopEventSources);
                        }
                        catch (Exception ex)
                        {
                            // VMS cannot set existing rule with missing time profiles
                            if (ex.Message.StartsWith(MissingTimeProfileExceptionStart))
                            {
                                designOutcome.Children.Add(new Result(string.Format(Properties.Resources.SiteDesignerWarningCouldNotConfigureExistingRule, ruleName), ResultType.Warning, Properties.Resources.SiteDesignerWarningDescriptionTryDeleteRule));
                            }
                            else
                            {
                                throw;
                            }

                            hasWarning = true;
                        }
                    }
                    else
                    {
                        // existingRules is passed along so the new rule can look up the default
                        // motion rule by name.
                        CreateScheduledMotionDetectionRule(rulesFolder, timeProfile, existingRules, ruleName, motionPaths);
                    }

                    if (!hasWarning)
                    {
                        // Unlike continuous rules, motion rules get an extra info text in their
                        // success entry.
                        designOutcome.Children.Add(new Result(string.Format(Properties.Resources.SdResultSuccessRecordingRuleCreated, ruleName), ResultType.Success, Properties.Resources.SdResultOverridingMotionRecordingRuleInfo));
                    }
                }
            }

            return designOutcome;
        }

        /// <summary>
        /// Creates an interval rule in the given folder that starts recording on the listed cameras
        /// and then stops recording, and binds it to the time profile through the profile's path.
        /// The camera paths are joined with ';' into the start action's DeviceIds parameter, so
        /// ["A", "B"] gives "A;B". The boolean strings and nulls are positional options of
        /// AddIntervalRule.
        /// </summary>
        private void CreateScheduledContinuousRecordingRule(string ruleName, List<string> pathsOfCamerasToRecord, ConfigurationItem timeProfile, ConfigurationItem ruleFolder)
        {
            var action = new RuleAction("StartRecording", RuleActionTypes.Start);
            var actionDevices = string.Join(";", pathsOfCamerasToRecord) ?? string.Empty;
            action.Parameters.Add("DeviceIds", actionDevices);

            var actions = new List<RuleAction>() { action };
            var actionsStops = new List<RuleAction>() { new RuleAction("StopRecording", RuleActionTypes.Stop) };

            rulesConfigService.AddIntervalRule(
                            ruleFolder,
                            ruleName,
                            Properties.Resources.SiteDesignerRuleDescription,
                            bool.FalseString,
                            bool.TrueString,
                            timeProfile.Path,
                            bool.FalseString,
                            null,
                            bool.FalseString,
                            null,
                            null,
                            bool.FalseString,
                            null,
                            actions,
                            actionsStops);
        }

        /// <summary>
        /// Creates an event rule in the given folder that is triggered by the Motion Started and
        /// Motion Stopped predefined device events from the given cameras, and binds it to the time
        /// profile through its path. The start recording action carries DeviceIds and a Delay, the
        /// stop recording action carries only a Delay, and the same path list is passed as both the
        /// start and the stop event sources.
        /// </summary>
        private void CreateScheduledMotionDetectionRule(ConfigurationItem ruleFolder, ConfigurationItem timeProfile, List<ConfigurationItem> existingRules, string ruleName, List<string> pathsOfCamerasToRecord)
        {
            var defaultRecordOnMotion = existingRules.FirstOrDefault(
                c => ConfigApiHelper.TryGetProperty(c, RuleProperties.Name, out Property name) && name.Value == VmsDefaultRecordOnMotionName);

            var startAction = new RuleAction("StartRecording", RuleActionTypes.Start);
            startAction.Parameters.Add(VmsDeviceIdsName, EventTriggerCamera);
            startAction.Parameters.Add(VmsDelayName, "-3");
            var actions = new List<RuleAction>() { startAction };

            var stopAction = new RuleAction("StopRecording", RuleActionTypes.Stop);
            stopAction.Parameters.Add(VmsDelayName, "3");
            var actionsStops = new List<RuleAction>() { stopAction };

            ConfigApiHelper.TryGetProperty(defaultRecordOnMotion, RuleProperties.StartEventGroup, out Property globalEventGroupStart);
            ConfigApiHelper.TryGetProperty(defaultRecordOnMotion, RuleProperties.StartEventType, out Property globalEventTypeStart);
            ConfigApiHelper.TryGetProperty(defaultRecordOnMotion, RuleProperties.StopEventGroup, out Property globalEventGroupEnd);

            rulesConfigService.AddEventRule(
                            ruleFolder,
                            ruleName,
                            Properties.Resources.SiteDesignerRuleDescription,
                            VmsDevicesPredefinedEvents,
                            VmsMotionStartedName,
                            VmsDevicesPredefinedEvents,
                            VmsMotionStoppedName,
                            actions,
                            actionsStops,
                            pathsOfCamerasToRecord,
                            pathsOfCamerasToRecord,
                            bool.FalseString,
                            bool.TrueString,
                            timeProfile.Path,
                            bool.FalseString,
                            null,
                            bool.FalseString,
                            null,
                            null,
                            bool.FalseString,
                            null);
        }

        /// <summary>
        /// Flattens paired designs into their design cameras. A single camera adds itself, a
        /// multi-channel camera adds all its cameras in order, and other design types add nothing.
        /// </summary>
        private List<SdCamera> GetPairedCameras(List<PairedDevice> pairedDevices)
        {
            var designCameras = new List<SdCamera>();

            foreach (var device in pairedDevices)
            {
                var cam = device.Design as SdCamera;
                if (cam != null)
                {
                    designCameras.Add(cam);
                }

                var camGroup = device.Design as SdMultiChannelCamera;

                if (camGroup != null)
                {
                    designCameras.AddRange(camGroup.Cameras);
                }
            }

            return designCameras;
        }

        /// <summary>
        /// Maps the design cameras assigned to sdSchedule for the given recording type to the paths
        /// of their hardware camera items. A camera matches when its Motion or Continuous setting,
        /// which may be null, carries this schedule's id; an unknown recordingType gives an empty
        /// list. Each match is paired with the sub-item whose Channel equals the camera's index in
        /// sdCameras. For example, in a multi-channel design [A, B, C] where only B is on this
        /// schedule, B has index 1, so the sub-item with Channel "1" supplies the path.
        /// </summary>
        private List<string> GetCameraPaths(SdSchedule sdSchedule, IEnumerable<SdCamera> sdCameras, List<ConfigurationItem> hardwareSubItems, string recordingType)
        {
            var filteredSdCameras = new List<SdCamera>();

            switch (recordingType)
            {
                case RecordingTypeMotion:
                    filteredSdCameras.AddRange(sdCameras.Where(c => c.Recording.Motion?.ScheduleId == sdSchedule.Id));
                    break;
                case RecordingTypeContinuous:
                    filteredSdCameras.AddRange(sdCameras.Where(c => c.Recording.Continuous?.ScheduleId == sdSchedule.Id));
                    break;
            }

            var sdOrderedCameras = sdCameras.ToList();
            var csCameraPaths = new List<string>();

            foreach (var filteredSdCamera in filteredSdCameras)
            {
                // int.Parse throws on a Channel value that is not a number, and First throws when
                // an item has no Channel property, so one malformed sub-item stops the whole run.
                var csCamera =
                    hardwareSubItems.FirstOrDefault(
                        c =>
                        int.Parse(c.Properties.First(p => p.Key == ChannelKey).Value) == sdOrderedCameras.IndexOf(filteredSdCamera));

                if (csCamera == null)
                {
                    // A design camera with no matching hardware channel stops Run; it is not
                    // skipped.
                    throw new Exception("Camera item not found.");
                }

                csCameraPaths.Add(csCamera.Path);
            }

            return csCameraPaths;
        }
    }
}
