/*
 * Shared constants: a fixed Guid for the top node and the name it shows.
 */
using System;

namespace PlatformSamples
{
    [System.ComponentModel.Localizable(false)]
    public class Common
    {
        public Common()
        {}

        public static Guid SampleTopNode = new Guid("2E97A474-123D-4F36-B454-92E1F27BA7DF");
        public static string SampleNodeName = "Contoso Optimizer";
    }
}
