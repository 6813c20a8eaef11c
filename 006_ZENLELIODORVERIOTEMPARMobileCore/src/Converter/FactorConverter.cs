/*
 * Binding converter that multiplies a numeric value by a factor given as the converter parameter
 * and returns the product cut to an int.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Converter
{
    public class FactorConverter : IValueConverter
    {
        /// <inheritdoc />
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
			object result = value;
			// A null value or null parameter returns the value unchanged.
			if (value != null && parameter != null)
            {
				try
                {
					// Only the value's commas become dots, so "2,5" parses as 2.5; the parameter
					// is parsed as-is with the invariant culture, so a fractional factor is
					// expected with a dot.
					string strvalue = value.ToString().Replace(',', '.');
					string strParam = parameter.ToString();

					double numval = double.Parse(strvalue, System.Globalization.CultureInfo.InvariantCulture);
					double numFactor = double.Parse(strParam, System.Globalization.CultureInfo.InvariantCulture);
					// Zero and negative values are returned unchanged as the original object.
					if (0.0 < numval)
					{
						// The cast truncates toward zero: "2,5" with parameter "10" gives 25, and
						// 1.99 times 1 gives 1.
						result = (int) (numval * numFactor);
					}
                }
                catch (Exception)
                {
                }
            }

            // If either parse fails, the exception is swallowed and the original value comes back.
            return result;
		}

        /// <inheritdoc />
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
