/*
 * Declares an assembly-internal serializable exception that can be created only with a message
 * string.
 */
using System;

namespace CameraAssistantExtension.SystemOverview.SiteController
{
    [Serializable]
    internal class SitecontrollerIAMException : Exception
    {
        internal SitecontrollerIAMException(string message) :
            base(message)
        {
        }
    }
}
