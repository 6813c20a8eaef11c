/*
 * Binding converter that shows the item count of a bound ICollection as text.
 */
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Converter
{
    public class CollectionCountToStringConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string labelText = "0";
            // Null, or a value that is only IEnumerable and not ICollection, keeps the "0"
            // default.
            if(value is ICollection collection)
            {
                // A collection of 3 items gives "3".
                labelText = string.Format($"{collection.Count}");
            }
            return labelText;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
