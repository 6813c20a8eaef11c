using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Styles {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZenlelioButtonStyles : ResourceDictionary {

        /// <summary>
        /// Loads the XAML; merged ZenlelioColors must resolve before styles' StaticResource
        /// lookups.
        /// </summary>
        public ZenlelioButtonStyles() {
            InitializeComponent();
        }
    }
}
