using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.OptimizerCommon.Administration;
using CameraAssistantExtension.OperatorControls.Services.Library.Private;
using VideoOS.Platform;

namespace CameraAssistantExtension.OperatorControls.Services.Library
{
    internal class FeatureLibraryService : IFeatureLibraryService
    {
        private readonly FeatureLibraryStoreService storeService = new FeatureLibraryStoreService();

        public IList<LibraryFeature> GetFeatureLibrary()
        {
            var library = storeService.Load();
            // False sorts before true, so non-editable features come first, then all are sorted by
            // display name.
            library.Features = library.Features.OrderBy(f => f.Editable).ThenBy(f => f.Feature.NiceName).ToList();
            return library.Features;
        }

        /// <summary>
        /// A feature without a name gets a GUID name. Saving again with the same name replaces the
        /// entry instead of adding a duplicate.
        /// </summary>
        public LibraryFeature SaveFeature(LibraryFeature feature)
        {
            var model = storeService.Load();

            if (string.IsNullOrEmpty(feature.Feature.Name))
                feature.Feature.Name = Guid.NewGuid().ToString();

            var existingFeature = model.Features.FirstOrDefault(f => f.Feature.Name == feature.Feature.Name);

            if (existingFeature != null)
            {
                var index = model.Features.IndexOf(existingFeature);
                model.Features[index] = feature;
            }
            else
            {
                model.Features.Add(feature);
            }

            storeService.Save(model);

            return feature;
        }

        /// <summary>
        /// Deletes by name; an unknown name leaves the store untouched and unsaved.
        /// </summary>
        public void DeleteFeature(LibraryFeature feature)
        {
            var model = storeService.Load();

            var existingFeature = model.Features.FirstOrDefault(f => f.Feature.Name == feature.Feature.Name);

            if (existingFeature != null)
            {
                model.Features.Remove(existingFeature);
                storeService.Save(model);
            }
        }

        /// <summary>
        /// Servers at 2020 R2 or newer never need a restart. Any error other than the privilege
        /// fault is tracked and reported as no restart.
        /// </summary>
        public bool RestartRequired()
        {
            if (XProtectVersionService.IsSameOrNewerServerVersion(XProtectVersions.Version2020R2))
                return false;

            try
            {
                var model = storeService.Load();

                if (model.RequiresRestart)
                {
                    // Try to write the file to see if XProtect Management Server is stopped
                    storeService.Save(model);

                    // No exceptions on Save means that the process has been stopped. Set flag to false
                    // and save for following calls to this method
                    model.RequiresRestart = false;
                    // A privilege fault here means the flag cannot be cleared, so the restart
                    // message keeps showing.
                    try
                    {
                        storeService.Save(model);
                    }
                    catch (ServerFaultMIPException)
                    {
                        // If this happens the logged in user has insufficient privilages to restart
                        // so this method should always return true in order to show the restart message
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("Failed to check if OSC manager requires restart", e);
            }

            return false;
        }
    }
}
