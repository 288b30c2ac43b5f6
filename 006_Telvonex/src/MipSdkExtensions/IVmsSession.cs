/*
 * Declares a disposable session contract that carries its login information.
 */
using System;

using Telvonex.MipSdkExtensions.Definitions;

namespace Telvonex.MipSdkExtensions {
    interface IVmsSession : IDisposable {
        LoginInfo LoginInfo { get; set; }
    }
}
