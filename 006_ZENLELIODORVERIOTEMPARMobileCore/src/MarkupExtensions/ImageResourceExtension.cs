/*
 * Loads PNG or JPG images embedded in this assembly by a short name, either as a XAML markup
 * extension or through ImageSourceByName.
 */
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.MarkupExtensions
{
    /// <summary>
    /// ContentProperty lets XAML pass the name positionally, as in {local:ImageResource icon_edit}.
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension
    {
        private static readonly string ImageResourcePrefix = "ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Resources.Img";

        public string Source
        {
            get; set;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            object result = null;

            if (Source != null)
            {
                TypeInfo typeInfo = typeof(ImageResourceExtension).GetTypeInfo();

                // The class is declared inside a namespace, so this check passes every time.
                if (typeInfo.Namespace != null)
                {
                    var assembly = typeInfo.Assembly;
                    // "icon_edit" becomes the prefix plus ".icon_edit", and then ".png" is added
                    // below.
                    var imageName = ImageResourcePrefix + "." + Source;
                    // EndsWith here is case-sensitive, so "photo.JPG" still gets ".png" appended.
                    if(!Source.EndsWith(".png") &&
                        !Source.EndsWith(".jpg"))
                    {
                        imageName += ".png";
                    }

                    result = ImageSource.FromResource(imageName, assembly);
                }
            }

            // A null Source gives a null result.
            return result;
        }

        public static ImageSource ImageSourceByName(string imageName)
        {
            var source = new ImageResourceExtension() 
            { 
                Source = imageName 
            };
            // A null imageName yields null.
            return source.ProvideValue(null) as ImageSource;
        }
    }
}
