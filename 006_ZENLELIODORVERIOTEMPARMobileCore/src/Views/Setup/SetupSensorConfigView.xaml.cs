/*
 * Loads the compiled XAML layout, then gives its list a SensorRowDataTemplate for rendering each
 * item.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Setup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetupSensorConfigView : ContentView
    {
        public SetupSensorConfigView()
        {
            InitializeComponent();
            // This must come after InitializeComponent, which creates the XAML-named ListView.
            this.ListView.ItemTemplate = new Common.SensorRowDataTemplate();
        }
    }
}
