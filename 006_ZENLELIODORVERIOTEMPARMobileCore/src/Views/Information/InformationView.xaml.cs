/*
 * A content page for an information view model; on first appearance on iOS it stretches the header
 * up behind the status bar and fades the header image in, while other platforms just show the
 * image.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Controls;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.MarkupExtensions;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Information;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Information
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InformationView : ViewModelContentPage<InformationViewModel>
    {
        /// <summary>
        /// Set on first appearance so the header adjustments run once; since HeightRequest is added
        /// to, repeating them would keep enlarging the header.
        /// </summary>
        private bool _isInitialized;

        public InformationView()
        {
            StatusBarStyle = StatusBarStyle.DarkText;

            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (!_isInitialized)
            {
                _isInitialized = true;

                if (Device.RuntimePlatform == Device.iOS)
                {
                    var safeInsets = On<iOS>().SafeAreaInsets();

                    // The header moves up by the top safe-area inset and grows by the same amount,
                    // e.g. an inset of 44 gives margin -44 and height +44.
                    HeaderView.Margin = new Thickness(0, -safeInsets.Top, 0, 0);
                    HeaderView.HeightRequest += safeInsets.Top;

                    // Opacity is zeroed before the image is shown so the one-second fade starts
                    // from invisible.
                    HeaderViewImage.Opacity = 0;
                    HeaderViewImage.IsVisible = true;
                    await HeaderViewImage.FadeTo(1, 1000);
                }
                else
                {
                    HeaderViewImage.IsVisible = true;
                }
            }
        }
    }
}
