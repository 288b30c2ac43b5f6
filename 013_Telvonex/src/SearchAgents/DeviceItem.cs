/*
 * Looks up metadata items by id and pairs cameras with metadata devices through their related
 * items in the platform configuration. GetMetadataDevices maps each camera to its first related
 * metadata item and returns the distinct results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;

namespace Telvonex.SearchAgents
{
    public static class DeviceItem
    {
        public static VideoOS.Platform.Item GetMetaDataItem(string id)
        {
            // The Guid constructor throws a FormatException when id is not a valid GUID string.
            return VideoOS.Platform.Configuration.Instance.GetItem(new System.Guid(id), VideoOS.Platform.Kind.Metadata);
        }

        public static Item GetFirstRelatedCamera(Item metaData)
        {
            return metaData.GetRelated().FirstOrDefault(r=>r.FQID.Kind == Kind.Camera);
        }

        public static VideoOS.Platform.Item GetFirstRelatedMetadataDevice(VideoOS.Platform.Item camera)
        {
            return camera.GetRelated().FirstOrDefault(r => r.FQID.Kind == Kind.Metadata);
        }

        public static List<VideoOS.Platform.Item> GetMetadataDevices(IEnumerable<VideoOS.Platform.Item> cameraItems)
        {
            var metadataDevices = new List<VideoOS.Platform.Item>();
            foreach (VideoOS.Platform.Item camera in cameraItems)
            {
                var metadataDevice = GetFirstRelatedMetadataDevice(camera);
                if (metadataDevice != null)
                {
                    metadataDevices.Add(metadataDevice);
                }
            }

            // Cameras that share one metadata device yield it only once, because grouping by FQID
            // keeps the first occurrence in camera order.
            return metadataDevices.GroupBy(d => d.FQID).Select(g => g.First()).ToList();
        }
    }
}
