/*
 * Manages a feature library: list features, save one and get the stored feature back, delete one,
 * and report whether a restart is required.
 */
using CameraAssistantExtension.OperatorControls.UI.OscLibrary;
using System.Collections.Generic;

namespace CameraAssistantExtension.OperatorControls.Services.Library
{
    internal interface IFeatureLibraryService
    {
        IList<LibraryFeature> GetFeatureLibrary();
        LibraryFeature SaveFeature(LibraryFeature feature);
        void DeleteFeature(LibraryFeature feature);
        bool RestartRequired();
    }
}
