using System;
using System.ComponentModel.DataAnnotations;

namespace CameraAssistantExtension.Common.Util
{
    /// <summary>
    /// Validates that a form value is a host name or an IP address (empty values are left to
    /// [Required]).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal class HostNameValidationAttribute : ValidationAttribute
    {
        public override bool IsValid(object value)
        {
            var host = value as string;
            return string.IsNullOrEmpty(host) || Uri.CheckHostName(host.Trim()) != UriHostNameType.Unknown;
        }
    }
}
