/*
 * Code-behind that lets a XAML-compiled resource dictionary be created with its declared entries.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZenlelioEntryStyles : ResourceDictionary
    {
        public ZenlelioEntryStyles()
        {
            // Runs in the constructor so the resources exist before any lookup against this
            // dictionary.
            InitializeComponent();
        }
    }
}
