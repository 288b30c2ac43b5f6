/*
 * Value object for one stream mode's settings: frame rate, resolution, compression, schedule id,
 * encoding and an average-bitrate flag. Equals and GetHashCode use content, so two separately read
 * instances with the same values compare equal and hash alike.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CameraAssistantExtension.SiteDesigner.Api
{
    public class SdRecordingModeSettings
    {
        [JsonConstructor]
        public SdRecordingModeSettings(double fps, SdResolution resolution, int compression, string scheduleId, string videoEncoding, bool averageBitrate)
        {
            Fps = fps;
            Resolution = resolution;
            Compression = compression;
            ScheduleId = scheduleId;
            VideoEncoding = videoEncoding;
            AverageBitrate = averageBitrate;
        }
        
        public double Fps { get; }
        public SdResolution Resolution { get; }
        public int Compression { get; }
        public string ScheduleId { get; }
        public string VideoEncoding { get; }
        public bool AverageBitrate { get; }

        public override bool Equals(object obj)
        {
            var item = obj as SdRecordingModeSettings;

            // Null or an object of any other type is never equal.
            if (item == null)
            {
                return false;
            }

            // Resolutions compare by Horizontal and Vertical rather than by reference, so
            // 1920x1080 in both instances matches. Fps uses exact double equality, so 25 and
            // 25.0000001 differ, and the strings compare ordinally through ==.
            return this.Fps == item.Fps &&
                this.Resolution.Horizontal == item.Resolution.Horizontal &&
                this.Resolution.Vertical == item.Resolution.Vertical &&
                this.Compression == item.Compression &&
                this.ScheduleId == item.ScheduleId &&
                this.VideoEncoding == item.VideoEncoding &&
                this.AverageBitrate == item.AverageBitrate;
        }

        public override int GetHashCode()
        {
            // Covers the same fields Equals compares, in the same roles. Each step multiplies the
            // running value by a fixed constant and adds one field's hash, so field order affects
            // the result.
            var hashCode = 1071133583;
            hashCode = hashCode * -1521134295 + this.Fps.GetHashCode();
            // Resolutions are hashed by their dimensions, matching Equals.
            hashCode = hashCode * -1521134295 + (this.Resolution == null ? 0 : this.Resolution.Horizontal.GetHashCode());
            hashCode = hashCode * -1521134295 + (this.Resolution == null ? 0 : this.Resolution.Vertical.GetHashCode());
            hashCode = hashCode * -1521134295 + this.Compression.GetHashCode();
            // The default string comparer gives 0 for null, so a missing ScheduleId or
            // VideoEncoding hashes without throwing.
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.ScheduleId);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.VideoEncoding);
            hashCode = hashCode * -1521134295 + this.AverageBitrate.GetHashCode();
            return hashCode;
        }
    }
}
