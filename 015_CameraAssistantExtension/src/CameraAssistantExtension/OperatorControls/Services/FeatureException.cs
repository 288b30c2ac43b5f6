/*
 * Serializable exception that carries only a message, passed straight to the base Exception.
 */
using System;

namespace CameraAssistantExtension.OperatorControls.Services
{
    [Serializable]
    public class FeatureException : Exception
    {
        public FeatureException(string message) : base(message)
        {
        }
    }
}
