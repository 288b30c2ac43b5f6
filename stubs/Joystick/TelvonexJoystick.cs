// Stand-in for the joystick library: one joystick shared by the application. It reads the Linux joystick
// device (/dev/input/js0, or the path in TELVONEX_JOYSTICK) when there is one: axes 0, 1 and 2 are x, y
// and z, each change raises JoystickMove. Without a device it raises nothing. See the README.
using System;
using System.IO;
using System.Threading;

namespace Telvonex.OptimizerCommon.Joystick
{
    public static class TelvonexJoystick
    {
        private static readonly object sync = new object();
        private static Thread reader;
        private static FileStream device;

        public static event EventHandler<JoystickEventArgs> JoystickMove;

        /// <summary>The window the joystick is read for (the library takes focus from it).</summary>
        public static object Window { get; private set; }

        private static string DevicePath => Environment.GetEnvironmentVariable("TELVONEX_JOYSTICK") ?? "/dev/input/js0";

        public static bool IsDeviceAttached()
        {
            return File.Exists(DevicePath);
        }

        public static void JoystickStart(object window)
        {
            lock (sync)
            {
                Window = window;
                if (reader != null || !IsDeviceAttached())
                {
                    return;
                }
                try
                {
                    device = new FileStream(DevicePath, FileMode.Open, FileAccess.Read);
                }
                catch (Exception)
                {
                    return;
                }
                reader = new Thread(Read) { IsBackground = true, Name = "Joystick" };
                reader.Start(device);
            }
        }

        public static void JoystickStop()
        {
            lock (sync)
            {
                device?.Dispose();
                device = null;
                reader = null;
            }
        }

        /// <summary>Linux joystick events: 8 bytes (time, value, type, number); type 2 is an axis.</summary>
        private static void Read(object stream)
        {
            var input = (FileStream)stream;
            var state = new JoystickState();
            var buffer = new byte[8];
            try
            {
                while (input.Read(buffer, 0, 8) == 8)
                {
                    if ((buffer[6] & 0x7F) != 2 || buffer[7] > 2)
                    {
                        continue;
                    }
                    var value = BitConverter.ToInt16(buffer, 4) / 32767.0;
                    var moved = new JoystickState { X = state.X, Y = state.Y, Z = state.Z };
                    if (buffer[7] == 0) moved.X = value;
                    if (buffer[7] == 1) moved.Y = value;
                    if (buffer[7] == 2) moved.Z = value;
                    state = moved;
                    JoystickMove?.Invoke(null, new JoystickEventArgs(moved));
                }
            }
            catch (Exception)
            {
                // The device was closed (JoystickStop) or unplugged.
            }
        }
    }
}
