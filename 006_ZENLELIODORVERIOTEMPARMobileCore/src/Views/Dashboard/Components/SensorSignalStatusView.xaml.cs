/*
 * Draws a three-bar signal strength indicator from an RSSI value. Setting Rssi runs a static
 * change handler that decides how many bars, from _signalBar1 through _signalBar3, get ColorHex1.
 * The bars are filled from the first one, and the rest are set to ColorHex2.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Dashboard.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorSignalStatusView : ContentView
    {
        /// <summary>
        /// The value starts at -100, and the handler runs only when the value changes, so the bars
        /// keep their XAML colours until a different value is set.
        /// </summary>
        public static readonly BindableProperty RssiProperty = BindableProperty.Create(nameof(Rssi), typeof(int), typeof(SensorSignalStatusView), -100, propertyChanged: OnRssiPropertyChanged);

        static readonly Color ColorHex1 = Color.FromHex("#616F7A");
        static readonly Color ColorHex2 = Color.FromHex("#E0E3E6");

        public SensorSignalStatusView()
        {
            InitializeComponent();
        }

        public int Rssi
        {
            get => (int)GetValue(RssiProperty);
            set => SetValue(RssiProperty, value);
        }

        static void OnRssiPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            int rssi;
            if (newValue is int _rssi && bindable is SensorSignalStatusView control)
            {
                rssi = _rssi;
                // Readings below -100 light no bars, and so does 0. For example, -100 itself falls
                // through to one bar, -70 gives two, and -65 or any higher value except 0 gives
                // all three.
                if (rssi < -100 || rssi == 0)
                {
                    control._signalBar1.Color = ColorHex2;
                    control._signalBar2.Color = ColorHex2;
                    control._signalBar3.Color = ColorHex2;
                }
                else if (rssi < -85)
                {
                    control._signalBar1.Color = ColorHex1;
                    control._signalBar2.Color = ColorHex2;
                    control._signalBar3.Color = ColorHex2;
                }
                else if (rssi < -65)
                {
                    control._signalBar1.Color = ColorHex1;
                    control._signalBar2.Color = ColorHex1;
                    control._signalBar3.Color = ColorHex2;
                }
                else
                {
                    control._signalBar1.Color = ColorHex1;
                    control._signalBar2.Color = ColorHex1;
                    control._signalBar3.Color = ColorHex1;
                }
            }
        }
    }
}
