/*
 * Keeps a rolling window of up to 100 long samples and reports their mean as an offset and their
 * population standard deviation. Every wrapper method is serialised by one lock.
 */
using System.Collections.Generic;
using System.Linq;

namespace PelreTro.Client
{
    internal class TimeAdjuster : List<long>
    {
        private object criticalSection = new object();
        private const int size = 100;
        private int index;

        public double StdDev()
        {
            lock (criticalSection)
            {
                double result = 0;
                int count = this.Count();
                // Fewer than two samples give 0. For samples 2 and 4, the mean is 3, the squared
                // deviations sum to 2, and the result is sqrt(2 / 2) = 1.
                if (count > 1)
                {
                    //Compute the Average      
                    double avg = this.Average();

                    //Perform the Sum of (value-avg)_2_2      
                    double sum = this.Sum(d => ((d - avg) * (d - avg)));

                    //Put it all together      
                    result = System.Math.Sqrt(sum / count);
                }

                return result;
            }
        }

        public double GetOffset()
        {
            lock (criticalSection)
            {
                if (Count > 0)
                    return this.Average();
                else
                    return 0;
            }
        }

        public void ClearSafe()
        {
            lock (criticalSection)
            {
                Clear();
                index = 0;
            }
        }

        public void AddValue(long value)
        {
            lock (criticalSection)
            {
                if (Count < size)
                {
                    Add(value);
                    return;
                }
                else
                {
                    // Once the list is full, the 101st value replaces slot 0 and the 102nd slot 1,
                    // so each new value overwrites the oldest.
                    this[index++ % size] = value;
                }
            }
        }
    }
}
