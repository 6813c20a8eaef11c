/*
 * Content view that resets its scroll view to the top whenever it is selected as a page, so it
 * never reopens partway down; deselecting it does nothing.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Setup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetupRoomConfigView : ContentView, IPageSelectionAware
    {
        public SetupRoomConfigView()
        {
            InitializeComponent();
        }

        public async Task OnPageSelectedAsync()
        {
            // Passing false skips the animation, so the jump happens at once.
            await this.ScrollView.ScrollToAsync(0, 0, false);
        }

        public Task OnPageDeselectedAsync()
        {
            return Task.CompletedTask;
        }
    }
}
