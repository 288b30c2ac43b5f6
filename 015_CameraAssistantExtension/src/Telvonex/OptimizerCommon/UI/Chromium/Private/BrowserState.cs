/*
 * Browser load states; Initialized is zero, so it is the default.
 */
namespace Telvonex.OptimizerCommon.UI.Chromium.Private
{
   internal enum BrowserState
   {
      Initialized = 0,
      Loading,
      Loaded,
      Aborted,
      Error
   }
}
