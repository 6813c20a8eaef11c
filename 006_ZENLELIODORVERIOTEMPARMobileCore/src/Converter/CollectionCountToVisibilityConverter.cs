/*
 * Binding converter that gives true only when the bound ICollection has at least one item.
 */
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Converter
{
    public class CollectionCountToVisibilityConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isVisible = false;
            // Null or any value that is not an ICollection yields false.
            if(value is ICollection collection)
            {
                isVisible = 0 < collection.Count;
            }
            return isVisible;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
