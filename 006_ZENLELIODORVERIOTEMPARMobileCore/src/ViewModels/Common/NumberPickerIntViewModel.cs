/*
 * Integer picker that lists every whole number in its range, highest first, each labelled with the
 * symbol.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Common
{
    public class NumberPickerIntViewModel : NumberPickerViewModel<int>
    {
        public NumberPickerIntViewModel(int value, int defaultValue, int rangeStart, int rangeEnd, string symbol)
            : base(value, defaultValue, rangeStart, rangeEnd, symbol)
        {
        }

        /// <summary>
        /// Selects only a value present in the current list. Any other value leaves the selection
        /// and Value untouched.
        /// </summary>
        public void SetValue(int humidity)
        {
            Tuple<int, string> entry = ItemsList.FirstOrDefault(x => x.Item1 == humidity);
            if (null != entry)
            {
                SelectedItem = entry;
            }
        }

        protected override List<Tuple<int, string>> BuildItemsList()
        {
            var list = new List<Tuple<int, string>>();
   
            // Clamps to the overlap of the current and constructor ranges, so UpdateRange can
            // narrow the list but never widen it past the original bounds.
            int start = Math.Max(RangeStart, RangeStartDefault);

            int end = Math.Min(RangeEnd, RangeEndDefault);

            for (int i = start; i <= end; i++)
            {
                list.Add(new Tuple<int, string>(i, $"{i} {Symbol}"));
            }

            // Reversed so the list runs descending, for example 32, 31, 30 for a range of 30 to
            // 32.
            list.Reverse();
            return list;
        }
    }
}
