/*
 * Builds the list of distance choices for a picker and tracks which one is selected. The
 * constructor fills the list with multiples of the step starting at 0 and preselects the entry
 * nearest the given value. Assigning a non-null SelectedItem updates the selection, notifies
 * bindings and then raises SelectedItemChanged.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Common
{
    public class DistancePickerViewModel : ObservableObject
    {
        private List<DistanceValue> _items;

        private DistanceValue _selectedItem;

        public DistancePickerViewModel(double value, double rangeStart, double rangeEnd, double inc)
        {
            _items = new List<DistanceValue>();
            // Rounded, so a quotient such as 6.9999999 for 0.7 / 0.1 still reaches rangeEnd.
            for (int i = 0; i <= Math.Round(rangeEnd / inc, 9); i++)
            {
                _items.Add(new DistanceValue(i * inc));
            }
            // Uses a tolerance instead of equality because i * inc is not exact. For example, 3 *
            // 0.1 gives 0.30000000000000004, which still matches 0.3. If nothing lies within
            // 0.001, the selection starts as null.
            _selectedItem = _items.FirstOrDefault(x => Math.Abs(x.Value - value) < 0.001);
        }

        public List<DistanceValue> Items
        {
            get => _items;
            set
            {
                _items = value;
                RaisePropertyChanged("Items");
            }
        }

        public DistanceValue SelectedItem
        {
            get => _selectedItem;
            set
            {
                // A null assignment is dropped, so this setter can never clear the selection. It
                // can still be null if the constructor found no match.
                if (value == null)
                {
                    return;
                }


                _selectedItem = value;
                RaisePropertyChanged("SelectedItem");
                // Raised after the property notification, so handlers read the new SelectedItem.
                SelectedItemChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedItemChanged;

        public class DistanceValue
        {
            public DistanceValue(double meter)
            {
                Value = meter;
            }

            public double Value { get; }

            public string ValueWithUnit
            {
                get
                {
                    // Formats with one decimal in the current culture, so 2.5 becomes "2.5"
                    // followed by the meter symbol.
                    return $"{Value:F1} {ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Localization.Resx.Strings.unit_meter_symbol}";
                }
            }
        }
    }
}
