using System;

namespace PelreTro.Client.Forms
{
    /// <summary>
    /// One calibration step: which way the horizon is tilted (pitch up/down, roll left/right).
    /// </summary>
    public class CalibrationArgs : EventArgs
    {
        public CalibrationArgs(int pitch, int roll)
        {
            Pitch = pitch;
            Roll = roll;
        }

        public int Pitch { get; }

        public int Roll { get; }
    }
}
