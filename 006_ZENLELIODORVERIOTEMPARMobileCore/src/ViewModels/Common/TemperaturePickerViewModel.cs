/*
 * Temperature picker that stores whole degrees Celsius and can show them in Celsius or Fahrenheit.
 * The visible list is the overlap of the fixed constructor range and a dynamic range set by
 * UpdateRange, listed descending. The chosen unit is not stored in the items themselves. The Items
 * and SelectedItem getters stamp DisplayUnit onto each TemperatureValue when read. The selection
 * is tracked by Celsius value and resolved against whichever list is current.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Common;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Common
{
    public class TemperaturePickerViewModel : ObservableObject
    {
        /// <summary>
        /// Outer bounds fixed at construction; the dynamic range can only narrow within them.
        /// </summary>
        private readonly int _rangeEnd;

        private readonly int _rangeStart;

        private TemperatureUnit _displayUnit;

        private int _rangeEndDyn;

        private int _rangeStartDyn;

        private TemperatureValue _value;

        private List<TemperatureValue> _values;

        public TemperaturePickerViewModel(int value, int rangeStart, int rangeEnd)
        {
            _rangeStart = rangeStart;
            _rangeStartDyn = rangeStart;
            _rangeEnd = rangeEnd;
            _rangeEndDyn = rangeEnd;
            _displayUnit = TemperatureUnit.Celsius;
            _values = CreateValueList(_rangeStart, _rangeStartDyn, _rangeEnd, _rangeEndDyn);
            if (_values != null)
            {
                // Exact Celsius match; a value outside the range leaves the selection null.
                _value = _values.FirstOrDefault(x => x.ValueC == value);
            }
        }

        public TemperatureUnit DisplayUnit
        {
            get => _displayUnit;
            set
            {
                if (_displayUnit == value)
                {
                    return;
                }

                _displayUnit = value;
                // Makes a new list instance with the same TemperatureValue objects, so Items
                // returns a different reference than before the unit change.
                _values = new List<TemperatureValue>(_values);
                RaisePropertyChanged("Items");
                RaisePropertyChanged("SelectedItem");
            }
        }

        public TemperatureValue SelectedItem
        {
            get
            {
                if (_value != null)
                {
                    // Looks up the selection again by Celsius value because UpdateRange replaces
                    // the objects. If the selected temperature has left the range, _value becomes
                    // null and stays null until a new selection is set.
                    _value = _values.FirstOrDefault(x => x.ValueC == _value.ValueC);
                    if (_value != null)
                    {
                        _value.DisplayUnit = DisplayUnit;
                    }
                }

                return _value;
            }
            set
            {
                TemperatureValue selected = value;
                if (value != null)
                {
                    // Swaps the incoming object for the list's own instance with the same Celsius
                    // value. A null value or a value missing from the list changes nothing.
                    selected = _values?.FirstOrDefault(x => x.ValueC == value.ValueC);
                }

                if (selected != null)
                {
                    _value = selected;
                    RaisePropertyChanged("SelectedItem");
                    SelectedItemChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public IList<TemperatureValue> Items
        {
            get
            {
                if (_values != null)
                {
                    // Reading Items is what applies DisplayUnit to every entry, so labels follow
                    // the unit only after this getter runs.
                    foreach (TemperatureValue valueCelsius in _values)
                    {
                        valueCelsius.DisplayUnit = DisplayUnit;
                    }
                }

                return _values;
            }
        }

        public event EventHandler SelectedItemChanged;

        public void SetValue(double celsius)
        {
            // Matches against whole degrees within 0.001. For example, 21.0 selects 21, while 21.5
            // matches nothing and leaves the selection unchanged.
            TemperatureValue entry = _values.FirstOrDefault(x => Math.Abs(x.ValueC - celsius) < 0.001);
            if (null != entry)
            {
                SelectedItem = entry;
            }
        }

        public void UpdateRange(int rangeStart, int rangeEnd)
        {
            // Skips the rebuild and the notifications when the range is unchanged.
            if (_rangeStartDyn == rangeStart && _rangeEndDyn == rangeEnd)
            {
                return;
            }

            _rangeStartDyn = rangeStart;
            _rangeEndDyn = rangeEnd;
            _values = CreateValueList(_rangeStart, _rangeStartDyn, _rangeEnd, _rangeEndDyn);
            RaisePropertyChanged("Items");
            RaisePropertyChanged("SelectedItem");
        }

        private List<TemperatureValue> CreateValueList(int rangeStart, int rangeStartDyn, int rangeEnd, int rangeEndDyn)
        {
            var list = new List<TemperatureValue>();
            // With bounds 5 to 30 and dynamic range 10 to 40, the list is 30 down to 10. If start
            // exceeds end, the list is empty.
            int start = Math.Max(rangeStart, rangeStartDyn);
            int end = Math.Min(rangeEnd, rangeEndDyn);
            for (int i = start; i <= end; i++)
            {
                list.Add(new TemperatureValue(i));
            }

            list.Reverse();
            return list;
        }

        public class TemperatureValue
        {
            public TemperatureValue(int celsius)
            {
                ValueC = celsius;
                // Rounds the converted value half away from zero, so 69.5 becomes 70 and -0.5
                // becomes -1.
                ValueF = (int)Math.Round(TemperatureUtils.CelsiusToFahrenheit(celsius), 0, MidpointRounding.AwayFromZero);
                DisplayUnit = TemperatureUnit.Celsius;
            }

            public TemperatureUnit DisplayUnit { get; set; }

            public string ValueWithUnit
            {
                get
                {
                    var value = string.Empty;
                    // Returns an empty string for a unit other than Celsius or Fahrenheit.
                    if (DisplayUnit == TemperatureUnit.Celsius)
                    {
                        value = ValueWithUnitC;
                    }
                    else if (TemperatureUnit.Fahrenheit == DisplayUnit)
                    {
                        value = ValueWithUnitF;
                    }

                    return value;
                }
            }

            public int ValueC { get; }

            public string ValueWithUnitC
            {
                get
                {
                    return $"{ValueC} {ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Localization.Resx.Strings.unit_celsius_symbol}";
                }
            }

            public int ValueF { get; }

            public string ValueWithUnitF
            {
                get
                {
                    return $"{ValueF} {ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Localization.Resx.Strings.unit_fahrenheit_symbol}";
                }
            }
        }
    }
}
