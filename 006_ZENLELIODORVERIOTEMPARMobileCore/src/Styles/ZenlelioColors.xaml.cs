/*
 * Code-behind for a resource dictionary compiled from XAML, whose entries load when it is
 * constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZenlelioColors : ResourceDictionary
    {
        public ZenlelioColors()
        {
            // Without this call the dictionary holds none of its XAML-declared resources.
            InitializeComponent();
        }
    }
}
