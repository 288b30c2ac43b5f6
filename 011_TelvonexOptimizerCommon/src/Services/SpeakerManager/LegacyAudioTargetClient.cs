/*
 * Turns the legacy audio groups from all servers into targets; clip listing and playback come from
 * CgiAudioTargetClient.
 */
using Telvonex.OptimizerCommon.Services.SpeakerManager.Legacy;
using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager
{
    internal class LegacyAudioTargetClient : CgiAudioTargetClient
    {
        public override IList<IAudioTarget> GetAllAudioTargets()
        {
            var audioGroups = LegacySpeakerHelper.GetAudioGroupsFromAllServers();
            var targets = new List<IAudioTarget>();
            foreach (var group in audioGroups)
            {
                targets.Add(new LegacyAudioTarget(group));

                // A top-level group also adds each of its zones as a separate target, so a zone's
                // leader appears both in the group's speakers and as its own target.
                if (group.Parent == System.Guid.Empty)
                {
                    foreach (var zone in group.ZoneList)
                    {
                        targets.Add(new LegacyAudioTarget(zone));
                    }
                }
            }

            return targets;
        }
    }
}
