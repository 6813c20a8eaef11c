using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Room;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Room
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomEditView : ContentView
    {
        public RoomEditView()
	    {
	        InitializeComponent();
        }
        /// <summary>
        /// Sliders are set in code rather than bound, so they are refreshed each time a new view
        /// model arrives.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is RoomEditViewModel vm)
            {
	            // Assigning Value raises ValueChanged whenever it differs from the current value,
	            // so an unset limit can be written back to the view model as its default. Slider
	            // also clamps Value to its Minimum and Maximum.
	            _sliderTemperatureGradient.Value = vm.TemperatureGradientLimit ?? vm.TemperatureGradientLimitDefault;
	            _sliderTemperatureVelocityPerHour.Value = vm.TemperatureVelocityPerHourLimit ?? vm.TemperatureVelocityPerHourLimitDefault;
	            _sliderTemperatureVelocityPerDay.Value = vm.TemperatureVelocityPerDayLimit ?? vm.TemperatureVelocityPerDayLimitDefault;
            }
        }
        private void SliderTemperatureGradientOnValueChanged(object sender, ValueChangedEventArgs e)
        {
	        // A slider moved before a RoomEditViewModel is attached changes nothing.
	        if (BindingContext is RoomEditViewModel vm)
	        {
	            vm.TemperatureGradientLimit = e.NewValue;
	        }
        }
        private void SliderTemperatureVelocityPerHourOnValueChanged(object sender, ValueChangedEventArgs e)
        {
	        if (BindingContext is RoomEditViewModel vm)
	        {
	            vm.TemperatureVelocityPerHourLimit = e.NewValue;
	        }
        }
        private void SliderTemperatureVelocityPerDayOnValueChanged(object sender, ValueChangedEventArgs e)
        {
	        if (BindingContext is RoomEditViewModel vm)
	        {
	            vm.TemperatureVelocityPerDayLimit = e.NewValue;
	        }
        }
    }
}
