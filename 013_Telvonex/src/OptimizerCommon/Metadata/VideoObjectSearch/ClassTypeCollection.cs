/*
 * Sums likelihoods per class type across repeated Add calls, then picks the highest total as the
 * best guess and formats a ranked percentage breakdown.
 */
using Telvonex.OptimizerCommon.Metadata.Analytics;
using Telvonex.OptimizerCommon.Util;
using System.Collections.Generic;
using System.Linq;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    class ClassTypeCollection
    {
        Dictionary<ClassType, double> classTypeMap = new Dictionary<ClassType, double>();
        /// <summary>
        /// Counts every Add call, so ToString shows each total divided by calls: adds of 0.8 and
        /// 0.6 to one type give 70%.
        /// </summary>
        private int classificationCount;

        public void Add(ClassType value, double likelihood)
        {
            if (!classTypeMap.ContainsKey(value))
            {
                classTypeMap[value] = 0;
            }
            classTypeMap[value] += likelihood;
            classificationCount++;
        }

        public bool Any()
        {
            return classTypeMap.Any();
        }

        public ClassType GetBestGuess()
        {
            // With no entries this returns default(ClassType).
            return classTypeMap.OrderByDescending(c => c.Value).FirstOrDefault().Key;
        }

        public override string ToString()
        {
            return string.Join(", ",
                classTypeMap.OrderByDescending(c => c.Value)
                .Select(c => string.Format("{0} ({1:0}%)", c.Key.GetDescription(), c.Value * 100 / classificationCount)));
        }
    }
}
