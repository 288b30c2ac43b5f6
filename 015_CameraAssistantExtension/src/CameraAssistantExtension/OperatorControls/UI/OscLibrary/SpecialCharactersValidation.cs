/*
 * Field validator that rejects input containing a double quote anywhere, returning the
 * NoQuotations resource text; other input gets an empty message.
 */
using CameraAssistantExtension.Properties;
using System.Text.RegularExpressions;

namespace CameraAssistantExtension.OperatorControls.UI.OscLibrary
{
    public class SpecialCharactersValidation : IFieldValidation
    {
        public bool Validate(string input, out string message)
        {
            var regex = new Regex("\"");
            var valid = !regex.IsMatch(input);
            message = valid ? string.Empty : Resources.NoQuotations;
            return valid;
        }
    }
}
