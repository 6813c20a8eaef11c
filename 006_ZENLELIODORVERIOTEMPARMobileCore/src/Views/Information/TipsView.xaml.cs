/*
 * Compiled-XAML page bound to TipsViewModel that picks dark status bar text and then builds its
 * XAML-defined content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Controls;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Information;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Information.Controls;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Information
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TipsView : ViewModelContentPage<TipsViewModel>
    {
        public TipsView()
        {
            // Set before InitializeComponent, so the style is already in place when the XAML
            // content is created.
            StatusBarStyle = StatusBarStyle.DarkText;

            InitializeComponent();
	    }
    }
}
