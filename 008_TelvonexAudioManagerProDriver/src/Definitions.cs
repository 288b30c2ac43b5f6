/*
 * Holds the fixed identifiers and names the driver uses: the driver and product IDs, the hardware
 * naming, the public key setting, and the GUIDs of one metadata device and eight speaker devices.
 * The configuration manager builds its product information, setup field and device list from these
 * values, and the driver definition builds DriverInfo from them. Device IDs are these GUIDs turned
 * into strings, so changing a GUID gives that device a different ID.
 */
using VideoOS.Platform.DriverFramework.Definitions;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telvonex.AudioManagerProDriver
{
    /// <summary>
    /// Marks these strings as not meant for translation.
    /// </summary>
    [Localizable(false)]
    static class Definitions
    {
        /// <summary>
        /// Kept as a string and parsed with new Guid each time DriverInfo is built.
        /// </summary>
        public static readonly string DriverId = "3ca038b4-1e4c-4b65-bba3-616ae6c55535";
        public static readonly string DriverName = "TELVONEX Audio Manager Pro Driver";
        public static readonly string DriverFirmwareVersion = "1.0";

        public static readonly int DefaultPushToTalkHoldTimeMs = 80;
        public static readonly string Telvonex = "TELVONEX";
        /// <summary>
        /// The product reuses DriverName, so product and driver share one name; this is the single
        /// product that FetchProductInformation takes with First().
        /// </summary>
        public static readonly ProductDefinition Product = new ProductDefinition { Id = new Guid("ccfc0b1b-c023-4cde-8889-533681ee098c"), Name = DriverName };

        public static readonly Guid Hardware = new Guid("330f4bb8-ea15-4277-8e18-a178d5239999"); // must be different from Device & Metadata & Speaker & Reference GIDs
        public static readonly string HardwareName = "TELVONEX Audio Manager Pro server";
        public static readonly string Firmware = "TelvonexAudioManagerPro";

        /// <summary>
        /// One key shared by BuildHardwareSettings and BuildFields, so the hardware setting and its
        /// setup field refer to the same entry.
        /// </summary>
        public static readonly string PublicKeySettingKey = "PublicKey";
        public static readonly string PublicKeySettingDisplayName = "Public key";
        public static readonly Guid PublicKeyRefId = new Guid("cd92d20a-9aad-472b-80f6-c8706c425e06");

        public static readonly Guid Metadata1 = new Guid("be449452-62ad-4308-899b-c9d72c3ff5ee");
        public static readonly Guid MetadataStream1RefId = new Guid("5b22ca7c-f543-41a4-9994-10373ee313cc"); // must be different from Device & Metadata & Speaker GIDs


        // there are a maximum of 8 Tx (output) ports in AAMP
        public static readonly Guid Speaker1 = new Guid("63b2876b-d5c8-4e62-b423-f86cc0e18d2f");
        public static readonly Guid Speaker2 = new Guid("eddfea9c-947d-453a-bc6d-cc85ecf02b91");
        public static readonly Guid Speaker3 = new Guid("5cc933d3-c5b0-4e05-a5f2-bdbb71799deb");
        public static readonly Guid Speaker4 = new Guid("e4e3d139-9ab7-424a-908b-803b4a76e56a");
        public static readonly Guid Speaker5 = new Guid("5ff8f547-ad28-43bc-ae39-f3c95619a5cc");
        public static readonly Guid Speaker6 = new Guid("2495f4a0-35e0-41fd-9770-9557dcfedab9");
        public static readonly Guid Speaker7 = new Guid("f4db8448-1407-4aff-8538-f085e96f970c");
        public static readonly Guid Speaker8 = new Guid("7c1160a4-8810-454f-aef0-96babfe40082");
        /// <summary>
        /// Lists the eight speaker GUIDs in port order 1 to 8; BuildDevices names each speaker
        /// field directly rather than walking this list.
        /// </summary>
        public static readonly IEnumerable<Guid> Speakers = new List<Guid> { Speaker1, Speaker2, Speaker3, Speaker4, Speaker5, Speaker6, Speaker7, Speaker8 };
    }
}
