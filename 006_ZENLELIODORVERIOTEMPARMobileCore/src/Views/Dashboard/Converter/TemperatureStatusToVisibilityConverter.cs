/*
 * Turns a bound RoomStatus into a bool that is true only when it equals the status named by the
 * converter parameter, so each element can show for one status.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Dashboard.Converter
{
    public class TemperatureStatusToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = false;

            if (value is RoomStatus status && parameter is string stringStatus)
            {
                // The parse ignores case; a non-RoomStatus value, a non-string parameter or an
                // unknown name leaves the result false.
                if (Enum.TryParse(stringStatus, true, out RoomStatus param))
                {
                    result = status == param;
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Passes the value back unchanged.
            return value;
        }
    }
}
