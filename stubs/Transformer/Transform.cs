// Stand-in for the native dewarp engine (Transformer.Transform), which can't be had. It does no
// dewarping: each frame it is given is passed through, scaled to the output size, kept as the current
// image and drawn into the output window. Positions are kept as given; navigation (keys, mouse,
// joystick) moves a plain pan/tilt/field-of-view state and calibration a pitch/roll. See the README.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Transformer
{
    public delegate void StreamInfoHandler(int width, int height);

    public delegate void StreamResetHandler();

    public class Transform : IDisposable
    {
        private const double DefaultFieldOfView = 90;
        private readonly object sync = new object();
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private string position;
        private double effectLevel = 1.0, fieldOfView = DefaultFieldOfView, pan, tilt;
        private float pitch, roll;
        private bool calibrationMode, mouseDown;
        private int mouseX, mouseY, joystickSensitivity = 50;
        private IntPtr window;
        private int outputWidth, outputHeight, inputWidth, inputHeight;
        private byte[] output;
        private long framesRendered, framesAtMark, markMs;
        private double outputFramerate;

        public Transform(bool customTransform)
        {
            CustomTransform = customTransform;
        }

        public event StreamInfoHandler OnStreamInfoHandler;
        public event StreamResetHandler OnBeginStreamResetHandler;
        public event StreamResetHandler OnEndStreamResetHandler;

        public bool CustomTransform { get; }
        public string CameraModel { get; private set; } = string.Empty;
        public string CameraMount { get; private set; } = string.Empty;
        public string ViewMode { get; private set; } = "Normal";
        public bool OverviewMode { get; private set; }
        public bool WideMode { get; private set; }
        public bool EditViewTypes { get; private set; }
        public bool Running { get; private set; }
        public int TransformDataSize { get; private set; }
        public Rectangle ExcludeRect { get; private set; }
        public bool NoExcludeRectScaling { get; private set; }

        public void SetCameraModel(string model) => CameraModel = model ?? string.Empty;
        public void SetCameraMount(string mount) => CameraMount = mount ?? string.Empty;
        public void SetWideMode(bool wide) => WideMode = wide;
        public void SetOverviewMode(bool overview) => OverviewMode = overview;
        public void EditQuadPanoramaViewTypes(bool edit) => EditViewTypes = edit;
        public void IsCalibrationMode(bool calibration) => calibrationMode = calibration;
        public void SetJoystickSensitivity(int sensitivity) => joystickSensitivity = sensitivity;
        public void SetNoExcludeRectScaling(bool noScaling) => NoExcludeRectScaling = noScaling;
        public void SetExcludeRect(int left, int top, int right, int bottom) => ExcludeRect = Rectangle.FromLTRB(left, top, right, bottom);

        /// <summary>The calibrated transform table of a multi-sensor camera; zero size turns it off.</summary>
        public void SetTransformData(IntPtr data, int size) => TransformDataSize = data == IntPtr.Zero ? 0 : size;

        public void SetViewMode(string viewMode)
        {
            lock (sync)
            {
                ViewMode = viewMode ?? "Normal";
                position = null;
            }
        }

        /// <summary>"reset" goes back to the start view; any other text is the position to keep.</summary>
        public void SetDewarpPosition(string newPosition)
        {
            lock (sync)
            {
                if (newPosition == "reset" || string.IsNullOrEmpty(newPosition))
                {
                    effectLevel = 1.0;
                    fieldOfView = DefaultFieldOfView;
                    pan = tilt = 0;
                    position = null;
                    return;
                }
                var parts = newPosition.Split(';');
                if (ViewMode == "Normal" && parts.Length >= 4 && TryParse(parts, out var values))
                {
                    effectLevel = values[0];
                    fieldOfView = values[1];
                    pan = values[2];
                    tilt = values[3];
                    position = null;
                }
                else
                {
                    position = newPosition;
                }
            }
        }

        /// <summary>The position given last, or for the normal view "effect;field of view;pan;tilt;".</summary>
        public string GetPosition()
        {
            lock (sync)
            {
                return position ?? string.Format(CultureInfo.InvariantCulture, "{0:0.###};{1:0.###};{2:0.###};{3:0.###};", effectLevel, fieldOfView, pan, tilt);
            }
        }

        public void GetPitchRoll(ref float pitchValue, ref float rollValue)
        {
            lock (sync)
            {
                pitchValue = pitch;
                rollValue = roll;
            }
        }

        public void ResetHorizonCalibration()
        {
            lock (sync)
            {
                pitch = roll = 0;
            }
        }

        /// <summary>Windows virtual key codes: W/S/A/D and the arrows move, + and - zoom.</summary>
        public void SetKeyDown(int key)
        {
            lock (sync)
            {
                switch (key)
                {
                    case 0x57: case 0x26: if (calibrationMode) pitch += 1; else Move(0, 2); break;   // W, Up
                    case 0x53: case 0x28: if (calibrationMode) pitch -= 1; else Move(0, -2); break;  // S, Down
                    case 0x41: case 0x25: if (calibrationMode) roll -= 1; else Move(-2, 0); break;   // A, Left
                    case 0x44: case 0x27: if (calibrationMode) roll += 1; else Move(2, 0); break;    // D, Right
                    case 0x6B: Zoom(-5); break;                                                      // Add
                    case 0x6D: Zoom(5); break;                                                       // Subtract
                }
            }
        }

        public void SetMouseDown(int delta, int x, int y, int flags)
        {
            lock (sync)
            {
                mouseDown = true;
                mouseX = x;
                mouseY = y;
            }
        }

        /// <summary>Dragging moves the view by the distance, one output width being one field of view.</summary>
        public void SetMouseMove(int x, int y)
        {
            lock (sync)
            {
                if (mouseDown && outputWidth > 0)
                {
                    Move(-(x - mouseX) * fieldOfView / outputWidth, (y - mouseY) * fieldOfView / outputWidth);
                }
                mouseX = x;
                mouseY = y;
            }
        }

        public void SetMouseUp(int x, int y)
        {
            lock (sync)
            {
                mouseDown = false;
            }
        }

        public void SetMoveMouseWheel(int delta, int x, int y, int flags)
        {
            lock (sync)
            {
                Zoom(-delta / 120.0 * 5);
            }
        }

        /// <summary>A double click goes back to the widest view.</summary>
        public void SetMouseDoubleClick()
        {
            lock (sync)
            {
                fieldOfView = DefaultFieldOfView;
                position = null;
            }
        }

        /// <summary>Joystick axes from -1 to 1 (x pan, y tilt, z zoom), scaled by the sensitivity (0-100).</summary>
        public void SetJoystickMove(double x, double y, double z)
        {
            lock (sync)
            {
                var speed = 0.1 + joystickSensitivity / 20.0;
                Move(x * speed, -y * speed);
                Zoom(-z * speed);
            }
        }

        /// <summary>
        /// Starts (or restarts) rendering: frames of the input size go to the window at the output size,
        /// from the given position, pitch and roll.
        /// </summary>
        public bool Start(IntPtr outputWindow, int theInputWidth, int theInputHeight, int theOutputWidth, int theOutputHeight,
            long avgTimePerFrame, string startPosition, double startPitch, double startRoll, bool limitFps)
        {
            OnBeginStreamResetHandler?.Invoke();
            lock (sync)
            {
                window = outputWindow;
                inputWidth = theInputWidth;
                inputHeight = theInputHeight;
                outputWidth = theOutputWidth;
                outputHeight = theOutputHeight;
                output = null;
                pitch = (float)startPitch;
                roll = (float)startRoll;
                Running = true;
            }
            SetDewarpPosition(startPosition);
            OnEndStreamResetHandler?.Invoke();
            return true;
        }

        public void Stop()
        {
            lock (sync)
            {
                Running = false;
            }
        }

        /// <summary>
        /// Takes one BGR frame (24 bits a pixel, rows top down, stride bytes apart): scales it to the
        /// output size, keeps it as the current image and draws it into the window.
        /// </summary>
        public bool RenderFrame(IntPtr data, int stride, int width, int height)
        {
            if (data == IntPtr.Zero || width <= 0 || height <= 0)
            {
                return false;
            }
            var input = new byte[stride * height];
            Marshal.Copy(data, input, 0, input.Length);
            bool newSize;
            lock (sync)
            {
                if (!Running || outputWidth <= 0 || outputHeight <= 0)
                {
                    return false;
                }
                newSize = width != inputWidth || height != inputHeight;
                inputWidth = width;
                inputHeight = height;
                int outStride = Stride(outputWidth);
                output = new byte[outStride * outputHeight];
                for (int y = 0; y < outputHeight; y++)
                {
                    int sourceRow = (int)((long)y * height / outputHeight) * stride;
                    int targetRow = (outputHeight - 1 - y) * outStride;   // bottom-up, as a DIB
                    for (int x = 0; x < outputWidth; x++)
                    {
                        int source = sourceRow + (int)((long)x * width / outputWidth) * 3;
                        Buffer.BlockCopy(input, source, output, targetRow + x * 3, 3);
                    }
                }
                framesRendered++;
                long now = clock.ElapsedMilliseconds;
                if (now - markMs >= 1000)
                {
                    outputFramerate = (framesRendered - framesAtMark) * 1000.0 / (now - markMs);
                    framesAtMark = framesRendered;
                    markMs = now;
                }
            }
            if (newSize)
            {
                OnStreamInfoHandler?.Invoke(width, height);
            }
            Draw();
            return true;
        }

        /// <summary>
        /// Writes the current image as a DIB (a 40-byte header, then 24-bit rows bottom up) of the
        /// output size; false when there is none of that size yet.
        /// </summary>
        public bool GetCurrentImage(IntPtr buffer, int width, int height, int length)
        {
            lock (sync)
            {
                if (output == null || width != outputWidth || height != outputHeight || length < 40 + output.Length)
                {
                    return false;
                }
                var header = new byte[40];
                BitConverter.GetBytes(40).CopyTo(header, 0);
                BitConverter.GetBytes(width).CopyTo(header, 4);
                BitConverter.GetBytes(height).CopyTo(header, 8);
                BitConverter.GetBytes((short)1).CopyTo(header, 12);
                BitConverter.GetBytes((short)24).CopyTo(header, 14);
                BitConverter.GetBytes(output.Length).CopyTo(header, 20);
                Marshal.Copy(header, 0, buffer, header.Length);
                Marshal.Copy(output, 0, buffer + header.Length, output.Length);
                return true;
            }
        }

        public double GetOutputFramerate()
        {
            lock (sync)
            {
                return outputFramerate;
            }
        }

        public void Dispose()
        {
            Stop();
            lock (sync)
            {
                output = null;
            }
        }

        private void Draw()
        {
            if (window == IntPtr.Zero)
            {
                return;
            }
            try
            {
                using (var bitmap = CurrentBitmap())
                using (var graphics = Graphics.FromHwnd(window))
                {
                    if (bitmap != null)
                    {
                        graphics.DrawImage(bitmap, 0, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Transform stand-in could not draw into the window: " + ex.Message);
            }
        }

        private Bitmap CurrentBitmap()
        {
            lock (sync)
            {
                if (output == null)
                {
                    return null;
                }
                var bitmap = new Bitmap(outputWidth, outputHeight, PixelFormat.Format24bppRgb);
                var bits = bitmap.LockBits(new Rectangle(0, 0, outputWidth, outputHeight), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                int outStride = Stride(outputWidth);
                for (int y = 0; y < outputHeight; y++)
                {
                    Marshal.Copy(output, (outputHeight - 1 - y) * outStride, bits.Scan0 + y * bits.Stride, outputWidth * 3);
                }
                bitmap.UnlockBits(bits);
                return bitmap;
            }
        }

        private void Move(double panDegrees, double tiltDegrees)
        {
            position = null;
            pan = (pan + panDegrees + 540) % 360 - 180;
            tilt = Math.Max(-90, Math.Min(90, tilt + tiltDegrees));
        }

        private void Zoom(double degrees)
        {
            position = null;
            fieldOfView = Math.Max(10, Math.Min(180, fieldOfView + degrees));
        }

        private static int Stride(int width) => ((width * 24 + 31) & ~31) >> 3;

        private static bool TryParse(string[] parts, out double[] values)
        {
            values = new double[4];
            for (int i = 0; i < 4; i++)
            {
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
