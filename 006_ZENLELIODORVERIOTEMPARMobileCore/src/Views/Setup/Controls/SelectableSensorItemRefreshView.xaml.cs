/*
 * Code-behind for a Grid-based control whose XAML markup is compiled at build time; its
 * constructor just loads that markup.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Setup;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Setup.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectableSensorItemRefreshView : Grid
    {
        public SelectableSensorItemRefreshView()
        {
            // Builds the child elements declared in the XAML; without this call the Grid stays
            // empty.
            InitializeComponent();
        }
    }
}
