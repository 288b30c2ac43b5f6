using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Actions
{
    /// <summary>
    /// Parameters keep their devices as FQIDs, which the data contract serializer cannot write;
    /// they are stored as the FQID's XML text and read back from it.
    /// </summary>
    internal static class FqidListSerializer
    {
        public static List<string> ToXml(List<FQID> fqids)
        {
            return fqids?.Where(f => f != null).Select(f => f.ToXmlNode().OuterXml).ToList() ?? new List<string>();
        }

        public static List<FQID> FromXml(List<string> xmlList)
        {
            return xmlList?.Select(x => new FQID(x)).ToList() ?? new List<FQID>();
        }
    }
}
