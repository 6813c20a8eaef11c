using System.Collections.Generic;
using System.Linq;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Common.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The last count elements in their order; all of them when there are fewer.
        /// </summary>
        public static IEnumerable<T> TakeLast<T>(this IEnumerable<T> source, int count)
        {
            var list = source as IList<T> ?? source.ToList();
            return list.Skip(System.Math.Max(0, list.Count - count));
        }
    }
}
