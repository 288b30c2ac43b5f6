/*
 * A zone and a plain group differ in their Id, their speakers and their accessibility check, so
 * most members branch on whether audioGroup is a Zone.
 */
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager
{
    /// <summary>
    /// Adapts a legacy <see cref="AudioGroup"/> to the unified <see cref="IAudioTarget"/> interface.
    /// </summary>
    internal class LegacyAudioTarget : IAudioTarget
    {
        private readonly AudioGroup audioGroup;

        public LegacyAudioTarget(AudioGroup audioGroup)
        {
            this.audioGroup = audioGroup ?? throw new ArgumentNullException(nameof(audioGroup));
        }

        /// <summary>
        /// A zone uses IdGuid; a group uses its Id's ObjectId, or the Guid.Empty string when Id is
        /// null.
        /// </summary>
        public string Id => audioGroup is Zone z ? z.IdGuid.ToString() : (audioGroup.Id?.ObjectId.ToString() ?? Guid.Empty.ToString());

        public string Name => audioGroup.Name;

        /// <summary>
        /// A zone is represented by its leader alone. A group lists its own speakers followed by
        /// each child zone's leader, and a new list is built on every read.
        /// </summary>
        public List<FQID> Speakers => audioGroup is Zone zone
            ? new List<FQID> { zone.Leader }
            : new List<FQID>(audioGroup.SpeakerList).Concat(audioGroup.ZoneList.Select(z=>z.Leader)).ToList();

        public List<FQID> Cameras => audioGroup.CameraList ?? new List<FQID>();

        public bool IsAccessible => audioGroup is Zone zone
            ? Configuration.Instance.GetItem(zone.Leader) != null
            : Speakers.Any(s => Configuration.Instance.GetItem(s) != null);

        /// <summary>
        /// Counted from Speakers, so a zone, which has exactly one entry, is always standalone.
        /// </summary>
        public bool IsStandalone => Speakers.Count == 1;

        public bool ShowInSidePanel => audioGroup.ShowInSidePanelList;
    }
}
