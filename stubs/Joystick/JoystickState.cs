// Stand-in for the joystick library: the position of the stick, each axis from -1 to 1. See the README.
namespace Telvonex.OptimizerCommon.Joystick
{
    public class JoystickState
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        /// <summary>The stick is off centre (x or y).</summary>
        public bool IsMoveDetected => X != 0 || Y != 0;

        /// <summary>The zoom axis (z) is off centre.</summary>
        public bool IsZoomDetected => Z != 0;
    }
}
