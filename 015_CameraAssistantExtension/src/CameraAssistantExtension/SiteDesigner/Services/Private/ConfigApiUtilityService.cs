/*
 * Reads and changes items through the server's configuration API. It gets device children of a
 * hardware item, recording servers and their storages, top-level server folders such as time
 * profiles and rules, and localized labels for item types. One static client serves every
 * instance: the first instance creates and initializes it from the master site's host and port,
 * and later instances reuse it. SetProperty validates a change, saves it and reads the stored
 * value back. A failed validation becomes a ConfigApiValidationException, whose message has one
 * line per failing property.
 */
using Telvonex.OptimizerCommon.Administration.MipSdk;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    [Localizable(false)]
    internal class ConfigApiUtilityService : IConfigApiUtilityService
    {
        /// <summary>
        /// Static, so all instances share one client, and the server address is the master site's
        /// at the time the first instance is built.
        /// </summary>
        private static ConfigApiClient client;
        public ConfigApiUtilityService()
        {
            if (client == null)
            {
                client = new ConfigApiClient()
                {
                    ServerAddress = EnvironmentManager.Instance.MasterSite.ServerId.ServerHostname,
                    Serverport = EnvironmentManager.Instance.MasterSite.ServerId.Serverport
                };
                // Initialized once here, so the methods below use the client with no further
                // setup.
                client.Initialize();
            }
        }

        /// <summary>
        /// Compares keys exactly and case-sensitively, and the first match wins if keys repeat.
        /// When nothing matches it returns false with property set to null.
        /// </summary>
        public bool TryGetProperty(ConfigurationItem configItem, string propertyKey, out Property property)
        {
            property = configItem.Properties.FirstOrDefault(p => p.Key == propertyKey);
            return property != null;
        }

        /// <summary>
        /// Walks from the hardware item to its device folders and then to the devices in each
        /// folder. It can keep only enabled devices, sorts each folder's devices by Channel and can
        /// keep one item type. The result follows folder order, then channel order within a folder.
        /// A null hardware item gives an empty list.
        /// </summary>
        public List<ConfigurationItem> GetSubItemsForHardware(ConfigurationItem hardware, bool getOnlyEnabledDevices, string itemType = null)
        {
            var items = new List<ConfigurationItem>();
            if (hardware != null)
            {
                var folders = client.GetChildItems(hardware.Path);
                if (folders != null)
                {
                    // IsValidSubItemType with true keeps only the six device folder types, so any
                    // other child of the hardware item is skipped.
                    var subFolders = folders?.Where(df => IsValidSubItemType(df, true));
                    foreach (var subFolder in subFolders)
                    {
                        if (subFolder != null)
                        {
                            ConfigurationItem[] subDevices = client.GetChildItems(subFolder.Path);
                            if (subDevices.Any())
                            {
                                List<ConfigurationItem> relevantSubDevices = new List<ConfigurationItem>();
                                if (getOnlyEnabledDevices)
                                {
                                    relevantSubDevices.AddRange(subDevices.Where(d => d.EnableProperty.Enabled));
                                }
                                else
                                {
                                    relevantSubDevices.AddRange(subDevices);
                                }

                                // Sorts by number, not text, so channels "10" and "2" come out as
                                // 2 then 10. int.Parse is used, so each device here is expected to
                                // have a Channel property that holds an integer.
                                var relevantOrderedSubDevices = relevantSubDevices.OrderBy(d => int.Parse(d.Properties.FirstOrDefault(p => p.Key == "Channel").Value));
                                // A null or empty itemType keeps every device. Otherwise ItemType
                                // must match exactly; for example, "Camera" keeps only cameras.
                                // Sorting is per folder, so the whole list is not in one channel
                                // order.
                                items.AddRange(string.IsNullOrEmpty(itemType) ? relevantOrderedSubDevices : relevantOrderedSubDevices.Where(sci => sci.ItemType == itemType));
                            }
                        }
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Sets the value on the item the caller passed, validates the item, saves it, then checks
        /// that the saved item holds the same value. The property must already exist, or the method
        /// throws before anything is sent.
        /// </summary>
        public void SetProperty(ConfigurationItem configItem, string propertyKey, string newValue)
        {
            if (!TryGetProperty(configItem, propertyKey, out var property))
            {
                throw new Exception($"{propertyKey} could not be set");
            }
            property.Value = newValue;

            // Validating first keeps a rejected value from reaching SetItem.
            var validationResult = client.ValidateItem(configItem);
            if (validationResult.ValidatedOk)
            {
                // Reassigning configItem changes only the local variable. The caller's reference
                // still points to the item it passed in, which holds the new value but is not the
                // saved copy.
                configItem = client.SetItem(configItem).ResultItem;
                // Compares strings exactly, so if the server stores the value in any other form,
                // the method throws.
                if (!TryGetProperty(configItem, propertyKey, out property) || property.Value != newValue)
                {
                    throw new Exception($"{property.DisplayName} could not be set");
                }
            }
            else
            {
                throw new ConfigApiValidationException(validationResult);
            }
        }

        /// <summary>
        /// Fetches a new copy by path and leaves the passed item as it is.
        /// </summary>
        public ConfigurationItem GetRefreshedConfigItem(ConfigurationItem item)
        {
            return client.GetItem(item.Path);
        }

        /// <summary>
        /// Takes the first child of parentItem whose type is folderItemType, then returns the first
        /// item in that folder. It returns null when the folder's child list is null or empty. The
        /// parent is expected to contain such a folder.
        /// </summary>
        public ConfigurationItem GetFolderItems(ConfigurationItem parentItem, string folderItemType)
        {
            var items = client.GetChildItems(parentItem.Path);
            var folder = items?.FirstOrDefault(f => f.ItemType == folderItemType);
            var itemsList = client.GetChildItems(folder.Path);
            return itemsList?.FirstOrDefault();
        }

        /// <summary>
        /// Goes from the root "/" to its RecordingServerFolder child and returns that folder's
        /// children. It throws when the root cannot be read.
        /// </summary>
        public List<ConfigurationItem> GetAllRecordingServers()
        {
            var rootElem = client.GetItem("/");
            if (rootElem == null)
            {
                throw new Exception("Recording servers could not be found");
            }
            var rootChildren = client.GetChildItems(rootElem.Path);
            var serverFolder = rootChildren.FirstOrDefault(c => c.ItemType == "RecordingServerFolder");
            return client.GetChildItems(serverFolder.Path).ToList();
        }

        /// <summary>
        /// Accepts only an item of type RecordingServer, otherwise it throws. It returns the
        /// children of the server's StorageFolder.
        /// </summary>
        public List<ConfigurationItem> GetRecordingServerStorages(ConfigurationItem recordingServer)
        {
            if (recordingServer == null || recordingServer.ItemType != "RecordingServer")
            {
                throw new Exception("Invalid config item");
            }
            var recServerChildren = client.GetChildItems(recordingServer.Path).ToList();
            var storageFolder = recServerChildren.FirstOrDefault(c => c.ItemType == "StorageFolder");
            return client.GetChildItems(storageFolder.Path).ToList();
        }

        /// <summary>
        /// Returns the first direct child of the root with the given type, or null when there is
        /// none. GetAllTimeProfiles and GetAllRules find their folders this way.
        /// </summary>
        public ConfigurationItem GetServerSubFolderByItemType(string itemType)
        {
            var rootElem = client.GetItem("/");
            if (rootElem == null)
            {
                throw new Exception("Server item not found");
            }
            var rootChildren = client.GetChildItems(rootElem.Path);
            return rootChildren.FirstOrDefault(c => c.ItemType == itemType);
        }

        public List<ConfigurationItem> GetAllTimeProfiles()
        {
            var timeProfiles = new List<ConfigurationItem>();
            var tmProfileFolder = GetServerSubFolderByItemType("TimeProfileFolder");
            var tmChildren = client.GetChildItems(tmProfileFolder.Path);
            // A null child list gives an empty list.
            return tmChildren?.ToList() ?? timeProfiles;
        }

        public List<ConfigurationItem> GetAllRules()
        {
            var rules = new List<ConfigurationItem>();
            var rulesFolder = GetServerSubFolderByItemType("RuleFolder");
            var ruleChildren = client.GetChildItems(rulesFolder.Path);
            return ruleChildren?.ToList() ?? rules;
        }

        /// <summary>
        /// Hardware gets its label with no channel number. The six device types map to localized
        /// resource strings, and any other type is shown as its raw ItemType. With includeChannel,
        /// the zero-based Channel is shown one-based: a Camera on channel "0" becomes the camera
        /// label followed by " 1". A missing or non-numeric channel leaves the label unchanged.
        /// </summary>
        public string GetItemTypeNiceName(ConfigurationItem item, bool includeChannel)
        {
            string itemType;
            if (item.ItemType == "Hardware")
            {
                itemType = Properties.Resources.SdResultHardware;
            }
            else
            {
                switch (item.ItemType)
                {
                    case "Camera":
                        itemType = Properties.Resources.SdResultCamera;
                        break;
                    case "Microphone":
                        itemType = Properties.Resources.SdResultMicrophone;
                        break;
                    case "Speaker":
                        itemType = Properties.Resources.SdResultSpeaker;
                        break;
                    case "Metadata":
                        itemType = Properties.Resources.SdResultMetadata;
                        break;
                    case "InputEvent":
                        itemType = Properties.Resources.SdResultInput;
                        break;
                    case "Output":
                        itemType = Properties.Resources.SdResultOutput;
                        break;
                    default:
                        itemType = item.ItemType;
                        break;
                }

                if (includeChannel)
                {
                    var channel = item.Properties.FirstOrDefault(p => p.Key == DeviceProperties.Channel)?.Value;
                    if (int.TryParse(channel, out int chNum))
                    {
                        itemType = $"{itemType} {chNum + 1}";
                    }
                }
            }

            return itemType;
        }

        /// <summary>
        /// Returns false for null. With isFolder true it checks the six folder types, and with
        /// false the six matching device types. Matching is exact and case-sensitive.
        /// </summary>
        private bool IsValidSubItemType(ConfigurationItem configItem, bool isFolder)
        {
            var isValidSubItem = false;
            if (null != configItem)
            {
                if (isFolder)
                {
                    if (configItem.ItemType.Equals("CameraFolder")
                        || configItem.ItemType.Equals("SpeakerFolder")
                        || configItem.ItemType.Equals("MicrophoneFolder")
                        || configItem.ItemType.Equals("MetadataFolder")
                        || configItem.ItemType.Equals("InputEventFolder")
                        || configItem.ItemType.Equals("OutputFolder"))
                    {
                        isValidSubItem = true;
                    }
                }
                else
                {
                    if (configItem.ItemType.Equals("Camera")
                        || configItem.ItemType.Equals("Speaker")
                        || configItem.ItemType.Equals("Microphone")
                        || configItem.ItemType.Equals("Metadata")
                        || configItem.ItemType.Equals("InputEvent")
                        || configItem.ItemType.Equals("Output"))
                    {
                        isValidSubItem = true;
                    }
                }
            }

            return isValidSubItem;
        }

    }

    /// <summary>
    /// Exception thrown when a ConfigApi validation fails
    /// </summary>
    [Serializable]
    [Localizable(false)]
    public class ConfigApiValidationException : ConfigApiException
    {
        /// <summary>
        /// The composed text, returned by Message in place of the base message.
        /// </summary>
        private readonly string message;
        /// <summary>
        /// True when any error has the id ErrorOutOfRange, so callers can tell range errors from
        /// other failures.
        /// </summary>
        private readonly bool hasOutOfRangeError;

        private const string ValidationErrorIdOutOfRange = "ErrorOutOfRange";

        public ConfigApiValidationException() : base() { }

        /// <summary>
        /// Builds one line per error, "&lt;display name&gt; could not be validated: &lt;text&gt;".
        /// The display name comes from the result item's property whose key equals the error's
        /// property; with no such property the name part is empty. Trim removes the last line
        /// break.
        /// </summary>
        public ConfigApiValidationException(ValidateResult validateResult)
        {
            this.hasOutOfRangeError = validateResult.ErrorResults.Any(e => e.ErrorTextId == ValidationErrorIdOutOfRange);

            var errorText = new System.Text.StringBuilder();
            foreach (var error in validateResult.ErrorResults)
            {
                var displayName = validateResult.ResultItem.Properties.FirstOrDefault(p => p.Key == error.ErrorProperty)?.DisplayName;
                errorText.AppendLine($"{displayName} could not be validated: {error.ErrorText}");
            }

            this.message = errorText.ToString().Trim();
        }

        /// <summary>
        /// Reads the two values that GetObjectData writes, under the same keys, so the keys must
        /// stay the same in both places.
        /// </summary>
        protected ConfigApiValidationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            this.hasOutOfRangeError = info.GetBoolean("HasOutOfRangeError");
            this.message = info.GetString("message");
        }

        public override string Message => this.message;

        public bool HasOutOfRangeError => this.hasOutOfRangeError;

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            // These keys must match the ones the serialization constructor reads.
            info.AddValue("HasOutOfRangeError", this.HasOutOfRangeError);
            info.AddValue("message", this.message);
            base.GetObjectData(info, context);
        }
    }
}
