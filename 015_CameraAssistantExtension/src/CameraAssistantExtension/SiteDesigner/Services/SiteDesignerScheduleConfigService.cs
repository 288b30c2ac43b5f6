/*
 * Makes the VMS time profiles match the site design's schedules, with one profile per schedule,
 * identified by name. Run first removes all appointments from each existing profile with a
 * matching name, or creates the profile if it is missing. CreateRecurringAppointments then reads
 * the profiles again and adds one weekly recurring appointment for each time period on each
 * weekday. The schedules filtered in Run are kept in a field for this second step, so
 * CreateRecurringAppointments depends on Run having set that field first.
 */
using Telvonex.OptimizerCommon.Administration;
using CameraAssistantExtension.SiteDesigner.Api;
using CameraAssistantExtension.SiteDesigner.Services.Private;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace CameraAssistantExtension.SiteDesigner.Services
{
    [System.ComponentModel.Localizable(false)]
    internal class SiteDesignerScheduleConfigService : ISiteDesignerConfigurationService
    {
        /// <summary>
        /// Format for the two DateTime.Now values sent with each appointment; the colons are
        /// escaped so they stay literal whatever the culture.
        /// </summary>
        private static readonly string DateTimeTypeFormat = @"yyyy-MM-ddTHH\:mm\:ss";

        private readonly IConfigApiUtilityService configApiUtilityService;
        private readonly ITimeProfileConfigurationService timeprofileConfigService;
        private readonly IEnumerable<SdItem> designDevices;
        private readonly List<SdSchedule> schedules;

        /// <summary>
        /// Set by Run and read by CreateRecurringAppointments.
        /// </summary>
        private List<SdSchedule> designSchedules;

        public SiteDesignerScheduleConfigService(IEnumerable<SdItem> designDevices, List<SdSchedule> schedules)
        {
            var serverId = Configuration.Instance.ServerFQID.ServerId;
            this.configApiUtilityService = new ConfigApiUtilityService();
            this.timeprofileConfigService = new TimeProfileConfigurationService(serverId);
            this.designDevices = designDevices;
            this.schedules = schedules;
        }

        public string OperationName => Properties.Resources.SiteDesignerProgressCreatingTimeProfiles;

        public IResult Run(CancellationToken ct, IProgress<ConfigurationStatus> progress)
        {
            // Only schedules used by the design devices are handled; a null result from the helper
            // becomes an empty list, so the loops run zero times.
            designSchedules = (SiteDesignerConfigurationHelper.GetFilteredSchedules(schedules, designDevices) ?? new List<SdSchedule>());

            var timeProfileFolder = configApiUtilityService.GetServerSubFolderByItemType("TimeProfileFolder");
            // Without a time profile folder, no profiles are cleared or created, but appointments
            // are still added to any existing profiles with matching names.
            if (timeProfileFolder != null)
            {
                var existingTimeProfiles = configApiUtilityService.GetAllTimeProfiles();

                foreach (var designSchedule in designSchedules)
                {
                    var existingTimeProfileWithSameName = existingTimeProfiles.FirstOrDefault(c =>
                    ConfigApiHelper.TryGetProperty(c, TimeProfileProperties.Name, out Property name) &&
                    name.Value == designSchedule.Name);

                    if (existingTimeProfileWithSameName != null)
                    {
                        // Removes the profile's appointments one at a time. Each pass takes the
                        // first child, removes its appointment by root id, and then fetches the
                        // profile again so that Children reflects the removal. Without the
                        // refresh, the loop would keep seeing the child it had already removed.
                        while (existingTimeProfileWithSameName.Children.Any())
                        {
                            var rootResource = existingTimeProfileWithSameName.Children.First();
                            if (!ConfigApiHelper.TryGetProperty(rootResource, TimeProfileProperties.AppointmentRootId, out Property appId))
                            {
                                throw new Exception(Properties.Resources.SiteDesignerExceptionGetAppointmentsOfTimeProfileFailed);
                            }

                            timeprofileConfigService.RemoveRecurringAppointment(existingTimeProfileWithSameName, appId.Value);

                            existingTimeProfileWithSameName = configApiUtilityService.GetRefreshedConfigItem(existingTimeProfileWithSameName);
                        }
                    }
                    else
                    {
                        // The new profile is created with the calendar type; its appointments are
                        // added later, in CreateRecurringAppointments.
                        timeprofileConfigService.AddTimeProfile(timeProfileFolder, designSchedule.Name, Properties.Resources.SiteDesignerTimeProfileDescription, "Calendar");
                    }
                }
            }

            return CreateRecurringAppointments();
        }

        /// <summary>
        /// Reads the profiles again so that the ones created in Run are included. Each schedule
        /// with a profile of the same name gets one appointment per time period and one success
        /// entry; schedules without a profile are left out of the result.
        /// </summary>
        private IResult CreateRecurringAppointments()
        {
            var timeProfilesOutcome = new Result(
                    Properties.Resources.SdResultCategoryTimeProfilesTitle,
                    ResultType.Success,
                    null);

            var existingTimeProfiles = configApiUtilityService.GetAllTimeProfiles();

            if (existingTimeProfiles.Any())
            {
                foreach (var designSchedule in designSchedules)
                {
                    var existingTimeProfileWithSameName = existingTimeProfiles.FirstOrDefault(tp =>
                    ConfigApiHelper.TryGetProperty(tp, TimeProfileProperties.Name, out Property name) &&
                    name.Value == designSchedule.Name);

                    if (existingTimeProfileWithSameName != null)
                    {
                        // Group time data by weekday
                        var weekdayGroups = new List<List<SdTimePeriod>>()
                        {
                            designSchedule.TimeData.Sunday,
                            designSchedule.TimeData.Monday,
                            designSchedule.TimeData.Tuesday,
                            designSchedule.TimeData.Wednesday,
                            designSchedule.TimeData.Thursday,
                            designSchedule.TimeData.Friday,
                            designSchedule.TimeData.Saturday
                        };

                        // The position in this list, from Sunday at 0 to Saturday at 6, selects
                        // the weekday bit of the appointment.
                        foreach (var weekdayTimes in weekdayGroups)
                        {
                            var weekdayGroupIndex = weekdayGroups.IndexOf(weekdayTimes);

                            foreach (var period in weekdayTimes)
                            {
                                var timeListIndex = weekdayTimes.IndexOf(period);

                                // The start is sent as a time of day and the length of the period
                                // as a duration, both in the form built by GetTimeFormatString;
                                // for example, 08:00 to 17:30 gives the start "08:00:00" and the
                                // duration "09:30:00".
                                var startTimeStringFormat = GetTimeFormatString(period.Start);
                                var duration = period.End - period.Start;
                                var durationStringFormat = GetTimeFormatString(duration);

                                // Weekly recurrence on the single weekday set in the bitmask;
                                // today's day and month and the current time are passed as further
                                // arguments.
                                timeprofileConfigService.AddRecurringAppointment(
                                    existingTimeProfileWithSameName,
                                    designSchedule.Name,
                                    startTimeStringFormat,
                                    durationStringFormat,
                                    "Weekly",
                                    "1",
                                    GetBitmaskStringByWeekdayIndex(weekdayGroupIndex),
                                    DateTime.Today.Day.ToString(),
                                    DateTime.Today.Month.ToString(),
                                    "None",
                                    "Explicit",
                                    DateTime.Now.ToString(DateTimeTypeFormat),
                                    DateTime.Now.ToString(DateTimeTypeFormat),
                                    "NoLimit",
                                    "10");
                            }
                        }

                        var resultCreateTimeProfile = new Result(
                        string.Format(Properties.Resources.SdResultSuccessCreateTimeProfile, designSchedule.Name),
                        ResultType.Success);

                        timeProfilesOutcome.Children.Add(resultCreateTimeProfile);
                    }
                }
            }

            return timeProfilesOutcome;
        }

        /// <summary>
        /// Returns the weekday as a decimal bitmask with Sunday as the lowest bit. Index 0 sets the
        /// last of the seven characters, so "0000001" gives "1"; Monday gives "2", and Saturday, at
        /// index 6, gives "64". An index outside 0 to 6 throws.
        /// </summary>
        private string GetBitmaskStringByWeekdayIndex(int weekdayIndex)
        {
            var bitmaskString = "0000000";

            var stringbuilder = new StringBuilder(bitmaskString);
            stringbuilder[6 - weekdayIndex] = '1';
            bitmaskString = stringbuilder.ToString();

            return Convert.ToInt32(bitmaskString, 2).ToString();
        }

        /// <summary>
        /// Formats a time of day or a duration as whole hours followed by minutes and seconds,
        /// padding hours below 10 with a leading zero. For example, 9 h 5 min becomes "9:05:00" and
        /// then "09:05:00", and 13 h 45 min gives "13:45:00". A full 24 hours is written as one
        /// day, "1.00:00:00", because the minutes and seconds are zero in that case.
        /// </summary>
        private string GetTimeFormatString(TimeSpan timeSpan)
        {
            var hoursString = timeSpan.TotalHours == 24 ? "1.00" : ((int)timeSpan.TotalHours).ToString();
            var timeSpanString = hoursString + timeSpan.ToString(@"\:mm\:ss");
            if (timeSpan.TotalHours < 10)
            {
                var builder = new StringBuilder(timeSpanString);
                builder.Insert(0, "0");
                timeSpanString = builder.ToString();
            }

            return timeSpanString;
        }
    }
}
