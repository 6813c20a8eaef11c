/*
 * Picker subclass that adds nothing; its constructor is empty.
 */
using Xamarin.Forms;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Controls
{
    public class CustomPicker : Picker
    {
        public CustomPicker()
        {
        }
    }
}
