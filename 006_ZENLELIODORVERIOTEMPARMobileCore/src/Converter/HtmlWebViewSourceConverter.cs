/*
 * Binding converter that wraps an HTML string in a new HtmlWebViewSource for a WebView on each
 * call.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Converter
{
    public class HtmlWebViewSourceConverter: IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            HtmlWebViewSource htmlSource = new HtmlWebViewSource();

            // Non-string input still yields a source, but with no HTML set.
            if (value is string html)
            {
                htmlSource.Html = html;
            }
            // Only on Android is BaseUrl set, to an empty string; other platforms leave it unset.
            if(Device.RuntimePlatform == "Android") {
                htmlSource.BaseUrl = string.Empty;
            }

            return htmlSource;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
