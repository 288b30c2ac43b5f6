using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig;
using Xunit;

namespace Telvonex.Tests.Library
{
    /// <summary>
    /// The stores keep one object per id in the VMS configuration (the stand-in's item store).
    /// </summary>
    [Collection(LibrarySite.Collection)]
    public class StoreTests
    {
        private static readonly Guid AudioEdgeStoreId = new Guid("10492181-BEF0-498C-99C6-D22B1E8BE9BF");

        public StoreTests()
        {
            LibrarySite.Load();
        }

        [DataContract]
        public class Note
        {
            [DataMember]
            public string Text { get; set; }
        }

        [Fact]
        public void ASavedObjectIsLoadedByAnotherStoreOfTheSameIdOnly()
        {
            var id = Guid.NewGuid();
            var store = new MilestoneItemStoreService<Note>(id);
            Assert.False(store.Exists);

            store.Save(new Note { Text = "first" });
            store.Save(new Note { Text = "second" });

            var sameId = new MilestoneItemStoreService<Note>(id, refreshDbOnLoad: true);
            Assert.True(sameId.Exists);
            Assert.Equal("second", sameId.Load().Text);
            Assert.Null(new MilestoneItemStoreService<Note>(Guid.NewGuid()).Load().Text);
        }

        [Fact]
        public void AudioEdgeZonesAndCameraLinksSurviveSaveAndLoad()
        {
            var service = new AudioEdgeConfigurationService();
            service.ResetAudioEdgeConfiguration();
            var lobby = new AudioEdgeZone("zone-1", "Lobby", false, Guid.NewGuid());
            var yard = new AudioEdgeZone("zone-2", "Yard", true, Guid.NewGuid());

            service.UpdateZoneList(new List<AudioEdgeZone> { lobby, yard });
            service.AddCameraToZone(lobby, "camera-1");
            service.AddCameraToZone(yard, "camera-1");
            service.RemoveCameraFromZone(yard, "camera-1");

            IAudioEdgeConfigurationService reread = new AudioEdgeConfigurationService();
            Assert.True(reread.Exists);
            Assert.True(reread.GetLegacyAudioEdgeMode());
            Assert.Equal(new[] { "Lobby", "Yard" }, reread.GetAllZones().Select(z => z.Name));
            Assert.Equal(new[] { "camera-1" }, reread.GetCamerasForZone(lobby));
            Assert.Equal(new[] { "Lobby" }, reread.GetZonesForCamera("camera-1").Select(z => z.Name));
        }

        [Fact]
        public void AConfigurationOfANewerMajorVersionIsRefused()
        {
            var newer = new AudioEdgeConfiguration();
            typeof(AudioEdgeConfiguration).GetProperty(nameof(AudioEdgeConfiguration.Version)).SetValue(newer, new Version(2, 0));
            new MilestoneItemStoreService<AudioEdgeConfiguration>(AudioEdgeStoreId).Save(newer);

            try
            {
                Assert.Throws<Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig.IncompatibleVersionException>(() => new AudioEdgeConfigurationService().GetAllZones());
            }
            finally
            {
                new AudioEdgeConfigurationService().ResetAudioEdgeConfiguration();
            }
        }
    }
}
