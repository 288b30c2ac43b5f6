/*
 * Converts between a device gain level and a 0 to 100 percentage, using the level's position in
 * the device's ordered list of allowed levels.
 */
using System;
using System.Collections.Generic;

namespace CameraAssistantExtension.Speaker.Common
{
    class OutputGain
    {
        public OutputGain(string db, IList<string> levelList)
        {
            DB = db;
            LevelList = levelList;
        }

        public string DB { get; private set; }
        public IList<string> LevelList { get; }

        public int Percentage
        {
            get
            {
                // Example: with five levels and DB at index 2, the result is 2 / 4 * 100 = 50; a
                // single-level list divides by 1 instead of 0.
                return Convert.ToInt32(((double)LevelList.IndexOf(DB) / (LevelList.Count == 1 ? 1 : LevelList.Count - 1)) * 100);
            }
            set
            {
                // Rounds to the nearest index, so values outside 0 to 100 index outside the list.
                int index = (int)Math.Round(value * 0.01 * (LevelList.Count - 1));
                DB = LevelList[index];
            }
        }
    }
}
