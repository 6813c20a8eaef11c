/*
 * Code-behind for a dashboard spacer view that only loads its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Dashboard.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParameterSpacerView : ContentView
    {
        public ParameterSpacerView()
        {
            InitializeComponent();
        }
    }
}
