/*
 * Page that sets white status-bar text, shows either a summary or an edit frame depending on
 * view-model flags, and passes the page's appearing and disappearing events on to the bound view
 * model's async hooks.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Controls;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Room
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomConfigurationView : ViewModelContentPage<ViewModels.Room.RoomConfigurationViewModel>
    {
        public RoomConfigurationView()
        {
            StatusBarStyle = StatusBarStyle.WhiteText;
            InitializeComponent();

            
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Bindings are attached only for this view-model type. The string paths are looked up
            // by name at runtime, so renaming either property breaks visibility without a compile
            // error.
            if (BindingContext is ViewModels.Room.RoomConfigurationViewModel)
            {
                RoomSummaryViewFrame.SetBinding(VisualElement.IsVisibleProperty, "ShowSummaryView");
                RoomEditViewFrame.SetBinding(VisualElement.IsVisibleProperty, "ShowEditView");
            }

        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if (BindingContext is ViewModels.ViewModel viewModel)
            {
                // Because the method is async void, the framework continues as soon as the hook
                // first awaits.
                await viewModel.OnViewAppearingAsync();
            }
        }

        protected async override void OnDisappearing()
        {
            base.OnDisappearing();

            if (BindingContext is ViewModels.ViewModel viewModel)
            {
                await viewModel.OnViewDisappearingAsync();
            }
        }
    }
}
