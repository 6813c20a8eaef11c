/*
 * Compiled Xamarin.Forms content view for editing a sensor, whose layout is built from its XAML
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Sensor;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Sensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorEditView : ContentView
    {
        #region Constructor 
        public SensorEditView()
        {
            // Builds the controls declared in the XAML, so it must run before any named element is
            // used.
            InitializeComponent();
        }
        #endregion

        #region proteced methode
        protected override void OnBindingContextChanged()
        {
            // The base call keeps the framework's own handling, including raising
            // BindingContextChanged.
            base.OnBindingContextChanged();

            if (BindingContext is SensorEditViewModel vm)
            {
            }
        }

        #endregion

    }
}
