/*
 * Raised when a JSON body cannot be turned into a parameter template.
 */
using System;

namespace CameraAssistantExtension.OperatorControls.Services
{
    [Serializable]
    public class JsonTemplateException : Exception
    {
        public JsonTemplateException(string message) : base(message)
        {
        }
    }
}
