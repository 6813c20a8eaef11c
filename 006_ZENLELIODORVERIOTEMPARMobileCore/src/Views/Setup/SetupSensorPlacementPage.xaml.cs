/*
 * Setup content view that, each time its page is selected, resets its scroll view to the top;
 * deselection needs no work.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Setup
{
    /// <summary>
    /// SetupSensorPlacementPage.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetupSensorPlacementPage : ContentView, IPageSelectionAware
    {
        public SetupSensorPlacementPage()
        {
            InitializeComponent();
        }

        /// <inheritdoc cref="IPageSelectionAware.OnPageSelectedAsync"/>
        public async Task OnPageSelectedAsync()
        {
            // No animation, so the page opens at the top instead of keeping the old scroll
            // position.
            await ScrollView.ScrollToAsync(0, 0, false);
        }

        /// <inheritdoc cref="IPageSelectionAware.OnPageDeselectedAsync"/>
        public Task OnPageDeselectedAsync()
        {
            return Task.CompletedTask;
        }
    }
}
