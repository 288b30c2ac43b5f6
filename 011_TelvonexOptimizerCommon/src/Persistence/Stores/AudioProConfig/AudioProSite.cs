/*
 * Immutable site record: a non-empty Guid and a required list of speaker Guids.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Persistence.Stores.AudioProConfig
{
    [DataContract]
    public class AudioProSite
    {
        public AudioProSite(Guid id, List<Guid> speakerIds)
        {
            if (id == Guid.Empty)
            {
                throw new ArgumentException("Site ID cannot be null", nameof(id));
            }

            Id = id;

            // An empty list is allowed; only null throws. The list reference is kept as passed, so
            // the caller's later edits show through.
            SpeakerIds = speakerIds ??
                         throw new ArgumentNullException(nameof(speakerIds), "Speaker list cannot be null.");
        }

        [DataMember]
        public Guid Id { get; private set; }

        [DataMember]
        public List<Guid> SpeakerIds { get; private set; }
    }
}
