/*
 * Field validator that rejects input consisting of just a question mark and returns the
 * InvalidPath resource text as its message.
 */
using System.Text.RegularExpressions;
using CameraAssistantExtension.Properties;

namespace CameraAssistantExtension.OperatorControls.UI.OscLibrary
{
    public class PathValidation : IFieldValidation
    {
        public bool Validate(string input, out string message)
        {
            // The pattern is anchored, so "a?b" and an empty string pass; .NET's $ also matches
            // before a final newline, so "?" followed by a newline fails too.
            var regex = new Regex(@"^\?$");
            var valid = !regex.IsMatch(input);
            message = valid ? string.Empty : Resources.InvalidPath;
            return valid;
        }
    }
}
