using Xamarin.Forms.Xaml;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Controls;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZenlelioSliderStyles
    {
		/// <summary>
		/// InitializeComponent merges ZenlelioColors first, so the StaticResource track colours
		/// resolve for both slider styles.
		/// </summary>
		public ZenlelioSliderStyles()
		{
			InitializeComponent();
		}
	}
}
