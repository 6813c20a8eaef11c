using Xamarin.Forms;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Room
{
    public partial class RoomEditView : ContentView
    {
        /// <summary>
        /// Each control is added to the stack in call order, so the order of these calls is the
        /// on-screen order. All bindings resolve against the BindingContext inherited from the
        /// view.
        /// </summary>
        private void AddRoomSettings(StackLayout layout)
        {
            // Room description
            AddBoundLabel(layout, "LocRoomDescriptionLabel");

            var descriptionEntry = new Entry();
            descriptionEntry.SetBinding(Entry.PlaceholderProperty, "LocRoomDescriptionHint");
            // TwoWay so that typing writes the description back to RoomDescription.
            descriptionEntry.SetBinding(Entry.TextProperty, "RoomDescription", BindingMode.TwoWay);
            layout.Children.Add(descriptionEntry);

            // Temperature unit
            AddBoundLabel(layout, "LocRoomTemperatureUnitLabel");

            var temperatureUnitPicker = new Picker();
            temperatureUnitPicker.SetBinding(Picker.ItemsSourceProperty, "TemperatureUnits");
            // TwoWay so that a selection writes back to TemperatureUnit. The selected value only
            // shows when it is one of the TemperatureUnits items.
            temperatureUnitPicker.SetBinding(Picker.SelectedItemProperty, "TemperatureUnit", BindingMode.TwoWay);
            layout.Children.Add(temperatureUnitPicker);

            // Temperature limits
            AddBoundLabel(layout, "LocTemperatureLabel");

            AddBoundLabel(layout, "LocMinTemperatureLabel");
            // The paths go through a nested picker object on the binding context. If that object
            // is null, the binding yields no items and no selection.
            AddBoundPicker(layout, "TemperatureLimitMinPicker.Items", "TemperatureLimitMinPicker.SelectedItem");

            AddBoundLabel(layout, "LocMaxTemperatureLabel");
            AddBoundPicker(layout, "TemperatureLimitMaxPicker.Items", "TemperatureLimitMaxPicker.SelectedItem");

            // Humidity limits
            AddBoundLabel(layout, "LocHumidityLabel");

            AddBoundLabel(layout, "LocMinHumidityLabel");
            AddBoundPicker(layout, "HumidityLimitMinPicker.ItemsList", "HumidityLimitMinPicker.SelectedItem");

            AddBoundLabel(layout, "LocMaxHumidityLabel");
            AddBoundPicker(layout, "HumidityLimitMaxPicker.ItemsList", "HumidityLimitMaxPicker.SelectedItem");

            // Temperature gradient
            AddBoundLabel(layout, "LocUnitTemperatureGradientLabel");

            _sliderTemperatureGradient = new Slider();
            _sliderTemperatureGradient.SetBinding(Slider.MinimumProperty, "TemperatureGradientLimitRangeStart");
            _sliderTemperatureGradient.SetBinding(Slider.MaximumProperty, "TemperatureGradientLimitRangeEnd");
            layout.Children.Add(_sliderTemperatureGradient);

            // The label shows the gradient value text built by the binding context, not the
            // slider's own position.
            AddBoundLabel(layout, "TemperatureGradientLimitDisplay");

            // Temperature velocity per hour
            AddBoundLabel(layout, "LocUnitTemperatureVelocityPerHourLabel");

            _sliderTemperatureVelocityPerHour = new Slider();
            _sliderTemperatureVelocityPerHour.SetBinding(Slider.MinimumProperty, "TemperatureVelocityPerHourLimitRangeStart");
            layout.Children.Add(_sliderTemperatureVelocityPerHour);
        }

        /// <summary>
        /// Binds Text to a path rather than setting a fixed string, so localized captions come from
        /// the binding context.
        /// </summary>
        private static void AddBoundLabel(StackLayout layout, string textPath)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, textPath);
            layout.Children.Add(label);
        }

        /// <summary>
        /// Selection is TwoWay so that a user choice writes back through selectedItemPath.
        /// </summary>
        private static void AddBoundPicker(StackLayout layout, string itemsPath, string selectedItemPath)
        {
            var picker = new Picker();
            picker.SetBinding(Picker.ItemsSourceProperty, itemsPath);
            picker.SetBinding(Picker.SelectedItemProperty, selectedItemPath, BindingMode.TwoWay);
            layout.Children.Add(picker);
        }
    }
}
