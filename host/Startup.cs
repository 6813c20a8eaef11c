using Autofac.Extras.CommonServiceLocator;
using CommonServiceLocator;
using PlatformStandIn;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Host
{
    public static class Startup
    {
        /// <summary>
        /// What the phone does when the app is launched, on the main thread: builds the container,
        /// sets the service locator, creates the app, shows it and sends it Start.
        /// </summary>
        public static App Start()
        {
            var container = new HostContainerBuilder().Build();
            ServiceLocator.SetLocatorProvider(() => new AutofacServiceLocator(container));

            var app = new App();
            Phone.Show(app);
            app.SendStart();
            return app;
        }
    }
}
