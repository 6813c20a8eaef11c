/*
 * Builds the splash screen page bound to SplashViewModel, asking for dark status bar text before
 * loading its XAML layout.
 */
#region Using

using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Controls;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.MarkupExtensions;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.SplashScreen;

#endregion Using

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.SplashScreen
{
    public partial class SplashPage : ViewModelContentPage<SplashViewModel>
    {
        public SplashPage()
        {
            // This is set before InitializeComponent, so a StatusBarStyle set in the XAML would
            // replace this value.
            StatusBarStyle = StatusBarStyle.DarkText;
            InitializeComponent();
        }
    }
}
