/*
 * Binding converter that rounds a double to a number of decimal places, one unless an int
 * parameter is given.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Converter
{
    public class DecimalPlaceConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object result = value;
            // Floats, decimals and strings fail this test and pass through unrounded.
            if(value is double dblValue)
            {
                int decimalPlaces = 1;
                // A XAML ConverterParameter arrives as the string "2", not an int, so it keeps the
                // default of 1.
                if(parameter is int intParam)
                {
                    decimalPlaces = intParam;
                }
                // Math.Round uses banker's rounding: 2.25 with one place gives 2.2, and 3.14159
                // gives 3.1; a digit count outside 0 to 15 throws.
                result = System.Math.Round(dblValue, decimalPlaces);
            }
            return result;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
