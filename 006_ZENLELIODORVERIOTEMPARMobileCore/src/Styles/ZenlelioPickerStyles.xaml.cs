/*
 * Code-behind for the XAML-compiled picker styles; its constructor does nothing but load the
 * markup.
 */
using Xamarin.Forms.Xaml;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Controls;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZenlelioPickerStyles
    {
		public ZenlelioPickerStyles()
		{
			// Without this call, nothing declared in the XAML is loaded into the instance.
			InitializeComponent();
		}
	}
}
