/*
 * Builds a room edit form in code and ties it to a RoomEditViewModel through the binding context.
 * Labels, the entry and the pickers are bound by property path. The three limit sliders bind only
 * their range, and each ValueChanged handler pushes the new value into the view model. Values flow
 * back to the sliders only in OnBindingContextChanged, which uses each limit or, if it is null,
 * its default.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Controls;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Converter;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Room;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Room
{
    /// <summary>
    /// Single room edit view.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomEditView : ContentView
    {
        #region Fields

        /// <summary>
        /// Value has no binding, so it is set in OnBindingContextChanged and read back only through
        /// the ValueChanged handlers.
        /// </summary>
        private Slider _sliderTemperatureGradient;
        private Slider _sliderTemperatureVelocityPerHour;
        private Slider _sliderTemperatureVelocityPerDay;

        #endregion

        #region Methods

        /// <summary>
        /// Builds the layout in code; the sliders are kept in fields because
        /// OnBindingContextChanged sets their values.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("DecimalPlaceConverter", new DecimalPlaceConverter());

            var stackLayout = new StackLayout { Orientation = StackOrientation.Vertical };

            stackLayout.Children.Add(CreateSectionLabel("LocRoomDescriptionLabel"));

            var entryRoomDescription = new CustomEntry();
            entryRoomDescription.SetBinding(Entry.PlaceholderProperty, "LocRoomDescriptionHint");
            entryRoomDescription.SetBinding(Entry.TextProperty, "RoomDescription", BindingMode.TwoWay);
            stackLayout.Children.Add(entryRoomDescription);

            stackLayout.Children.Add(CreateSectionLabel("LocRoomTemperatureUnitLabel"));

            var pickerTemperatureUnit = new CustomPicker();
            pickerTemperatureUnit.SetBinding(Picker.ItemsSourceProperty, "TemperatureUnits");
            pickerTemperatureUnit.SetBinding(Picker.SelectedItemProperty, "TemperatureUnit");
            stackLayout.Children.Add(pickerTemperatureUnit);

            stackLayout.Children.Add(CreateSectionLabel("LocTemperatureLabel"));
            stackLayout.Children.Add(CreateLimitPickerGrid(
                "LocMinTemperatureLabel", "TemperatureLimitMinPicker.Items", "TemperatureLimitMinPicker.SelectedItem",
                "LocMaxTemperatureLabel", "TemperatureLimitMaxPicker.Items", "TemperatureLimitMaxPicker.SelectedItem",
                "ValueWithUnit"));

            stackLayout.Children.Add(CreateSectionLabel("LocHumidityLabel"));
            stackLayout.Children.Add(CreateLimitPickerGrid(
                "LocMinHumidityLabel", "HumidityLimitMinPicker.ItemsList", "HumidityLimitMinPicker.SelectedItem",
                "LocMaxHumidityLabel", "HumidityLimitMaxPicker.ItemsList", "HumidityLimitMaxPicker.SelectedItem",
                "Item2"));

            stackLayout.Children.Add(CreateSectionLabel("LocUnitTemperatureGradientLabel"));
            _sliderTemperatureGradient = new Slider();
            stackLayout.Children.Add(CreateLimitSliderGrid(
                _sliderTemperatureGradient,
                "TemperatureGradientLimitRangeStart",
                "TemperatureGradientLimitRangeEnd",
                SliderTemperatureGradientOnValueChanged,
                "TemperatureGradientLimitDisplay",
                BindingMode.OneWay));

            stackLayout.Children.Add(CreateSectionLabel("LocUnitTemperatureVelocityPerHourLabel"));
            _sliderTemperatureVelocityPerHour = new Slider();
            stackLayout.Children.Add(CreateLimitSliderGrid(
                _sliderTemperatureVelocityPerHour,
                "TemperatureVelocityPerHourLimitRangeStart",
                "TemperatureVelocityPerHourLimitRangeEnd",
                SliderTemperatureVelocityPerHourOnValueChanged,
                "TemperatureVelocityPerHourLimitDisplay",
                BindingMode.TwoWay));

            stackLayout.Children.Add(CreateSectionLabel("LocUnitTemperatureVelocityPerDayLabel"));
            _sliderTemperatureVelocityPerDay = new Slider();
            stackLayout.Children.Add(CreateLimitSliderGrid(
                _sliderTemperatureVelocityPerDay,
                "TemperatureVelocityPerDayLimitRangeStart",
                "TemperatureVelocityPerDayLimitRangeEnd",
                SliderTemperatureVelocityPerDayOnValueChanged,
                "TemperatureVelocityPerDayLimitDisplay",
                BindingMode.TwoWay));

            Content = stackLayout;
        }

        /// <summary>
        /// The caption comes from the binding context, and the style lookup throws if no dictionary
        /// has that key.
        /// </summary>
        private Label CreateSectionLabel(string textPath)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, textPath);
            label.Style = GetStaticResource<Style>("ZenlelioLabelBodySmallGrey");
            return label;
        }

        /// <summary>
        /// Places the min and max pickers in two equal star columns with a fixed 8-unit gap column
        /// between them. Both share displayPath, such as ValueWithUnit or Item2.
        /// </summary>
        private static Grid CreateLimitPickerGrid(
            string minTitlePath, string minItemsPath, string minSelectedItemPath,
            string maxTitlePath, string maxItemsPath, string maxSelectedItemPath,
            string displayPath)
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            grid.Children.Add(CreateLimitPicker(0, minTitlePath, minItemsPath, minSelectedItemPath, displayPath));
            grid.Children.Add(CreateLimitPicker(2, maxTitlePath, maxItemsPath, maxSelectedItemPath, displayPath));

            return grid;
        }

        /// <summary>
        /// ItemDisplayBinding is evaluated against each item in the list, not against the view
        /// model.
        /// </summary>
        private static CustomPicker CreateLimitPicker(int column, string titlePath, string itemsPath, string selectedItemPath, string displayPath)
        {
            var picker = new CustomPicker();
            Grid.SetColumn(picker, column);
            picker.SetBinding(Picker.TitleProperty, titlePath);
            picker.SetBinding(Picker.ItemsSourceProperty, itemsPath);
            picker.SetBinding(Picker.SelectedItemProperty, selectedItemPath);
            picker.ItemDisplayBinding = new Binding(displayPath);
            return picker;
        }

        /// <summary>
        /// Splits the row 3:1 between the slider and a disabled entry that only shows displayPath.
        /// The caller chooses the entry's binding mode.
        /// </summary>
        private Grid CreateLimitSliderGrid(
            Slider slider,
            string rangeStartPath,
            string rangeEndPath,
            EventHandler<ValueChangedEventArgs> valueChangedHandler,
            string displayPath,
            BindingMode displayMode)
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            Grid.SetColumn(slider, 0);
            slider.SetBinding(Slider.MinimumProperty, rangeStartPath);
            slider.SetBinding(Slider.MaximumProperty, rangeEndPath);
            slider.ValueChanged += valueChangedHandler;
            grid.Children.Add(slider);

            var entry = new CustomEntry();
            Grid.SetColumn(entry, 1);
            entry.SetBinding(Entry.TextProperty, displayPath, displayMode);
            entry.HorizontalTextAlignment = TextAlignment.Center;
            entry.IsEnabled = false;
            entry.TextColor = GetStaticResource<Color>("ZenlelioColorGrey");
            entry.FontSize = GetPlatformFontSize();
            grid.Children.Add(entry);

            return grid;
        }

        /// <summary>
        /// Android gets 14 and iOS 17. Any other platform gets 0, the default of double.
        /// </summary>
        private static double GetPlatformFontSize()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return 14;
                case Device.iOS:
                    return 17;
                default:
                    return default(double);
            }
        }

        private T GetStaticResource<T>(string key)
        {
            // Checks the view's own dictionary first, which holds only the converter, and then the
            // application resources. A stored value of the wrong type makes the cast throw.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (T)value;
            }

            // TryGetValue also searches the nested merged dictionaries of the app's styles, which
            // the indexer does not.
            if (Application.Current.Resources.TryGetValue(key, out var applicationValue))
            {
                return (T)applicationValue;
            }

            // Reached when neither dictionary has the key, so construction of the view fails.
            throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
        }

        #endregion

        public RoomEditView()
	    {
	        // Creates the slider fields that OnBindingContextChanged dereferences.
	        InitializeComponent();
        }
        protected override void OnBindingContextChanged()
        {
            // The base call comes first so the new context reaches the child views. That way the
            // sliders' Minimum and Maximum hold the new range before Value is set, since Slider
            // clamps Value into that range.
            base.OnBindingContextChanged();

            // Any other context type leaves the sliders at their previous values.
            if (BindingContext is RoomEditViewModel vm)
            {
	            // If this changes the slider value, the handler writes it back. So a null limit
	            // with a default of 2 ends up stored as 2.
	            _sliderTemperatureGradient.Value = vm.TemperatureGradientLimit ?? vm.TemperatureGradientLimitDefault;
	            _sliderTemperatureVelocityPerHour.Value = vm.TemperatureVelocityPerHourLimit ?? vm.TemperatureVelocityPerHourLimitDefault;
	            _sliderTemperatureVelocityPerDay.Value = vm.TemperatureVelocityPerDayLimit ?? vm.TemperatureVelocityPerDayLimitDefault;
            }
        }
        private void SliderTemperatureGradientOnValueChanged(object sender, ValueChangedEventArgs e)
        {
	        // If the context is null or of another type, the new value is dropped.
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
	            // Same pattern as the other handlers, writing only the per-day limit.
	            vm.TemperatureVelocityPerDayLimit = e.NewValue;
	        }
        }
    }
}
