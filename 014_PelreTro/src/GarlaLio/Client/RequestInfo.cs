/*
 * Pairs a camera item with the kind of request to run for it; both values are fixed at
 * construction.
 */
using CustomTransform.TransformTable;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using VideoOS.Platform.ConfigurationItems;

namespace GarlaLio.Client
{
    class RequestInfo
    {
        public RequestInfo(Item camera, RequestType requestType)
        {
            this.Camera = camera;
            this.RequestType = requestType;
        }

        public Item Camera { get; private set; }

        public RequestType RequestType { get; private set; }
    }
}
