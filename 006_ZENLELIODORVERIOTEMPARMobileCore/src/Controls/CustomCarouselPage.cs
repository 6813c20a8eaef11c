/*
 * Declares a status bar appearance choice and a carousel page that carries one, which starts as
 * Default.
 */
using Xamarin.Forms;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Controls
{
    public enum StatusBarStyle
    {
        Default,
        DarkText,
        WhiteText,
        Hidden
    }

    public class CustomCarouselPage : CarouselPage
    {
        public StatusBarStyle StatusBarStyle { get; set; } = StatusBarStyle.Default;
    }
}
