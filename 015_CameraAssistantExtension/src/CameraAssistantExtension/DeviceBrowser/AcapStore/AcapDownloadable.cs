/*
 * Holds one downloadable build of an ACAP package: its id, version, hash, the firmware range it
 * supports and the products it lists as compatible. Every property is read-only and set once in
 * the constructor.
 */
using System.Collections.Generic;
using CameraAssistantExtension.DeviceBrowser.AcapStore.Private;

namespace CameraAssistantExtension.DeviceBrowser.AcapStore
{
    internal class AcapDownloadable
    {
        /// <summary>
        /// The constructor keeps the given product list reference as passed, so later changes made
        /// through that list show through CompatibleProducts.
        /// </summary>
        public AcapDownloadable(int id, AcapVersion acapVersion, IList<Product> compatibleProducts, string hash, Firmware firmware)
        {
            Id                 = id;
            AcapVersion        = acapVersion;
            CompatibleProducts = compatibleProducts;
            Hash               = hash;
            Firmware           = firmware;
        }
        public int                  Id                 { get; }
        public AcapVersion          AcapVersion        { get; }
        public string               Hash               { get; }
        public Firmware             Firmware           { get; }
        public IList<Product>       CompatibleProducts { get; }
    }
}
