/*
 * Field validator that rejects null or empty input with a resource message; whitespace such as a
 * single space passes and yields an empty message.
 */
using Props = CameraAssistantExtension.Properties;

namespace CameraAssistantExtension.OperatorControls.UI.OscLibrary
{
    public class NonEmptyValidation: IFieldValidation
    {
        public bool Validate(string input, out string message)
        {
            bool validation = !string.IsNullOrEmpty(input);
            message = validation ? string.Empty : Props.Resources.FieldValidationNotEmpty;
            return validation;
        }
    }
}
