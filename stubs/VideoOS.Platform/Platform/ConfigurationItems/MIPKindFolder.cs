// Stand-in for the VMS SDK (VideoOS.*): the plug-in option sets stored on a server. See the README.
using System;

namespace VideoOS.Platform.ConfigurationItems
{
    public class MIPKindFolder
    {
        private readonly ServerId serverId;

        public MIPKindFolder(ServerId serverId)
        {
            this.serverId = serverId;
        }

        /// <summary>The options saved under the id (Configuration.SaveOptionsConfiguration); null when none.</summary>
        public MIPOptionProperties GetMipOptionProperties(Guid id)
        {
            var node = Configuration.Instance.GetOptionsConfiguration(id, false);
            return node == null ? null : new MIPOptionProperties { PropertiesXml = node.OuterXml };
        }
    }
}
