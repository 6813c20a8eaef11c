/*
 * Sensor list view that snaps its scroll position back to the top each time the hosting page
 * reports it selected; deselection needs no work.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Common;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Setup
{
    /// <summary>
    /// Sensor scan page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetupSensorScanPage : ContentView, IPageSelectionAware
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SetupSensorScanPage()
        {
            this.InitializeComponent();
            // Must follow InitializeComponent, which creates the ListView from XAML.
            this.ListView.ItemTemplate = new SensorRowDataTemplate();
        }

        /// <inheritdoc/>
        public async Task OnPageSelectedAsync()
        {
            // Passing false skips the scroll animation.
            await this.ScrollView.ScrollToAsync(0, 0, false);
        }

        /// <inheritdoc/>
        public Task OnPageDeselectedAsync() => Task.CompletedTask;
    }
}
