/*
 * Turns a boolean edit-mode flag into an embedded image by building an ImageResourceExtension and
 * calling its ProvideValue directly. True loads the resource named by EditIcon, "icon_save", and
 * false loads SaveIcon, "icon_edit". Null or any non-bool input gives a null image source.
 */
using System;
using System.Globalization;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.MarkupExtensions;
using Xamarin.Forms;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Converter
{
    public class EditModeIconConverter : IValueConverter
    {
        private static readonly string EditIcon = "icon_save";
        private static readonly string SaveIcon = "icon_edit";

        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ImageSource result = null;
            if(value is bool editMode)
            {
                if (editMode)
                {
                    ImageResourceExtension imageResource = new ImageResourceExtension
                    {
                        Source = EditIcon
                    };
                    // ProvideValue never reads its service provider, so null works here; the
                    // extension appends ".png" to the name.
                    result = imageResource.ProvideValue(null) as ImageSource;
                }
                else
                {
                    ImageResourceExtension imageResource = new ImageResourceExtension
                    {
                        Source = SaveIcon
                    };
                    result = imageResource.ProvideValue(null) as ImageSource;
                }
            }

            return result;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack returns the incoming value unchanged.
            return value;
        }
    }
}
