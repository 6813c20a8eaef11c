/*
 * Grid-based view whose content is declared in its paired XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Setup.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectableSensorItemView : Grid
    {
        public SelectableSensorItemView()
        {
            // Builds the XAML-declared children; without this call the grid stays empty.
            InitializeComponent();
        }
    }
}
