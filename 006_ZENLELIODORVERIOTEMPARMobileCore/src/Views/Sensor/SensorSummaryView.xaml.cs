/*
 * A content view whose only code loads its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Sensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorSummaryView : ContentView
    {
        public SensorSummaryView()
        {
            // Without this call the controls declared in the XAML are never created.
            InitializeComponent();
        }
    }
}
