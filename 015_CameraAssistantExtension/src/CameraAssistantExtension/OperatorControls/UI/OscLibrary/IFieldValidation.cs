/*
 * Validates input text, returning the outcome and a message through an out parameter.
 */
namespace CameraAssistantExtension.OperatorControls.UI.OscLibrary
{
    public interface IFieldValidation
    {
        bool Validate(string input, out string message);
    }
}
