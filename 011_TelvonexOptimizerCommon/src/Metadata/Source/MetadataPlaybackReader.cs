using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Util.Data;
using VideoOS.Platform.Data;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    /// <summary>
    /// Reads the recorded metadata of the devices of a search, one device after the other, each
    /// range oldest first when the search is ascending and newest first otherwise. Every packet is
    /// raised as OnMetadata with the search's session id as the cookie.
    /// </summary>
    public class MetadataPlaybackReader : IMetadataReader
    {
        public event EventHandler<MetadataEventArgs> OnMetadata;

        public event EventHandler<MetadataProgressEventArgs> OnProgress;

        public SearchedRangeCollection SearchedRanges { get; private set; } = new SearchedRangeCollection();

        public Task<SearchedRangeCollection> StartAsync(SearchParameters searchParameters, CancellationToken ct = default)
        {
            return Task.Run(() =>
            {
                SearchedRanges = new SearchedRangeCollection();

                foreach (DeviceParameters deviceParameters in searchParameters.DeviceParameters)
                {
                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }

                    ReadDevice(deviceParameters, searchParameters, ct);
                }

                return SearchedRanges;
            }, ct);
        }

        private void ReadDevice(DeviceParameters deviceParameters, SearchParameters searchParameters, CancellationToken ct)
        {
            TimeRangeCollection searched = SearchedRanges.GetRanges(deviceParameters.DeviceId);
            int packetCount = 0;
            object cookie = searchParameters.SessionId;

            using (var source = new MetadataPlaybackSource(deviceParameters.Device))
            {
                source.Init();

                var ranges = searchParameters.AscendingOrder
                    ? deviceParameters.TimeRanges.Items
                    : deviceParameters.TimeRanges.Items.Reverse();

                foreach (TimeRange range in ranges)
                {
                    DateTime from = range.From.ToUniversalTime();
                    DateTime to = range.To.ToUniversalTime();
                    // The part of the range read so far; a cancelled search reports only that part.
                    DateTime reached = searchParameters.AscendingOrder ? from : to;

                    MetadataPlaybackData data = searchParameters.AscendingOrder ? source.GetAtOrAfter(from) : source.GetAtOrBefore(to);
                    while (data != null && data.DateTime >= from && data.DateTime <= to && !ct.IsCancellationRequested)
                    {
                        packetCount++;
                        reached = data.DateTime;
                        OnMetadata?.Invoke(this, new MetadataEventArgs(deviceParameters.Device, data.DateTime, data.Metadata, cookie));

                        data = searchParameters.AscendingOrder ? source.GetNext() : source.GetPrevious();
                    }

                    if (!ct.IsCancellationRequested)
                    {
                        searched.Add(new TimeRange(from, to));
                    }
                    else
                    {
                        searched.Add(searchParameters.AscendingOrder ? new TimeRange(from, reached) : new TimeRange(reached, to));
                        break;
                    }
                }
            }

            Log.Debug($"Read {packetCount} metadata packets from {deviceParameters.Device.Name} ({searched})");
            OnProgress?.Invoke(this, new MetadataProgressEventArgs(deviceParameters.Device, searched, packetCount));
        }
    }
}
