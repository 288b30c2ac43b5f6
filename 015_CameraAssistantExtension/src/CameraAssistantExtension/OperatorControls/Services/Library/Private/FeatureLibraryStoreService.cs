using System;
using System.Collections.Generic;
using System.ComponentModel;
using Telvonex.OptimizerCommon.Persistence;

namespace CameraAssistantExtension.OperatorControls.Services.Library.Private
{
    /// <summary>
    /// Keeps the feature library in the VMS's shared options store, so every administrator sees
    /// the same library. A library never saved loads as an empty one, and the loaded list can grow
    /// (the serializer reads an interface-typed list back as a fixed-size array).
    /// </summary>
    [Localizable(false)]
    internal class FeatureLibraryStoreService : MilestoneObjectStoreService<FeatureLibrary>
    {
        public FeatureLibraryStoreService()
            : base(new Guid("6B0C3E52-92F1-4D0C-9A57-2F1E8D4C7A10"), userPrivate: false, name: nameof(FeatureLibrary))
        {
        }

        public override FeatureLibrary Load()
        {
            var library = base.Load();
            library.Features = new List<LibraryFeature>(library.Features ?? new List<LibraryFeature>());
            return library;
        }
    }
}
