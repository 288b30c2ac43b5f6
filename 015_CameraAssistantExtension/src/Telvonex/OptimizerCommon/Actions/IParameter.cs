namespace Telvonex.OptimizerCommon.Actions
{
    /// <summary>
    /// The settings of an action preset; each action type that needs a preset has its own
    /// parameter class (ActionTypeDefinition.ParameterType), created with its parameterless
    /// constructor.
    /// </summary>
    public interface IParameter
    {
    }
}
