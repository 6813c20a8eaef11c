/*
 * Binding converter that passes a bool through and maps null or any non-bool to false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Converter
{
    public class NullableBooleanConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = false;
            // A boxed bool? with a value boxes as a plain bool and matches here, while a null one
            // falls through to false.
            if(value is bool boolValue)
            {
                result = boolValue;
            }
            return result;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
