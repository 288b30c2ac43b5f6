/*
 * Keeps license-plate allow, block and custom lists in step with camera devices, and converts
 * plate elements to and from comma-separated text. For each device, a sync builds three plate
 * lists from the stored lists assigned to it. It then probes the device's list endpoint and, if
 * the plate app answers, uploads each list as a new, batched upload and save sequence of POST
 * requests. Device checks use the same probe, classifying each list reply as unsupported, empty or
 * holding plates. Devices are handled concurrently, and each yields one device state whose error
 * code records known driver failures.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Network;
using Newtonsoft.Json;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate
{
    public class AlpvListService : SynchronizableListService<LicensePlateElement>
    {
        [Localizable(false)]
        private readonly string endPointUpload = "local/fflprapp/upload.cgi";
        [Localizable(false)]
        private readonly string endPointList = "local/fflprapp/{0}_list.cgi";
        /// <summary>
        /// Matches any &lt;s&gt;...&lt;/s&gt; element in a list reply, including an empty
        /// "&lt;s&gt;&lt;/s&gt;", which is enough to count the list as holding plates.
        /// </summary>
        [Localizable(false)]
        private readonly string lpRegex = "\\<s\\>[^\\<]*\\<\\/s\\>";
        /// <summary>
        /// The limit applies to each of the three lists separately and is checked before any
        /// traffic to the device.
        /// </summary>
        private readonly int maxPlatesInList = 10000;


        /// <summary>
        /// The base class uses this id to key the stored library, the shared list cache and the
        /// sync lock.
        /// </summary>
        public AlpvListService() : base(new Guid("00E2B621-B5EC-4BD9-A947-48DCE7CC4C66"))
        {
        }

        public override async Task<List<DeviceState>> GetDeviceStatesAsync(List<FQID> devices)
        {
            var taskList = new List<Task<DeviceState>>();

            foreach (var device in devices)
            {
                taskList.Add(CheckDeviceAsync(device));
            }

            // Task.WhenAll keeps input order, so each state lines up with the device at the same
            // position in the input.
            var results = await Task.WhenAll(taskList);
            return results.ToList();
        }

        [Localizable(false)]
        public override List<LicensePlateElement> ImportElements(string fileContent)
        {
            // Rows are split on the platform line break only, so a file with other line breaks is
            // read as one row.
            var rows = fileContent.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            List<LicensePlateElement> importedElements = new List<LicensePlateElement>();


            // A value of -1 means no row has been read yet; the first non-empty row fixes the
            // field count for every later row.
            int columnCount = -1;
            foreach (var row in rows)
            {
                string[] data = row.Split(',');
                // A row is skipped whenever its first field is empty, so ",owner,comment" is
                // dropped rather than rejected.
                if (string.IsNullOrEmpty(data[0]))
                {
                    // Empty line. Row feed at end of document.
                    continue;
                }

                if(columnCount == -1)
                {
                    columnCount = data.Length;
                }

                // One bad row aborts the whole import; with a three-field first row, a later
                // four-field row throws and nothing is returned.
                if (data.Length != columnCount)
                {
                    throw new LicensePlateImportExportException("All rows must have the same number of fields.");
                }

                // Max fields: LPNr, Owner, Comment, Active
                // Min fields: LPNr
                if (data.Length == 0 || data.Length > 4)
                {
                    throw new LicensePlateImportExportException("Format not supported.");
                }

                // The plate is trimmed and upper-cased, so " ab12 " becomes "AB12"; the other
                // fields are kept untrimmed.
                var newElement = new LicensePlateElement { LicensePlate = data[0].Trim().ToUpper() };

                // With two fields, the second is read as a last-changed date; if it does not
                // parse, the row keeps only its plate.
                if (data.Length == 2 && DateTime.TryParse(data[1], out var lastChanged))
                {
                    // Internal settings import
                    newElement.LastChanged = lastChanged;
                }

                if (data.Length > 2)
                {
                    // LPNr, Owner, Comment, (Active)
                    newElement.Owner = data[1];
                    newElement.Comment = data[2];
                }
                // Any fourth value other than exactly "Active" or "Inactive" leaves Active at the
                // element's default.
                if (data.Length == 4 && (data[3] == "Active" || data[3] == "Inactive"))
                {
                    // Internal settings import
                    newElement.Active = data[3] == "Active";
                }

                importedElements.Add(newElement);
            }

            return importedElements;
        }

        [Localizable(false)]
        public override string ExportElement(List<LicensePlateElement> listElements)
        {
            // Writes the four-field form that ImportElements accepts, without quoting and without
            // LastChanged, so a comma inside an owner or comment changes the field count on
            // re-import.
            return string.Join(Environment.NewLine, listElements.Select(el => el.LicensePlate + ","
                                                                             + el.Owner + ","
                                                                             + el.Comment + "," 
                                                                             + (el.Active ? "Active" : "Inactive")));
        }

        protected override async Task<List<DeviceState>> SynchronizeToDevicesAsync(List<FQID> devices)
        {
            var taskList = new List<Task<DeviceState>>();
            foreach (var device in devices)
            {
                // Each call reads the stored lists again, so one device triggers three reads.
                var allowList = GetCompiledLpList(device, LicensePlateListType.Allow);
                var blockList = GetCompiledLpList(device, LicensePlateListType.Block);
                var customList = GetCompiledLpList(device, LicensePlateListType.Custom);

                // Each device's three lists are compiled before its upload task starts, and the
                // uploads then run concurrently.
                taskList.Add(SyncToDeviceAsync(device, allowList, blockList, customList));
            }

            var results = await Task.WhenAll(taskList);
            return results.ToList();
        }

        protected override SynchronizableList<LicensePlateElement> CloneList(SynchronizableList<LicensePlateElement> list)
        {
            return new LicensePlateList(list);
        }

        private List<string> GetCompiledLpList(FQID device, LicensePlateListType type)
        {
            // Takes active, non-empty plates from every stored list assigned to the device and
            // groups them by exact plate string. Each group that qualifies for the requested type
            // yields one plate.
            return GetListsFromDb().Cast<LicensePlateList>()
                                   .Where(l => l.Devices.Contains(device))
                                   .SelectMany(l => l.Elements)
                                   .Where(el => el.Active && !string.IsNullOrEmpty(el.LicensePlate))
                                   .GroupBy(el => el.LicensePlate)
                                   .Where(group =>
                                   {
                                       // Same license plate for allow list and block list
                                       bool hasDuplicatePlate = group.Any(el => el.ListType == LicensePlateListType.Block) 
                                                                && group.Any(el => el.ListType == LicensePlateListType.Allow);

                                       // Block takes precedence over allow, and custom counts only
                                       // when the plate is in neither. A plate in both allow and
                                       // block lists goes only to block, and a plate in custom and
                                       // allow lists goes only to allow.
                                       switch (type)
                                       {
                                           case LicensePlateListType.Block:
                                               return group.Any(el => el.ListType == LicensePlateListType.Block);

                                           case LicensePlateListType.Allow:
                                               return group.Any(el => el.ListType == LicensePlateListType.Allow) && !hasDuplicatePlate;

                                           case LicensePlateListType.Custom:
                                               return group.Any(el => el.ListType == LicensePlateListType.Custom) && !group.Any(el => el.ListType == LicensePlateListType.Allow) && !group.Any(el => el.ListType == LicensePlateListType.Block);

                                           default:
                                               throw new InvalidEnumArgumentException($"LicensePlateListType {type} not allowed");
                                       }
                                   })
                                   .Select(g => g.First().LicensePlate).ToList();
        }

        private async Task<DeviceState> CheckDeviceAsync(FQID device)
        {
            try
            {
                var driver = new DriverCommandSender(device) { LoggingEnabled = false };

                // Reads every list until one is not empty, so an empty device and one holding
                // plates both count as having the app.
                ApiStatus apiStatus = await GetApiStatusAsync(driver, true, default);

                var error = apiStatus == ApiStatus.Unsupported ?
                              LicensePlateDeviceErrorType.NoAcapFound
                              : LicensePlateDeviceErrorType.None;

                return new LpDeviceState(device, error, apiStatus);
            }
            catch (DeviceDriverException)
            {
                // A driver failure is reported with Unsupported because no probe result exists.
                return new LpDeviceState(device, LicensePlateDeviceErrorType.DriverError, ApiStatus.Unsupported);
            }
        }

        private async Task<DeviceState> SyncToDeviceAsync(FQID deviceFqid, List<string> allowed, List<string> blocked, List<string> custom, CancellationToken ct = default)
        {
            // Starting from Unsupported makes an early return or a failure before the probe report
            // that status.
            ApiStatus apiStatus = ApiStatus.Unsupported;
            try
            {
                // For example, 10,001 block plates return TooManyPlates before any list is sent.
                if (allowed.Count > maxPlatesInList
                    || blocked.Count > maxPlatesInList
                    || custom.Count > maxPlatesInList)
                {
                    return new LpDeviceState(deviceFqid, LicensePlateDeviceErrorType.TooManyPlates, apiStatus);
                }

                var driver = new DriverCommandSender(deviceFqid) { LoggingEnabled = false }; // Logging must be disabled since sync of a long list blocks the log

                try
                {
                    // Only the allow list is read here, since the probe just has to show whether
                    // the app answers.
                    apiStatus = await GetApiStatusAsync(driver, false, ct);
                }
                catch (DriverCommandException ex)
                {
                    // This error leaves apiStatus at Unsupported, so the device is reported below
                    // as having no app.
                    if (ex.ResponseStatus == ResponseStatus.MessageProcessingError)
                    {
                        // Device doesn't have an ACAP, nothing to do.
                    }
                    else
                    {
                        throw;
                    }
                }

                if (apiStatus == ApiStatus.Unsupported)
                {
                    return new LpDeviceState(deviceFqid, LicensePlateDeviceErrorType.NoAcapFound, apiStatus);
                }

                // The lists go out in a fixed order, and a driver failure stops the rest, leaving
                // earlier lists already replaced on the device.
                await SyncListToDeviceAsync(driver, LicensePlateListType.Allow, allowed, ct);
                await SyncListToDeviceAsync(driver, LicensePlateListType.Block, blocked, ct);
                await SyncListToDeviceAsync(driver, LicensePlateListType.Custom, custom, ct);
            }
            catch (DriverCommandException)
            {
                // The state carries the probe status, so a failed upload after a successful probe
                // still shows the app as present.
                return new LpDeviceState(deviceFqid, LicensePlateDeviceErrorType.DriverError, apiStatus);
            }

            return new LpDeviceState(deviceFqid, LicensePlateDeviceErrorType.None, apiStatus);
        }

        private async Task SyncListToDeviceAsync(IDeviceDriver driver, LicensePlateListType listType, List<string> allPlates, CancellationToken ct = default)
        {
            // The device list is rebuilt from scratch with a new command, filled in batches, then
            // committed with a save command.
            var postDataNew = GetUploadPostData(listType, AlpvRequestCommand.New);
            await SendUploadPostCommandAsync(driver, ct, postDataNew);

            int batchSize = 500;
            int numPlates = allPlates.Count();
            int startIndex = 0;
            List<string> plates;

            // Because the loop runs at least once, an empty list still sends one upload with no
            // plates, using GetRange(0, 0).
            do
            {
                // For example, 1,203 plates are sent in batches of 500, 500 and 203.
                var length = Math.Min(numPlates - startIndex, batchSize);
                plates = allPlates.GetRange(startIndex, length);
                var postDataUpload = GetUploadPostData(listType, AlpvRequestCommand.Upload, plates);
                await SendUploadPostCommandAsync(driver, ct, postDataUpload);

                startIndex += batchSize;
            } while (startIndex < numPlates);

            var postDataSave = GetUploadPostData(listType, AlpvRequestCommand.Save);
            await SendUploadPostCommandAsync(driver, ct, postDataSave);
        }

        private async Task SendUploadPostCommandAsync(IDeviceDriver driver, CancellationToken ct, string postDataNew)
        {
            try
            {
                await driver.SendPostCommandAsync(endPointUpload, postDataNew, ct);
            }
            catch (DriverCommandException ex)
            {
                if (ex.ResponseStatus == ResponseStatus.MessageProcessingError)
                {
                    // Response data is always "status=success", even when some of the reuest data was invalid.
                    // Meaning that if non-acceptable plates were sent, these plate were skipped without an error response.
                    // Throwing a message processing error here allows us to continue until we encounter DriverCommandException again at GetApiStatus.
                }
                else
                {
                    throw;
                }
            }
        }

        [Localizable(false)]
        private string GetUploadPostData(LicensePlateListType listType, AlpvRequestCommand command, List<string> plates = null)
        {
            string actionString;
            switch (command)
            {
                case AlpvRequestCommand.New:
                    actionString = "new";
                    break;
                case AlpvRequestCommand.Save:
                    actionString = "save";
                    break;
                case AlpvRequestCommand.Upload:
                    actionString = "upload";
                    break;
                default:
                    throw new InvalidEnumArgumentException($"AlpvRequestCommand {command} not found");
            }

            var typeString = GetTypeString(listType);

            string postData = "command=" + actionString + "&list=" + typeString;

            if (command == AlpvRequestCommand.Upload)
            {
                postData += "&data=";
                foreach (string lp in plates)
                {
                    // Each plate is URL-encoded, while the line break that follows it is added
                    // unencoded as the separator.
                    postData += WebUtility.UrlEncode(lp) + Environment.NewLine;
                }
            }

            return postData;
        }

        [Localizable(false)]
        private string GetTypeString(LicensePlateListType type)
        {
            switch (type)
            {
                case LicensePlateListType.Allow:
                    return "allow";
                case LicensePlateListType.Block:
                    return "block";
                case LicensePlateListType.Custom:
                    return "custom";
                default:
                    throw new InvalidEnumArgumentException($"LicensePlateListType {type} not found");
            }
        }

        /// <summary>
        /// Returns e.g. "Unsupported", "ListEmpty" or "HasPlates"
        /// </summary>
        private async Task<ApiStatus> GetApiStatusAsync(IDeviceDriver driver, bool checkForPlates, CancellationToken ct = default)
        {
            // When checkForPlates is set, the block and custom lists are read only while the
            // result so far is ListEmpty. For example, an empty allow list and a block list
            // holding plates give HasPlates without reading custom.
            var state = await GetApiStatusAsync(driver, LicensePlateListType.Allow, ct);
            if (state == ApiStatus.ListEmpty & checkForPlates)
            {
                state = await GetApiStatusAsync(driver, LicensePlateListType.Block, ct);
            }
            if (state == ApiStatus.ListEmpty & checkForPlates)
            {
                state = await GetApiStatusAsync(driver, LicensePlateListType.Custom, ct);
            }
            return state;
        }

        private async Task<ApiStatus> GetApiStatusAsync(IDeviceDriver driver, LicensePlateListType listType, CancellationToken ct)
        {
            var path = string.Format(endPointList, GetTypeString(listType));
            var result = await driver.SendGetCommandAsync(path, string.Empty, ct);

            // A null or empty reply means the app did not answer for this list.
            if (string.IsNullOrEmpty(result))
            {
                return ApiStatus.Unsupported;
            }

            if (System.Text.RegularExpressions.Regex.IsMatch(result, lpRegex))
            {
                return ApiStatus.HasPlates;
            }

            return ApiStatus.ListEmpty;
        }
    }
}
