/*
 * Shows a sensor's battery level by resizing a box. Setting BatteryLevel, directly or through a
 * binding, runs a static change handler that turns the level into the height of the _boxView
 * element.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Dashboard.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorBatteryStatusView : ContentView
    {
        public static readonly BindableProperty BatteryLevelProperty = BindableProperty.Create(nameof(BatteryLevel), typeof(uint), typeof(SensorBatteryStatusView), default(uint), propertyChanged: OnBatteryLevelPropertyChanged);

        public SensorBatteryStatusView()
        {
            InitializeComponent();
        }

        public uint BatteryLevel
        {
            get => (uint)GetValue(BatteryLevelProperty);
            set => SetValue(BatteryLevelProperty, value);
        }

        static void OnBatteryLevelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            double height;
            if (newValue is uint rssi && bindable is SensorBatteryStatusView control)
            {
                // The height drops by 1 for every 10 levels and is clamped at zero, so 30 gives 10
                // - 3 = 7, and 100 or more gives 0.
                height = Math.Max(0d, 10d - (rssi / 10d));
                control._boxView.HeightRequest = height;
            }
        }


    }
}
