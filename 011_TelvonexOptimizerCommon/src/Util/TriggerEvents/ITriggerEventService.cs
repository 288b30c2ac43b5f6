using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.Util.TriggerEvents {
    /// <summary>
    /// Provides methods to manage and trigger events related to a service.
    /// </summary>
    /// <remarks>This service enables retrieving and triggering events associated with the service. Use <see
    /// cref="GetTriggerEvents"/> to obtain a list of available events that can be triggered, and <see
    /// cref="TriggerEvent"/> to execute a specific event. Ensure that the <see cref="TriggerEvent"/> object is properly
    /// initialized before passing it to the <see cref="TriggerEvent"/> method.</remarks>
    public interface ITriggerEventService {
        /// <summary>
        /// Retrieves a collection of all events that can be triggered within the system.
        /// </summary>
        /// <returns>
        /// An <see cref="IEnumerable{TriggerEvent}"/> containing all possible <see cref="TriggerEvent"/> instances.
        /// </returns>
        IEnumerable<TriggerEvent> GetTriggerEvents();

        /// <summary>
        /// Triggers the specified event.
        /// </summary>
        /// <param name="triggerEvent">The <see cref="TriggerEvent"/> object representing the event to be triggered.</param>
        void TriggerEvent(TriggerEvent triggerEvent);
    }
}
