/*
 * Setup-flow view that scrolls its content back to the top, unanimated, whenever its page is
 * selected; deselection completes immediately with no work.
 */
using System;
using System.Threading.Tasks;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Setup
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class SetupBleActivationView : Xamarin.Forms.ContentView, ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Setup.IPageSelectionAware
    {
        public SetupBleActivationView()
        {
            InitializeComponent();
        }
        public async Task OnPageSelectedAsync()
        {
            await this.ScrollView.ScrollToAsync(0, 0, false);
            return;
        }
        public Task OnPageDeselectedAsync()
        {
            // Returns an already-finished task, so callers awaiting deselection continue at once.
            return Task.CompletedTask;
        }
    }
}
