/*
 * Writes names, descriptions and map positioning from a Site Designer design into the VMS
 * configuration items of each paired device, and returns the outcome as a tree of results. Run
 * first gathers the installation points of every map, then for each paired device sets the
 * hardware's name and description, fetches its sub-items of the listed folder types, and for each
 * sub-item calls SetNameAndDescription and SetGeolocation. Sub-item results are grouped under one
 * child per item type. Failed property writes become Warning results instead of stopping the run,
 * while a channel that cannot be parsed in SetGeolocation throws out of Run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using Telvonex.OptimizerCommon.Administration;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.SiteDesigner.Api;
using CameraAssistantExtension.SiteDesigner.Services.Private;
using VideoOS.ConfigurationAPI;

namespace CameraAssistantExtension.SiteDesigner.Services
{
    class SiteDesignerDeviceInfoConfigService : ISiteDesignerConfigurationService
    {
        /// <summary>
        /// Created in the constructor; every property write in this class goes through it.
        /// </summary>
        private readonly IConfigApiUtilityService configApiUtilityService;
        private readonly List<PairedDevice> pairedDevices;
        private readonly List<SdMap> maps;

        public SiteDesignerDeviceInfoConfigService(List<PairedDevice> pairedDevices, List<SdMap> maps)
        {
            this.pairedDevices = pairedDevices;
            this.maps = maps;
            this.configApiUtilityService = new ConfigApiUtilityService();
        }

        #region ISiteDesignerConfigurationService Members

        public string OperationName => Resources.SiteDesignerProgressSettingDeviceInfo;

        public IResult Run(CancellationToken ct, IProgress<ConfigurationStatus> progress)
        {
            var settingDeviceNameDescriptionPositioningResultParent = new Result(
                Resources.SdResultCategoryGeneralDeviceSettingsTitle,
                ResultType.Success);

            #region Get all installation points
            // Installation points from all maps are merged into one list so an item can be found
            // by id whatever map it sits on; if several points carry the same item id, the lookups
            // below use the first in map order.
            var alInstallationPoints = new List<SdInstallationPoint>();
            foreach (var m in maps)
            {
                alInstallationPoints.AddRange(m.InstallationPoints);
            }
            #endregion

            // Counts finished devices, so progress goes 1 of N, 2 of N and so on up to
            // pairedDevices.Count.
            var counter = 0;
            foreach (var pd in pairedDevices)
            {
                // Cancellation is checked once per device, before any write for it, so devices
                // handled earlier keep the values already written.
                ct.ThrowIfCancellationRequested();

                var settingDeviceNameDescriptionPositioningResult = new Result(
                    pd.Design.Name,
                    ResultType.Success);

                settingDeviceNameDescriptionPositioningResultParent.Children.Add(settingDeviceNameDescriptionPositioningResult);
                // Hardware-level name and description results sit directly under the device
                // result, ahead of the per-type groups added below.
                settingDeviceNameDescriptionPositioningResult.Children.AddRange(SetNameAndDescription(pd.Design, pd.Hardware));

                var configitem = pd.Vms.UserData as ConfigurationItem;

                #region Filter important subItem types
                var listItemTypes = new List<string>
                {
                    "CameraFolder",
                    "SpeakerFolder",
                    "MicrophoneFolder",
                    "MetadataFolder",
                    "InputEventFolder",
                    "OutputFolder"
                };
                // Only sub-items of the folder types in the list above are configured; other
                // folder types get no name, description or position.
                var filteredSubItems = configApiUtilityService.GetSubItemsForHardware(configitem, false, listItemTypes);
                #endregion

                if (filteredSubItems.Any())
                {
                    foreach (var subItem in filteredSubItems)
                    {
                        var itemType = subItem.GetItemTypeNiceName(false);
                        // One group result per item type nice name; later sub-items of the same
                        // type are appended to the existing group found below.
                        if (!settingDeviceNameDescriptionPositioningResult.Children.Any(r => r.Title.Equals(itemType)))
                        {
                            settingDeviceNameDescriptionPositioningResult.Children.Add(new Result(
                                itemType,
                                ResultType.Success));
                        }
                        var currentResult = settingDeviceNameDescriptionPositioningResult.Children.First(r => r.Title.Equals(itemType));

                        currentResult.Children.AddRange(SetNameAndDescription(pd.Design, subItem));
                        // Positioning results are kept only when at least one coordinate or
                        // mounting property was attempted, so sub-items with no match on the map
                        // add nothing.
                        var positioningResult = SetGeolocation(pd.Design, subItem, alInstallationPoints);
                        if (positioningResult.Children.Any())
                        {
                            currentResult.Children.Add(positioningResult);
                        }
                    }
                }

                progress?.Report(new ConfigurationStatus(OperationName, ++counter, pairedDevices.Count));
            }

            return settingDeviceNameDescriptionPositioningResultParent;
        }

        #endregion

        [Localizable(false)]
        private IResult SetGeolocation(SdItem sdItem, ConfigurationItem subConfigItem, List<SdInstallationPoint> installationPoints)
        {
            // Every sub-item needs a numeric channel; if it does not parse, the exception is not
            // caught here or in Run, so it ends the whole run.
            var channelNumberParse = int.TryParse(subConfigItem.Properties.FirstOrDefault(p => p.Key == DeviceProperties.Channel).Value, out int channelNumber);
            if (!channelNumberParse)
            {
                throw new Exception(Resources.SiteDesignerExceptionChannelCouldNotBeParsed);
            }

            var itemTypeDesignation = subConfigItem.GetItemTypeNiceName(true);
            var mountingInfoResult = new Result(
                string.Format(Resources.SdResultSuccessSetPositioningInfo, itemTypeDesignation),
                ResultType.Success);

            SdGeoLocation geoLocation = null;

            var multiChannelDevice = sdItem as SdMultiChannelCamera;
            // For a multi-channel design item, a Camera sub-item's zero-based channel picks the
            // child camera whose position is used; for example channel 2 on a device with two
            // child cameras finds none, leaving geoLocation null and writing no coordinates.
            if (multiChannelDevice != null && subConfigItem.ItemType == "Camera")
            {
                if (channelNumber < multiChannelDevice.Cameras.Count())
                {
                    geoLocation = GetGeoLocationForSdItem(installationPoints, multiChannelDevice.Cameras.ElementAt(channelNumber));
                }
            }
            else
            {
                geoLocation = GetGeoLocationForSdItem(installationPoints, sdItem);
            }

            if (subConfigItem.ItemType == "Camera")
            {
                // Image sensors are looked up with the parent design item, not the child camera,
                // and a sensor's Index counts from 1, so channel 0 matches the sensor with Index
                // 1.
                var imageSensors = GetImageSensorsForSdItem(installationPoints, sdItem);

                if (imageSensors.Any())
                {
                    SdImageSensor imageSensor = null;
                    if (imageSensors.Count >= 1)
                    {
                        imageSensor = imageSensors.FirstOrDefault(sI => sI.Index == channelNumber + 1);
                    }
                    if (imageSensor != null)
                    {
                        try
                        {
                            // Each of the three mounting properties is written in its own try
                            // block so one rejected value does not skip the others; only
                            // ConfigApiException is turned into a warning. The value written is
                            // unrounded, while the result text shows it rounded to two decimals.
                            configApiUtilityService.SetProperty(subConfigItem, DeviceProperties.CoverageDepth, imageSensor.TargetDistance.ToString(CultureInfo.InvariantCulture));
                            mountingInfoResult.Children.Add(new Result(
                                string.Format(Resources.SdResultSuccessSetMountingProperty, DeviceProperties.CoverageDepth, Math.Round(imageSensor.TargetDistance, 2).ToString(CultureInfo.InvariantCulture)),
                                ResultType.Success));
                        }
                        catch (ConfigApiException)
                        {
                            mountingInfoResult.Children.Add(new Result(
                                string.Format(Resources.SdResultWarningSetMountingProperty, DeviceProperties.CoverageDepth),
                                ResultType.Warning));
                        }

                        try
                        {
                            // The Site Designer rotation in degrees is converted to a fraction of
                            // a turn shifted by 180 degrees before writing.
                            configApiUtilityService.SetProperty(subConfigItem, DeviceProperties.CoverageDirection, ConvertToMilestoneRotationValue(imageSensor.Rotation).ToString(CultureInfo.InvariantCulture));
                            mountingInfoResult.Children.Add(new Result(
                                string.Format(Resources.SdResultSuccessSetMountingProperty, DeviceProperties.CoverageDirection, Math.Round(imageSensor.Rotation, 2).ToString(CultureInfo.InvariantCulture)),
                                ResultType.Success));
                        }
                        catch (ConfigApiException)
                        {
                            mountingInfoResult.Children.Add(new Result(
                                string.Format(Resources.SdResultWarningSetMountingProperty, DeviceProperties.CoverageDirection),
                                ResultType.Warning));
                        }

                        try
                        {
                            // The field of view is written as a fraction of a full circle, for
                            // example a horizontal FOV of 90 degrees becomes 0.25.
                            configApiUtilityService.SetProperty(subConfigItem, DeviceProperties.CoverageFieldOfView, (imageSensor.HorizontalFov / 360).ToString(CultureInfo.InvariantCulture));
                            mountingInfoResult.Children.Add(new Result(
                                string.Format(Resources.SdResultSuccessSetMountingProperty, DeviceProperties.CoverageFieldOfView, Math.Round(imageSensor.HorizontalFov, 2).ToString(CultureInfo.InvariantCulture)),
                                ResultType.Success));
                        }
                        catch (ConfigApiException)
                        {
                            mountingInfoResult.Children.Add(new Result(
                                string.Format(Resources.SdResultWarningSetMountingProperty, DeviceProperties.CoverageFieldOfView),
                                ResultType.Warning));
                        }
                    }
                }
            }

            if (geoLocation != null)
            {
                // Coordinates are rounded to five decimals and formatted with the invariant
                // culture so the decimal separator is always a dot; for latitude 48.123456 and
                // longitude 11.5 the point becomes "POINT (11.5 48.12346)".
                var latitudeToSet = Math.Round(geoLocation.Latitude, 5).ToString(CultureInfo.InvariantCulture);
                var longitudeToSet = Math.Round(geoLocation.Longitude, 5).ToString(CultureInfo.InvariantCulture);
                // The point text lists longitude before latitude, as the well-known text POINT
                // form does.
                var gisPointString = $"POINT ({longitudeToSet} {latitudeToSet})";
                try
                {
                    #region Set latitude and longitude
                    configApiUtilityService.SetProperty(subConfigItem, DeviceProperties.GisPoint, gisPointString);
                    mountingInfoResult.Children.Add(new Result(
                        string.Format(Resources.SdResultSuccessSetLatitude, latitudeToSet),
                        ResultType.Success));
                    mountingInfoResult.Children.Add(new Result(
                        string.Format(Resources.SdResultSuccessSetLongitude, longitudeToSet),
                        ResultType.Success));
                    #endregion
                }
                catch (ConfigApiException)
                {
                    mountingInfoResult.Children.Add(new Result(
                        Resources.SdResultWarningSetCoordinates,
                        ResultType.Warning));
                }
            }

            return mountingInfoResult;
        }

        /// <summary>
        /// Maps 0 to 360 degrees onto a fraction of a turn offset by half a turn: 0 gives 0.5, 90
        /// gives 0.75, 180 gives 0, 270 gives 0.25 and 360 gives 0.5. Values outside that range
        /// throw, and SetGeolocation does not catch it.
        /// </summary>
        private double ConvertToMilestoneRotationValue(double rotation)
        {
            if (rotation < 0 || rotation > 360)
            {
                throw new Exception(string.Format(Resources.SiteDesignerExceptionInvalidRotation, rotation));
            }

            if (rotation < 180)
            {
                return (rotation + 180) / 360;
            }
            return (rotation - 180) / 360;
        }

        /// <summary>
        /// Picks the name and description for a VMS item and writes both. Hardware takes the design
        /// item's own values; other items append the type nice name, and Camera sub-items of a
        /// multi-channel device take the child camera's name and description. Any exception becomes
        /// a single warning carrying its message, so a failure on the description leaves the
        /// already written name and its success result in place.
        /// </summary>
        [Localizable(false)]
        private List<IResult> SetNameAndDescription(SdItem sdItem, ConfigurationItem vmsItem)
        {
            var resultChildren = new List<IResult>();
            
            string name, description;
            var subChannel = 0;
            var channelProperty = string.Empty;

            var itemTypeDesignation = vmsItem.GetItemTypeNiceName(true);

            try
            {
                if (vmsItem.ItemType == "Hardware")
                {
                    name = sdItem.Name;
                    description = sdItem.Description;
                }
                else
                {
                    var multiChannelDevice = sdItem as SdMultiChannelCamera;
                    if (multiChannelDevice != null && vmsItem.ItemType == "Camera")
                    {
                        channelProperty = vmsItem.Properties
                            .FirstOrDefault(p => p.Key == DeviceProperties.Channel)?.Value;
                        // A multi-channel camera sub-item cannot be matched to a child camera
                        // without a numeric channel, so this fails the whole name and description
                        // step for that item.
                        if (!int.TryParse(channelProperty, out subChannel))
                        {
                            throw new Exception(Resources.SiteDesignerExceptionMultiSensorMatchFailed);
                        }


                        // A channel beyond the number of child cameras falls back to the device's
                        // own name and description.
                        if (subChannel < multiChannelDevice.Cameras.Count())
                        {
                            // The separator here has two spaces before the dash, unlike the single
                            // space used in the other branches.
                            name = multiChannelDevice.Cameras.ElementAt(subChannel).Name + "  - " + vmsItem.GetItemTypeNiceName(true);
                            description = multiChannelDevice.Cameras.ElementAt(subChannel).Description;
                        }
                        else
                        {
                            name = sdItem.Name + " - " + vmsItem.GetItemTypeNiceName(true);
                            description = sdItem.Description;
                        }
                    }
                    else
                    {
                        channelProperty = vmsItem.Properties
                            .FirstOrDefault(p => p.Key == DeviceProperties.Channel)?.Value;
                        // For other sub-items the channel is only checked for being numeric; its
                        // value does not appear in the name.
                        if (int.TryParse(channelProperty, out subChannel))
                        {
                            name = sdItem.Name + " - " + vmsItem.GetItemTypeNiceName(true);
                            description = sdItem.Description;
                        }
                        else
                        {
                            throw new Exception(Resources.SiteDesignerExceptionGetChannelIndexFailed);
                        }
                    }
                }

                #region Set the Device-Name
                // Name is written before description, so if the name write throws, the description
                // is left unchanged.
                configApiUtilityService.SetProperty(vmsItem, DeviceProperties.Name, name);
                resultChildren.Add(new Result(string.Format(Resources.SdResultSuccessSetName, itemTypeDesignation, name),
                    ResultType.Success));
                #endregion

                #region Set the Device-Description
                configApiUtilityService.SetProperty(vmsItem, DeviceProperties.Description, description);
                resultChildren.Add(new Result(string.Format(Resources.SdResultSuccessSetDescription, itemTypeDesignation),
                    ResultType.Success));
                #endregion
            }
            catch (Exception e)
            {
                resultChildren.Add(new Result(
                    string.Format(Resources.SdResultWarningSetNameDescription, itemTypeDesignation),
                    ResultType.Warning,
                    e.Message));
            }

            return resultChildren;
        }

        /// <summary>
        /// Returns the location of the first installation point whose ItemId equals the item's Id,
        /// or null when no point matches.
        /// </summary>
        private SdGeoLocation GetGeoLocationForSdItem(List<SdInstallationPoint> installationPoints, SdItem sdItem)
        {
            SdGeoLocation geoLocation = null;
            geoLocation = installationPoints.FirstOrDefault(point => point.ItemId.Equals(sdItem.Id))?.Location;
            return geoLocation;
        }

        private List<SdImageSensor> GetImageSensorsForSdItem(List<SdInstallationPoint> installationPoints, SdItem sdItem)
        {
            var sdImageSensors = new List<SdImageSensor>();
            // Returns an empty list rather than null when no installation point matches or the
            // matching point has no sensor list, so callers can call Any directly.
            sdImageSensors = installationPoints.FirstOrDefault(p => p.ItemId.Equals(sdItem.Id))?.ImageSensors ?? new List<SdImageSensor>();
            return sdImageSensors;
        }
    }
}
