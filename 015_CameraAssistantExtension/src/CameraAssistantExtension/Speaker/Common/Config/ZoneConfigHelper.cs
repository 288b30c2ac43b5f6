using System.Collections.Generic;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;

namespace CameraAssistantExtension.Speaker.Common.Config
{
    /// <summary>
    /// Provide various zone related helper functions.
    /// </summary>
    public class ZoneConfigHelper
    {
        /// <summary>
        /// Get all AudioGroups that are seen as a parent of the given AudioGroup. This means that it
        /// will traverse the tree upward until it reaches a node that doesn't have any more parents.
        /// meaning this group is at the root. All of the encountered elements will be added to the
        /// list which is then returned at the end of the funciton.
        /// </summary>
        /// <param name="root">The AudioGroup that will be traversed to its root. The returned list starts with
        /// this AudioGroup, followed by its parents.</param>
        /// <param name="audioConfiguration">The audioConfiguration that contains the AudioGroups.</param>
        public static List<AudioGroup> GetAllParentAudioGroups(AudioGroup root, AudioConfiguration audioConfiguration)
        {
            // The list is seeded with the starting group, so the result always holds it first,
            // even when it has no parent.
            List<AudioGroup> parents = new List<AudioGroup>() { root };
            return GetAllParentAudioGroups(root, parents, audioConfiguration);
        }

        /// <summary>
        /// Get all AudioGroups that are seen as a parent of the given AudioGroup. This means that it
        /// will traverse the tree upward until it reaches a node that doesn't have any more parents.
        /// meaning this group is at the root. All of the encountered elements will be added to the
        /// list which is then returned at the end of the funciton.
        /// </summary>
        /// <param name="root">The AudioGroup that will be traversed to its root. Given the fact that the root is known this will
        /// only add AudioGroups starting with the parent of root.</param>
        /// <param name="parents">List to store all of the parents of root.</param>
        /// <param name="audioConfiguration">The audioConfiguration that contains the AudioGroups.</param>
        public static List<AudioGroup> GetAllParentAudioGroups(AudioGroup root,
            List<AudioGroup> parents, AudioConfiguration audioConfiguration)
        {
            // Walking stops at the first Parent key missing from FolderToAudioGroupMap. A parent
            // chain that loops back on itself would recurse without end.
            if (audioConfiguration.FolderToAudioGroupMap.ContainsKey(root.Parent))
            {
                AudioGroup parent = audioConfiguration.FolderToAudioGroupMap[root.Parent];
                parents.Add(parent);
                // Each level passes a fresh copy of the list, so the caller's list gets only the
                // first parent added; the full chain is the returned list.
                return GetAllParentAudioGroups(parent, new List<AudioGroup>(parents), audioConfiguration);
            }
            else return parents;
        }
    }
}
