/*
 * Code-behind for label styles declared in XAML, which is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Styles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ZenlelioLabelStyles
    {
		public ZenlelioLabelStyles()
		{
			// Builds the members declared in the companion XAML file.
			InitializeComponent();
		}
	}
}
