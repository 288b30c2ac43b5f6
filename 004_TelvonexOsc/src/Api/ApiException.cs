/*
 * Wraps text from a reply that could not be interpreted into an exception message prefixed with
 * "Corrupt JSON response: ".
 */
using System;
using System.ComponentModel;

namespace Telvonex.Osc.Api
{
    [Serializable]
    [Localizable(false)]
    public class ApiException : Exception
    {
        public ApiException(string jsonResponse)
            : base($"Corrupt JSON response: {jsonResponse}")
        {
        }
    }
}
