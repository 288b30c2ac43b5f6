/*
 * Keeps one value per device, keyed by the device's ObjectId and stamped with the UTC time it was
 * set, in memory and in an indented JSON file. Two locks split the work: sync guards the
 * dictionary only for quick in-memory steps, and fileLock serializes file access, so no lock is
 * held across an await. FlushAsync snapshots the dictionary as JSON under sync, then writes it
 * under fileLock. InitAsync replaces the whole dictionary with the file's contents, so calling it
 * after SetData drops values that were not flushed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Persistence.DeviceData
{
    /// <summary>
    /// Keeps values read from devices (by device id, with the time they were read) in a file of
    /// this machine, so slow device queries need not be repeated on every visit. SetData changes
    /// the values in memory; FlushAsync writes them.
    /// </summary>
    [Localizable(false)]
    public class DeviceDataCacheService<T> : IDeviceDataCacheService<T>
    {
        /// <summary>
        /// A plain lock cannot span an await, so it guards only dictionary reads, writes and
        /// serialization.
        /// </summary>
        private readonly object sync = new object();
        /// <summary>
        /// A count of 1 makes this an awaitable mutex for file reads and writes.
        /// </summary>
        private readonly SemaphoreSlim fileLock = new SemaphoreSlim(1);
        /// <summary>
        /// Keyed by ObjectId alone, so two FQIDs with the same ObjectId share one entry; InitAsync
        /// swaps in a new dictionary rather than filling this one.
        /// </summary>
        private Dictionary<Guid, Entry> entries = new Dictionary<Guid, Entry>();

        public DeviceDataCacheService(string name, string folder = null)
        {
            Name = name;
            // With name "MetadataInfo" and no folder, this gives the platform's application data
            // path + DeviceData\MetadataInfo.json.
            FilePath = Path.Combine(folder ?? Path.Combine(Definitions.ApplicationDataPath, "DeviceData"), name + ".json");
        }

        public string Name { get; }

        public string FilePath { get; }

        public void SetData(FQID device, T data)
        {
            lock (sync)
            {
                // Overwrites any earlier value for the device; the timestamp is the time of this
                // call.
                entries[device.ObjectId] = new Entry { TimestampUtc = DateTime.UtcNow, Value = data };
            }
        }

        public async Task SetAndFlushDataAsync(FQID device, T data)
        {
            SetData(device, data);
            await FlushAsync();
        }

        public async Task FlushAsync()
        {
            string json;
            lock (sync)
            {
                // Serializing here takes a snapshot, so the slow file write below does not block
                // readers.
                json = JsonConvert.SerializeObject(entries, Formatting.Indented);
            }

            await fileLock.WaitAsync();
            try
            {
                // Creates the folder on the first flush; does nothing if it already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                // This StreamWriter constructor replaces the file's contents rather than
                // appending.
                using (var writer = new StreamWriter(FilePath))
                {
                    await writer.WriteAsync(json);
                }
            }
            finally
            {
                fileLock.Release();
            }
        }

        /// <summary>
        /// Reads the file; a missing or unreadable file gives an empty cache.
        /// </summary>
        public async Task InitAsync()
        {
            Dictionary<Guid, Entry> loaded = null;
            await fileLock.WaitAsync();
            try
            {
                if (File.Exists(FilePath))
                {
                    using (var reader = new StreamReader(FilePath))
                    {
                        loaded = JsonConvert.DeserializeObject<Dictionary<Guid, Entry>>(await reader.ReadToEndAsync());
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is JsonException)
            {
                // Other exception types are not caught; they propagate after finally releases the
                // semaphore.
                Telvonex.LoggerRegistryConfig.Log.Error($"Device data cache {Name} could not be read: {ex.Message}");
            }
            finally
            {
                fileLock.Release();
            }

            lock (sync)
            {
                // A JSON "null" or a missing file leaves loaded null, which gives an empty cache.
                entries = loaded ?? new Dictionary<Guid, Entry>();
            }
        }

        public bool TryGetData(FQID device, out IDeviceData<T> data)
        {
            // TimeSpan.MaxValue turns off the age check.
            return TryGetData(device, TimeSpan.MaxValue, out data);
        }

        /// <summary>
        /// Values older than maxAge count as missing.
        /// </summary>
        public bool TryGetData(FQID device, TimeSpan maxAge, out IDeviceData<T> data)
        {
            lock (sync)
            {
                // If maxAge is 5 minutes and the entry is stamped 10:00, a call at 10:04 finds it
                // (4 ≤ 5), while a call at 10:06 reports it missing. A null device returns false.
                if (device != null && entries.TryGetValue(device.ObjectId, out var entry)
                    && (maxAge == TimeSpan.MaxValue || DateTime.UtcNow - entry.TimestampUtc <= maxAge))
                {
                    data = new DeviceData<T>(entry.TimestampUtc, entry.Value);
                    return true;
                }
            }
            data = null;
            return false;
        }

        /// <summary>
        /// Entry is the shape written to the file, so its property names are the JSON keys.
        /// </summary>
        private class Entry
        {
            public DateTime TimestampUtc { get; set; }

            public T Value { get; set; }
        }
    }
}
