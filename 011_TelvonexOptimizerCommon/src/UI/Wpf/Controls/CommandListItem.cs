/*
 * Pairs a display name with a command, both fixed at construction; neither argument is checked for
 * null.
 */
using System.Windows.Input;

namespace Telvonex.OptimizerCommon.UI.Wpf.Controls
{
    public class CommandListItem
    {
        public CommandListItem(string name, ICommand command)
        {
            Name = name;
            Command = command;
        }

        public string Name { get; }
        public ICommand Command { get; }
    }
}
