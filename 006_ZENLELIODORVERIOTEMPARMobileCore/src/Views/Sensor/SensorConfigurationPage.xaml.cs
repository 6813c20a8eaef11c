/*
 * Code-behind for the sensor configuration page, which loads the XAML layout and, when its binding
 * context is a SensorConfigurationViewModel, ties the visibility of the summary and edit frames to
 * that view model's flags.
 */
using GalaSoft.MvvmLight.Command;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Controls;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Navigation;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Sensor;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Sensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorConfigurationPage : ViewModelContentPage<SensorConfigurationViewModel>
    {
		public SensorConfigurationPage()
        {
            StatusBarStyle = StatusBarStyle.WhiteText;
			InitializeComponent();
		}

        /// <summary>
        /// called whenever the BindingContext changes
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // check if the bound object is the correct type
            if (this.BindingContext is SensorConfigurationViewModel)
            {
                // The string paths are resolved against the current context, so the bindings are
                // attached only for the expected view model type; any other context leaves the
                // frames' visibility untouched.
                SensorSummaryViewFrame.SetBinding(Grid.IsVisibleProperty, "ShowSummaryView");
                SensorEditViewFrame.SetBinding(Grid.IsVisibleProperty, "ShowEditView");
            }
        }
    }
}
