/*
 * Static helpers that build a tree from the flat target list of an audio site and flatten that
 * tree into zone records with full name paths for storage. They also group tree children by target
 * type for navigation and find hardware that uses the audio server driver. Tree building starts at
 * the first target of type "site".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioProConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService.Json;
using CameraAssistantExtension.Speaker.Pro.Models;
using CameraAssistantExtension.Speaker.Pro.ViewModels.ServerManagement;
using VideoOS.ConfigurationAPI;

namespace CameraAssistantExtension.Speaker.Pro.ViewModels
{
    internal static class ZoneHelper
    {
        public static NavTreeViewItemModel GetGroupNodeOfType(AudioProTreeViewItemModel siteTarget, AudioProTargetTypes type, string title)
        {
            var node = new NavTreeViewItemModel(title)
            {
                IsExpanded = true
            };
            // Children are cast to the audio tree item type and filtered by type; the group node
            // starts expanded.
            IEnumerable<AudioProTreeViewItemModel> nodeTargetsOfType = siteTarget.Children
                .Select(c => c as AudioProTreeViewItemModel)
                .Where(c => c.Type == type);

            node.Children.AddRange(nodeTargetsOfType);

            return node;
        }

        public static AudioProTargetModel GetPopulatedAudioProSiteTarget(List<TargetDto> targets, string siteName)
        {
            // The root takes this target's id, flag and type but is named by siteName.
            TargetDto site = targets.FirstOrDefault(t => t.Type == "site");

            var targetModel = new AudioProTargetModel(
                id: site.Id,
                name: siteName,
                enabled: site.Enabled,
                type: site.Type,
                children: new List<AudioProTargetModel>());

            // Every destination becomes a direct child of the site without children of its own;
            // then the site's own children are added with their full subtrees.
            AddChildTargets(targetModel, targets.Where(t => t.Type.Equals("destination")).Select(d => d.Id).ToList(), targets, doRecursivePopulation: false);
            AddChildTargets(targetModel, site.Children, targets, doRecursivePopulation: true);

            return targetModel;
        }

        public static void AddChildTargets(AudioProTargetModel incomingTarget, List<string> incomingTargetChildIds, List<TargetDto> targets, bool doRecursivePopulation)
        {
            // Children are added in the order of the targets list, not of the id list.
            IEnumerable<TargetDto> children = targets.Where(ct => incomingTargetChildIds.Contains(ct.Id));
            foreach (TargetDto child in children)
            {
                var targetModel = new AudioProTargetModel(id: child.Id,
                                                          name: child.NiceName,
                                                          enabled: child.Enabled,
                                                          type: child.Type,
                                                          children: new List<AudioProTargetModel>());

                incomingTarget.Children.Add(targetModel);

                if (doRecursivePopulation)
                {
                    AddChildTargets(targetModel, child.Children, targets, doRecursivePopulation);
                }
            }
        }

        public static List<AudioProZone> CreateZoneListForStore(AudioProTargetModel audioProZone, Guid siteId)
        {
            var zoneTempList = new List<AudioProZone>();
            foreach (AudioProTargetModel childZone in audioProZone.Children)
            {
                zoneTempList.Add(new AudioProZone(childZone.Id, new List<string> { childZone.Name }, siteId));
                // Paths from the recursive call already start with the child's name. e.g. root "S"
                // with child "A" that holds "B": the call for A yields B as [A, B], this level
                // collects A as [A] and B as [A, B], and the loop below prefixes S, giving [S, A]
                // and [S, A, B]. The root itself gets no record.
                zoneTempList.AddRange(CreateZoneListForStore(childZone, siteId));
            }

            var zoneList = new List<AudioProZone>();
            foreach (AudioProZone childZone in zoneTempList)
            {
                // Each path is the root's name followed by the child's path, so paths run from the
                // root name down to the zone's own name.
                zoneList.Add(new AudioProZone(childZone.Id, new List<string>(new[] { audioProZone.Name }.Concat(childZone.Path)), childZone.SiteId));
            }

            return zoneList;
        }

        public static IEnumerable<ConfigurationItem> GetAampHardwareItems()
        {
            IConfigApiUtilityService configApiUtilityService = new ConfigApiUtilityService();
            // Keeps hardware whose driver path property contains the lower-cased driver id;
            // hardware without that property is left out.
            return configApiUtilityService.GetHardwareItems(null)
                .Where(hw => ConfigApiHelper.TryGetProperty(hw, "HardwareDriverPath", out Property hdw) && hdw.Value.Contains(ServerManagementDefinitions.AampDriverId.ToLower()));
        }
    }
}
