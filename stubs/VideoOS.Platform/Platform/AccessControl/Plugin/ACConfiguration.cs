// Stand-in for the VMS SDK (VideoOS.*): the configuration of an access-control system: its elements, the server element among them. See the README.
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.AccessControl.Elements;

namespace VideoOS.Platform.AccessControl.Plugin
{
    public class ACConfiguration
    {
        private ACConfiguration(DateTime createdUtc, List<ACElement> elements)
        {
            CreatedUtc = createdUtc;
            Elements = elements;
        }

        public DateTime CreatedUtc { get; }
        public List<ACElement> Elements { get; }
        public ACServer ACServer => Elements.OfType<ACServer>().FirstOrDefault();

        public static ACConfiguration CreateACConfiguration(DateTime createdUtc, IEnumerable<ACElement> elements)
        {
            return new ACConfiguration(createdUtc, elements.ToList());
        }
    }
}
