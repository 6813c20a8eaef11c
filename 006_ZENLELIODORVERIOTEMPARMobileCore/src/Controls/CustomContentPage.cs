/*
 * Content page that carries a status bar style, which starts as Default.
 */
using Xamarin.Forms;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Controls
{
    public class CustomContentPage : ContentPage
    {
        public StatusBarStyle StatusBarStyle { get; set; } = StatusBarStyle.Default;
    }
}
