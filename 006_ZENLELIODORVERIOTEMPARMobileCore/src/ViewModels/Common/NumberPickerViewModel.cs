/*
 * Generic picker state for subclasses that supply the list of (value, label) pairs. Value is the
 * single source of truth, and SelectedItem is derived from it by searching ItemsList. The list is
 * built lazily on first read and rebuilt by UpdateRange. Changing Value notifies both Value and
 * SelectedItem and raises ValueChanged.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Common
{
    public abstract class NumberPickerViewModel<T> : ViewModelBase where T : IComparable
    {
        private List<Tuple<T, string>> _itemsList;

        private T _value;

        protected abstract List<Tuple<T, string>> BuildItemsList();

        protected NumberPickerViewModel(T value, T defaultValue, T rangeStart, T rangeEnd, string symbol)
        {
            // Goes through the setter, which compares with the field's default. No handler can be
            // attached yet, so ValueChanged raised here reaches no one.
            Value = value;

            DefaultValue = defaultValue;

            RangeStartDefault = rangeStart;

            RangeStart = rangeStart;

            RangeEndDefault = rangeEnd;

            RangeEnd = rangeEnd;

            Symbol = symbol;
        }

        public event EventHandler ValueChanged;

        public T Value
        {
            get => _value;
            protected set
            {
                // Uses CompareTo, so an equal value raises no notifications or event. SelectedItem
                // is notified too because it is computed from Value.
                if (_value.CompareTo(value) != 0)
                {
                    _value = value;
                    RaisePropertyChanged("Value");
                    RaisePropertyChanged("SelectedItem");
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public T DefaultValue { get; }

        public T RangeStartDefault { get; }

        public T RangeStart { get; protected set; }

        public T RangeEndDefault { get; set; }

        public T RangeEnd { get; protected set; }

        public string Symbol { get; protected set; }

        public Tuple<T, string> SelectedItem
        {
            // Returns null when Value is not in the list, for example after UpdateRange drops it.
            get => ItemsList.FirstOrDefault(x => x.Item1.CompareTo(Value) == 0);
            set
            {
                if (value != null)
                {
                    Value = value.Item1;
                }
            }
        }

        public List<Tuple<T, string>> ItemsList
        {
            get
            {
                // Built on first read rather than in the constructor. BuildItemsList is virtual
                // and relies on the range and symbol properties being set.
                if (null == _itemsList)
                {
                    _itemsList = BuildItemsList();
                }

                return _itemsList;
            }
            set
            {
                _itemsList = value;
                RaisePropertyChanged("ItemsList");
            }
        }

        /// <summary>
        /// Value is kept as is. If it falls outside the new list, SelectedItem reads as null until
        /// a listed item is chosen.
        /// </summary>
        public void UpdateRange(T min, T max)
        {
            RangeStart = min;

            RangeEnd = max;

            _itemsList = BuildItemsList();

            RaisePropertyChanged("ItemsList");

            RaisePropertyChanged("SelectedItem");
        }
    }
}
