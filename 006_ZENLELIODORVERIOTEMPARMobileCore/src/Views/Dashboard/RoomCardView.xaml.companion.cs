using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Dashboard
{
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class RoomCardView : global::Xamarin.Forms.ContentView
    {
        public RoomCardView()
        {
            // Builds the compiled layout; named elements stay null until this call returns.
            InitializeComponent();
        }
    }
}
