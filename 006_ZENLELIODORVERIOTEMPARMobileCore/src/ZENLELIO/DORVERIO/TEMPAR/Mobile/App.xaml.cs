/*
 * Drives the app lifecycle. Startup navigates to the splash screen through the service locator.
 * Resume and sleep forward appearing and disappearing to the current page, and resume also sends
 * an analytics event.
 */
using System;
using System.Threading.Tasks;
using CommonServiceLocator;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Navigation;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.SplashScreen;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            // This placeholder keeps MainPage non-null until navigation runs in OnStart.
            MainPage = new ContentPage();
        }

        protected override async void OnStart()
        {
            // The service locator is read here, at start, so it must be configured before OnStart
            // runs.
            var navigationManager = ServiceLocator.Current.GetInstance<INavigationManager>();

            await navigationManager.NavigateToAsync<SplashViewModel>();
        }

        protected override void OnResume()
        {
            Application.Current.MainPage?.SendAppearing();

            if (AppCenter.Configured)
            {
                // Runs on a background task so the resume callback returns without waiting. The
                // "D" format gives the hyphenated 8-4-4-4-12 hex form of the install id.
                Task.Run(async () =>
                {
                    var installationId = await AppCenter.GetInstallIdAsync();
                    if (installationId != null)
                    {
                        string userId = installationId.Value.ToString("D");
                        Analytics.TrackEvent("App Start", new System.Collections.Generic.Dictionary<string, string> { { "User", userId } });
                    }
                });
            }
        }

        protected override void OnSleep()
        {
            Application.Current.MainPage?.SendDisappearing();
        }
    }
}
