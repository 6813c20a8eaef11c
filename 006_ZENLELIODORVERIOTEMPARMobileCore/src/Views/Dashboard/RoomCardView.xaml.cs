using System;
using System.ComponentModel;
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
        private RoomItemViewModel _viewModel;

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

        /// <summary>
        /// A recycled cell gets new binding contexts, so the previous view model is left first.
        /// </summary>
        private void On_BindingContextChanged(object sender, EventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            }

            _viewModel = BindingContext as RoomItemViewModel;
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
            }
        }

        /// <summary>
        /// The update time line stays empty until the first log download, so the hosting cell is
        /// resized when it changes; the view model may raise this off the UI thread.
        /// </summary>
        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(RoomItemViewModel.UpdatedAtDisplay) && Parent is ViewCell cell)
            {
                Device.BeginInvokeOnMainThread(cell.ForceUpdateSize);
            }
        }
    }
}
