/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from XAML compiled at build
 * time; it adds no logic beyond building that layout.
 */
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Room;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Common;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Room
{
    /// <summary>
    /// A <see cref="RoomItemViewModel"/> summary of a room.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomSummaryView : ContentView
    {
        public RoomSummaryView()
        {
            // Builds the elements declared in the XAML; fields for named elements stay unset until
            // this call runs.
            InitializeComponent();
        }
    }
}
