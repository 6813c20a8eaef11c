using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.MarkupExtensions
{
    [ContentProperty(nameof(Source))]
    public class SvgImageResourceExtension : IMarkupExtension
    {
        private static readonly string ImageResourcePrefix = "resource://ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Resources.Img";

        public string Source
        {
            get; set;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            string result = null;

            if (!String.IsNullOrEmpty(Source))
            {
                // "logo" becomes the prefix plus ".logo.svg"; ".svg" is appended even when Source
                // already ends with it.
                result = ImageResourcePrefix + "." + Source + ".svg";
            }

            return result;
        }
    }
}
