using System;
using System.Collections.Generic;

namespace RALREVAN
{
    /// <summary>
    /// Both ends are inclusive for overlap tests.
    /// </summary>
    public struct Range<T>
    {
        public Range(T min, T max)
        {
            Min = min;
            Max = max;
        }

        public T Min { get; set; }

        public T Max { get; set; }


        // Note if we have a mix of [Inclusive..Exclusive)
        // For floats this is not a concern,
        // but for ints, we might decide to handle the below differently.
        public bool DoesOverlapWithRange(Range<T> otherRange)
        {
            // Ranges that only touch, such as 0..5 and 5..10, count as overlapping.
            if(Comparer<T>.Default.Compare(Max, otherRange.Min) >= 0 &&
               Comparer<T>.Default.Compare(otherRange.Max, Min) >= 0)
            {
                return true;
            }

            return false;
        }
    }
}
