/*
 * Slider subclass with no added members or behavior.
 */
using Xamarin.Forms;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Controls
{
    public class CustomSlider : Slider
    {
    }
}
