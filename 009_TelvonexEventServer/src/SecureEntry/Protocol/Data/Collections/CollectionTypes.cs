/*
 * String constants naming collections, such as card holders, door controllers, doors and
 * schedules, each a path below "mxp/".
 */
namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    internal class CollectionTypes
    {
        public const string Mock = "mxp/mockcollection";
        public const string CardHolder = "mxp/cardholders";
        public const string DoorController = "mxp/doorcontrollers";
        public const string Door = "mxp/doors";
        public const string System = "mxp/system";
        public const string Schedules = "mxp/schedules";
    }
}
