/*
 * Event-style callback that returns a platform Device instead of void.
 */
using System;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Util
{
    public delegate Device DeviceDetailsEventHandler(object sender, EventArgs e);
}
