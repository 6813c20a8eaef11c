using System;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Extensions
{
    /// <summary>
    /// Extensions for Double?
    /// </summary>
    public static class DoubleExtensions
    {
        /// <summary>
        /// Compares two nullable double for equality.
        /// </summary>
        /// <remarks>Double may differ sometimes in the 16. digit, so the comparison is based on a tenth of a degree</remarks>
        /// <param name="dbl"></param>
        /// <param name="other"></param>
        /// <returns>True, if equal</returns>
        public static bool IsEqual(this double? dbl, double? other)
        {
            bool result = false;

            if (dbl.HasValue && other.HasValue)
            {
                // Values less than 0.1 apart count as equal. For example, 21.0 and 21.09 are
                // equal, but 21.0 and 21.2 are not.
                result = (Math.Abs(dbl.Value - other.Value) < 0.1);
            }
            else if(!dbl.HasValue && !other.HasValue)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Let's a nullable double value match to its predefined limits from either below or above.
        /// </summary>
        /// <param name="dbl"></param>
        /// <param name="min">Minimum Limit</param>
        /// <param name="max">Maximum Limit</param>
        /// <returns></returns>
        public static double? ToLimits(this double? dbl, double min, double max)
        {
            double? result = dbl;

            // Null passes through unchanged. For example, 35 with limits 0 and 30 becomes 30, and
            // -2 becomes 0.
            if(dbl.HasValue)
            {
                if(dbl.Value < min)
                {
                    result = min;
                }
                // Max is checked last, so it wins if min exceeds max: min 10, max 5 and value 7
                // give 5.
                if (max < dbl.Value)
                {
                    result = max;
                }
            }

            return result;
        }
    }
}
