// Stand-in for the joystick library: one change of the stick. See the README.
using System;

namespace Telvonex.OptimizerCommon.Joystick
{
    public class JoystickEventArgs : EventArgs
    {
        public JoystickEventArgs(JoystickState state)
        {
            State = state;
        }

        public JoystickState State { get; }
    }
}
