// Stand-in for the VMS SDK (VideoOS.*): what a connected hardware is (product, firmware, MAC address, serial number). See the README.
using System;

namespace VideoOS.Platform.DriverFramework.Definitions
{
    public class ProductInformation
    {
        public Guid ProductId { get; set; }
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string MacAddress { get; set; }
        public string FirmwareVersion { get; set; }
        public string Firmware { get; set; }
        public string HardwareName { get; set; }
        public string SerialNumber { get; set; }
    }
}
