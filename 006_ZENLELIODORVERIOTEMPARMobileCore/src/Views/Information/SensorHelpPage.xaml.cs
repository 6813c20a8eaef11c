/*
 * Code-behind for a compiled XAML page whose base class is typed to SensorHelpViewModel.
 */
using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Information
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorHelpPage : ViewModelContentPage<ViewModels.Information.SensorHelpViewModel>
    {
        public SensorHelpPage()
        {
            // Builds the controls declared in this page's XAML markup.
            InitializeComponent();
        }
    }
}
