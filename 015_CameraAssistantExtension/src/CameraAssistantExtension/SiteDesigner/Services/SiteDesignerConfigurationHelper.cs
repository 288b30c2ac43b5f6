using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using CameraAssistantExtension.SiteDesigner.Api;

namespace CameraAssistantExtension.SiteDesigner.Services
{
    class SiteDesignerConfigurationHelper
    {
        /// <summary>
        /// filter duplicates from sitedesigner's scheduleList and get your hands on all the usable schedules
        /// </summary>
        /// <param name="sdSchedules">All Site Designer schedules</param>
        /// <param name="designDevices">All Site Designer camera devices</param>
        public static List<SdSchedule> GetFilteredSchedules(List<SdSchedule> sdSchedules, IEnumerable<SdItem> designDevices)
        {
            // Each schedule is added once, in the order cameras first reference it. A recording
            // mode that is null gives no lookup match and is skipped.
            var filteredSchedules = new List<SdSchedule>();
            var cameraList = new List<SdCamera>();

            foreach (var item in designDevices)
            {
                var sdDevice = item as SdCamera;
                if (sdDevice != null)
                {
                    cameraList.Add(sdDevice);
                }

                // A multi-channel camera contributes each of its channel cameras, and their
                // recording settings are read below.
                var sdMCCamera = item as SdMultiChannelCamera;
                if (sdMCCamera != null)
                {
                    cameraList.AddRange(sdMCCamera.Cameras);
                }
            }
            foreach (var cameraInDesign in cameraList)
            {
                var sc = sdSchedules.FirstOrDefault(s => s.Id == cameraInDesign.Recording.Live?.ScheduleId);
                if (!filteredSchedules.Contains(sc) && sc != null)
                {
                    filteredSchedules.Add(sc);
                }

                sc = sdSchedules.FirstOrDefault(s => s.Id == cameraInDesign.Recording.Continuous?.ScheduleId);
                if (!filteredSchedules.Contains(sc) && sc != null)
                {
                    filteredSchedules.Add(sc);
                }

                sc = sdSchedules.FirstOrDefault(s => s.Id == cameraInDesign.Recording.Motion?.ScheduleId);
                if (!filteredSchedules.Contains(sc) && sc != null)
                {
                    filteredSchedules.Add(sc);
                }
            }
            return filteredSchedules;
        }

        /// <summary>
        /// Switches the bit and returns the integer string representation according to the switched bit
        /// </summary>
        /// <param name="weekdayIndex">0-6 inclusive</param>
        /// <returns>Returns a string representation of the weekday bitmask</returns>
        [Localizable(false)]
        public static string GetBitmaskStringByWeekdayIndex(int weekdayIndex)
        {
            string retVal = "0000000";
            var sb = new StringBuilder(retVal);

            // Weekday index i sets bit i, counting from the right. Index 0 gives "0000001" and
            // returns "1"; index 6 gives "1000000" and returns "64". An index outside 0-6 makes
            // the indexer throw.
            sb[(6 - weekdayIndex)] = '1';

            retVal = sb.ToString();
            return Convert.ToInt32(retVal, 2).ToString();
        }
    }
}
