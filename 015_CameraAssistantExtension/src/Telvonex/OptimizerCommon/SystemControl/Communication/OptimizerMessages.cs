using System.Collections.Generic;
using System.ComponentModel;

namespace Telvonex.OptimizerCommon.SystemControl.Communication
{
    /// <summary>
    /// Static class containing the shared communication messages between Optimizers and Client Plugins.
    /// </summary>
    [Localizable(false)]
    public static class OptimizerMessages
    {
        #region Get online machines, modules and events

        //Response message containing Camera Assistant module info
        public static readonly string HelloRequest = "Optimizer.Hello.v1";
        /// <summary>
        /// Versioned ids let old and new peers coexist; changing a string breaks discovery with
        /// deployed peers.
        /// </summary>
        public static readonly string HelloRequestV2 = "Optimizer.Hello.v2";
        public static readonly string HelloResponse = "Optimizer.HelloResponse.v1";
        public static readonly string HelloResponseV2 = "Optimizer.HelloResponse.v2";

        #endregion

        #region General live feed messages

        public static readonly string DewarpLiveStarted = "MineNo.Dewarp.LiveStarted";

        #endregion

        #region Video object query

        public static readonly string VideoObjectQuery = "Optimizer.VideoObjectQuery.v1";

        #endregion

        #region LP List management

        /// <summary>
        /// Both versions of this command are kept so that peers of either version can be reached.
        /// </summary>
        public static readonly string OpenListManagerCommand = "Optimizer.OpenLpListManager.v1"; // Open the LP List manager in the Smart client. Just fire and forget
        public static readonly string OpenListManagerCommandV2 = "Optimizer.OpenLpListManager.v2"; // Open the LP List manager in the Smart client. Just fire and forget
        #endregion

        #region Secure Entry

        public static readonly string SecureEntryAuth = "Optimizer.SecureEntryAuth.v1";
        public static readonly string DeviceDiscovery = "Optimizer.DeviceDiscovery.v1";

        #endregion
    }
}
