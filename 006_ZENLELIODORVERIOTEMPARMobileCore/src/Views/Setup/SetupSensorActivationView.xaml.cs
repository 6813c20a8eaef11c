/*
 * A setup view that returns its scroll area to the top each time its page is selected and does
 * nothing when the page is deselected.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Navigation;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Setup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetupSensorActivationView : ContentView, IPageSelectionAware
    {
        public SetupSensorActivationView()
        {
            InitializeComponent();
        }

        public async Task OnPageSelectedAsync()
        {
            // Passing false jumps without animation.
            await ScrollView.ScrollToAsync(0, 0, false);
        }

        public Task OnPageDeselectedAsync()
        {
            // Nothing to undo, so it returns an already completed task.
            return Task.CompletedTask;
        }
    }
}
