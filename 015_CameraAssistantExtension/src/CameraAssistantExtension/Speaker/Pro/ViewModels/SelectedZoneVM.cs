/*
 * View model for one selected audio zone. It looks the zone up in the audio configuration store by
 * the tree item's id, exposes the zone's name and ancestor path, and hosts a camera association
 * view model. Add and delete requests from that child view model are written to the store for this
 * zone. The child's list is then reloaded from the store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioProConfig;
using CameraAssistantExtension.Speaker.Common.CameraAssociation;
using CameraAssistantExtension.Speaker.Pro.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace CameraAssistantExtension.Speaker.Pro.ViewModels
{
    internal class SelectedZoneVM : ObservableObject
    {
        private readonly IAudioProConfigurationService audioProConfigService;
        private readonly AudioProZone storedZone;

        public SelectedZoneVM()
        {
        }

        public SelectedZoneVM(AudioProTreeViewItemModel audioProItem)
        {
            AudioProItem = audioProItem;
            audioProConfigService = new AudioProConfigurationService();
            // Matched by the tree item's Id; Name and PathToZone both read from this stored zone.
            storedZone = audioProConfigService.Zones.FirstOrDefault(z => z.Id.Equals(audioProItem.Id));

            IList<string> cameraIds = audioProConfigService.GetCameraIdsForZone(storedZone);
            CameraAssociationVM = new CameraAssociationVM(cameraIds);

            CameraAssociationVM.AddRequest += CameraAssociationVM_AddRequest;
            CameraAssociationVM.DeleteRequest += CameraAssociationVM_DeleteRequest;
        }

        public CameraAssociationVM CameraAssociationVM { get; }
        public AudioProTreeViewItemModel AudioProItem { get; }
        public string Name => storedZone.Name;
        /// <summary>
        /// Drops the first and last path entries and joins the rest, e.g. ["Site", "Floor 1",
        /// "Hall", "Zone A"] gives "Floor 1 / Hall"; a two-entry path gives an empty string.
        /// </summary>
        public string PathToZone => string.Join(" / ", storedZone.Path.GetRange(1, storedZone.Path.Count - 2));

        private void CameraAssociationVM_AddRequest(object sender, IEnumerable<Guid> e)
        {
            foreach (Guid camId in e)
            {
                audioProConfigService.AddCameraToZone(storedZone, camId.ToString());
            }

            // The list is rebuilt from what the store returns after the changes, not from the
            // requested ids.
            CameraAssociationVM.RefreshList(audioProConfigService.GetCameraIdsForZone(storedZone));
        }

        private void CameraAssociationVM_DeleteRequest(object sender, IEnumerable<Guid> e)
        {
            foreach (Guid camId in e)
            {
                audioProConfigService.RemoveCameraFromZone(storedZone, camId.ToString());
            }

            CameraAssociationVM.RefreshList(audioProConfigService.GetCameraIdsForZone(storedZone));
        }
    }
}
