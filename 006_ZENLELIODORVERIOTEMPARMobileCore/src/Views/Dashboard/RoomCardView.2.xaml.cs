using Autofac;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Work;
using Microcharts;
using Microcharts.Forms;
using SkiaSharp;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Common.Helpers;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Common.Resources;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Localization.Resources;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Dashboard;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Dashboard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomCardView : ContentView
    {
        /// <summary>
        /// Builds the card from its compiled XAML; all data arrives later through the binding
        /// context, so the constructor sets nothing from a view model.
        /// </summary>
        public RoomCardView()
        {
            this.InitializeComponent();
            // Subscribed after InitializeComponent so the handler sees named elements already
            // created when a binding context is assigned.
            this.BindingContextChanged += this.On_BindingContextChanged;
        }
    }
}
