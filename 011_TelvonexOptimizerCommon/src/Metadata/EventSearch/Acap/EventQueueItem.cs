using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
    /// <summary>
    /// Contains the relevant information for every LP event from Vaxtor or Free Flow.
    /// </summary>
    internal class EventQueueItem
    {
        /// <summary>
        /// Carries the event together with its source device and the caller's cookie, so a queued
        /// event can later be sent exactly as it arrived.
        /// </summary>
        public EventQueueItem(SimpleEvent simpleEvent, Item device, object cookie)
        {
            SimpleEvent = simpleEvent;
            Device = device;
            Cookie = cookie;
        }

        public SimpleEvent SimpleEvent { get; }
        public Item Device { get; }
        public object Cookie { get; }
    }
}
