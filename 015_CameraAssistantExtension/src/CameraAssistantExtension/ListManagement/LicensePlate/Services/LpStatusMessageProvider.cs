/*
 * Builds the user-facing text for license plate list synchronization and device checks from
 * resource strings. GetSyncStatusText and GetSyncStatusLinkArea belong together: the link area
 * indexes into the text that GetSyncStatusText builds for the same status. For Error and
 * FatalError, the sync tooltip appends device lists grouped by error type.
 * GetDeviceCheckStatusMessage lists the devices for each problem and ends with a confirmation
 * line. Device names are looked up through Configuration.Instance, with a not-found text used when
 * a lookup fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate;
using CameraAssistantExtension.ListManagement.LicensePlate.UI;
using VideoOS.Platform;

namespace CameraAssistantExtension.ListManagement.LicensePlate.Services
{
    internal class LpStatusMessageProvider
    {
        public static string GetSyncStatusText(SyncStatus syncStatus)
        {
            switch (syncStatus)
            {
                case SyncStatus.Synchronized:
                    return Properties.Resources.SyncStatusDone;
                case SyncStatus.Synchronizing:
                    return Properties.Resources.SyncStatusOngoing;
                case SyncStatus.Error:
                    return Properties.Resources.SyncStatusError + " " + Properties.Resources.SyncStatusErrorLink;
                case SyncStatus.FatalError:
                    return Properties.Resources.SyncStatusFatalError;
                case SyncStatus.WaitingForSync:
                    return Properties.Resources.SyncStatusWaiting;
            }

            // Statuses not handled in the switch get empty text.
            return string.Empty;
        }

        public static LinkArea GetSyncStatusLinkArea(SyncStatus syncStatus)
        {
            switch (syncStatus)
            {
                case SyncStatus.Error:
                    // The link starts just after the error text and the space GetSyncStatusText
                    // inserts after it. For example, with an error text of length 12 the link
                    // starts at index 13 and spans the whole link text.
                    return new LinkArea(Properties.Resources.SyncStatusError.Length + 1, Properties.Resources.SyncStatusErrorLink.Length);
                case SyncStatus.WaitingForSync:
                    return new LinkArea(0, Properties.Resources.SyncStatusWaiting.Length);
            }

            // Other statuses get a default LinkArea.
            return new LinkArea();
        }

        public static string GetSyncStatusToolTip(SyncStatus syncStatus, IEnumerable<LpDeviceState> failedDeviceStates)
        {
            switch (syncStatus)
            {
                case SyncStatus.Synchronized:
                    return Properties.Resources.SyncStatusDoneTooltip;
                case SyncStatus.Synchronizing:
                    return Properties.Resources.SyncStatusOngoingTooltip;
                case SyncStatus.Error:
                case SyncStatus.FatalError:
                    // Two line breaks separate the heading from the device lists; if
                    // failedDeviceStates is null, the tooltip ends with those breaks.
                    return Properties.Resources.SyncStatusErrorTooltip + System.Environment.NewLine + System.Environment.NewLine + GetDeviceSyncStatusToolTip(failedDeviceStates);
                case SyncStatus.WaitingForSync:
                    return Properties.Resources.SyncStatusWaitingTooltip;
            }

            return string.Empty;
        }

        public static string GetDeviceCheckStatusMessage(IEnumerable<LpDeviceState> deviceStates)
        {
            // Each filter is a deferred query, so Any and GetDeviceList both enumerate
            // deviceStates again. A device can appear in more than one section if it matches more
            // than one condition.
            var groupsWithoutACap = deviceStates.Where(d => d.ApiStatus == ApiStatus.HasPlates);
            var deviceErrors = deviceStates.Where(d => d.ErrorType == LicensePlateDeviceErrorType.DriverError);
            var noAcapErrors = deviceStates.Where(d => d.ErrorType == LicensePlateDeviceErrorType.NoAcapFound);

            var newLine = System.Environment.NewLine + System.Environment.NewLine;
            // Every section ends with a blank line, so the confirmation text always comes after
            // one.
            var warningMessage = Properties.Resources.LpWarningMessage + newLine;

            if (groupsWithoutACap.Any())
            {
                warningMessage += Properties.Resources.LpWarningNonEmpty + newLine + GetDeviceList(groupsWithoutACap) + newLine;
            }

            if (deviceErrors.Any())
            {
                warningMessage += Properties.Resources.LpWarningDeviceError + newLine + GetDeviceList(deviceErrors) + newLine;
            }

            if (noAcapErrors.Any())
            {
                warningMessage += Properties.Resources.LpWarningNoAcap + newLine + GetDeviceList(noAcapErrors) + newLine;
            }

            warningMessage += Properties.Resources.LpWarningConfirmation;

            return warningMessage;
        }

        private static string GetDeviceList(IEnumerable<LpDeviceState> states)
        {
            var devices = states.Select(state => Configuration.Instance.GetItem(state.Device));
            // A device that Configuration cannot resolve is shown with the not-found text; each
            // entry is prefixed with a dash and put on its own line.
            return string.Join(System.Environment.NewLine, devices.Select(i => "- " + (i?.Name ?? Properties.Resources.LpDeviceNotFound)));
        }

        private static string GetDeviceSyncStatusToolTip(IEnumerable<LpDeviceState> failedDeviceStates)
        {
            // A null list yields an empty string rather than throwing.
            if (failedDeviceStates == null)
            {
                return string.Empty;
            }

            // Only the DriverError, NoAcapFound and TooManyPlates groups are read below, so states
            // with any other error type are left out.
            var errorsByType = failedDeviceStates.GroupBy(ds => ds.ErrorType, d => "- " + (Configuration.Instance.GetItem(d.Device)?.Name ?? Properties.Resources.LpDeviceNotFound));

            var deviceErrors = string.Join(Environment.NewLine, errorsByType.Where(g => g.Key == LicensePlateDeviceErrorType.DriverError).SelectMany((g => g)));
            var acapErrors = string.Join(Environment.NewLine, errorsByType.Where(g => g.Key == LicensePlateDeviceErrorType.NoAcapFound).SelectMany((g => g)));
            var maxCharErrors = string.Join(Environment.NewLine, errorsByType.Where(g => g.Key == LicensePlateDeviceErrorType.TooManyPlates).SelectMany((g => g)));

            var result = string.Empty;
            var newLine = Environment.NewLine + Environment.NewLine;
            // Sections are appended in a fixed order: too many plates, then driver errors, then
            // missing ACAP. Each is added only when it has devices, so with none the result is
            // empty.
            if (!string.IsNullOrEmpty(maxCharErrors))
            {
                result += Properties.Resources.LpMaxNumberTooltip + newLine + maxCharErrors + newLine;
            }
            if (!string.IsNullOrEmpty(deviceErrors))
            {
                result += Properties.Resources.LpDeviceErrorTooltip + newLine + deviceErrors + newLine;
            }
            if (!string.IsNullOrEmpty(acapErrors))
            {
                result += Properties.Resources.LpNoAcapTooltip + newLine + acapErrors + newLine;
            }

            return result;
        }
    }
}
