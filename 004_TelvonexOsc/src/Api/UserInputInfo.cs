using Telvonex.Osc.Data;

namespace Telvonex.Osc.Api
{
    /// <summary>
    /// What to show the user when a feature parameter needs a value.
    /// </summary>
    public class UserInputInfo
    {
        public UserInputInfo(string niceName, string info, Parameter parameter)
        {
            NiceName = niceName;
            Info = info;
            Parameter = parameter;
        }

        public string NiceName { get; }

        public string Info { get; }

        public Parameter Parameter { get; }
    }
}
