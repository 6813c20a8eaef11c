using System.Diagnostics.CodeAnalysis;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Dashboard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Dashboard
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1600:ElementsMustBeDocumented", Justification = "Naming should be obvious.")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomCardView : ContentView
    {
        /// <summary>
        /// Layout, bindings and the tap command come from RoomCardView.xaml; the binding context is
        /// expected to be a RoomItemViewModel.
        /// </summary>
        public RoomCardView()
        {
            // Must run before anything touches named XAML elements.
            InitializeComponent();
        }
    }
}
