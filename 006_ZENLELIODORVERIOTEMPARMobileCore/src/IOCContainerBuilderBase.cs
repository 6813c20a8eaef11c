/*
 * Assembles the app's Autofac container. Build creates a fresh ContainerBuilder and adds
 * registrations in a fixed order: shared views, then view models, then core services, then
 * whatever a subclass adds through Register. It then builds the container. Views and view models
 * are registered as themselves with Autofac's default lifetime, so each resolve gives a new
 * instance. Every service is one shared instance per container and is resolved through its
 * interface.
 */
using Autofac;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Bluetooth;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Calculation;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.DialogService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.RoomService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.SensorService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.UserService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Dashboard;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Login;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Room;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Sensor;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Setup;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.SplashScreen;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Dashboard;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Login;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Room;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Sensor;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Setup;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.SplashScreen;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Information;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Information;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI
{
    /// <summary>
    /// Subclasses supply the platform-specific registrations, while this base class decides where
    /// in the sequence they are added.
    /// </summary>
    public abstract class IoCContainerBuilderBase
    {
        /// <summary>
        /// Called after all shared registrations. Because Autofac's default is that the last
        /// registration for a service wins, a subclass can replace a service from RegisterServices
        /// by registering the same interface again.
        /// </summary>
        protected abstract void Register(ref ContainerBuilder builder);

        public IContainer Build()
        {
            // A new builder on each call means each Build returns a separate container with its
            // own singletons. Calling Build twice gives two SensorService objects, one per
            // container.
            var builder = new ContainerBuilder();

            RegisterViews(ref builder);
            RegisterViewModels(ref builder);
            RegisterServices(ref builder);
            Register(ref builder);

            var container = builder.Build();

            return container;
        }

        /// <summary>
        /// Each view is registered only as its own concrete type, so it has to be resolved by that
        /// exact type and not by a base type such as Page.
        /// </summary>
        private void RegisterViews(ref ContainerBuilder builder)
        {
            builder.RegisterType<DashboardView>();
            builder.RegisterType<LoginView>();
            builder.RegisterType<RoomConfigurationView>();
            builder.RegisterType<SetupPage>();
            builder.RegisterType<SetupRoomConfigView>();
            builder.RegisterType<SetupSensorActivationView>();
            builder.RegisterType<SetupSensorPlacementPage>();
            builder.RegisterType<SetupSensorPlacementV2View>();
            builder.RegisterType<SetupBleActivationView>();
            builder.RegisterType<SetupSensorScanPage>();
            builder.RegisterType<SetupSensorScanV2View>();
            builder.RegisterType<SetupSensorConfigView>();
            builder.RegisterType<SensorConfigurationPage>();
            builder.RegisterType<SplashPage>();
            builder.RegisterType<TipsView>();
            builder.RegisterType<InformationView>();
            builder.RegisterType<SensorHelpPage>();
            builder.RegisterType<ChartDialogView>();
        }

        /// <summary>
        /// Same pattern as the views: each view model is a new instance per resolve, so any state
        /// it holds is not shared between two pages of the same kind.
        /// </summary>
        private void RegisterViewModels(ref ContainerBuilder builder)
        {
            builder.RegisterType<DashboardViewModel>();
            builder.RegisterType<LoginViewModel>();
            builder.RegisterType<RoomConfigurationViewModel>();
            builder.RegisterType<SetupViewModel>();
            builder.RegisterType<SetupRoomConfigViewModel>();
            builder.RegisterType<SetupSensorActivationViewModel>();
            builder.RegisterType<SetupSensorPlacementViewModel>();
            builder.RegisterType<SetupSensorPlacementV2ViewModel>();
            builder.RegisterType<SetupBleActivationViewModel>();
            builder.RegisterType<SetupSensorScanViewModel>();
            builder.RegisterType<SetupSensorScanV2ViewModel>();
            builder.RegisterType<SetupSensorConfigViewModel>();
            builder.RegisterType<SensorConfigurationViewModel>();
            builder.RegisterType<SplashViewModel>();
            builder.RegisterType<TipsViewModel>();
            builder.RegisterType<InformationViewModel>();
            builder.RegisterType<SensorHelpViewModel>();
            builder.RegisterType<ChartDialogViewModel>();
        }

        /// <summary>
        /// SingleInstance makes each service one object shared by everything that depends on it, so
        /// state kept in a service outlives any single page. Because As replaces the default
        /// self-registration, the concrete classes can only be resolved through their interfaces.
        /// </summary>
        private void RegisterServices(ref ContainerBuilder builder)
        {
            builder.RegisterType<SensorService>()
                .As<ISensorService>()
                .SingleInstance();

            builder.RegisterType<RoomService>()
                .As<IRoomService>()
                .SingleInstance();

            builder.RegisterType<UserService>()
                .As<IUserService>()
                .SingleInstance();

            builder.RegisterType<CalculationService>()
                .As<ICalculationService>()
                .SingleInstance();

            builder.RegisterType<TempoDiscDeviceManager>()
                .As<ITempoDiscDeviceManager>()
                .SingleInstance();

            builder.RegisterType<DialogsService>()
                .As<IDialogService>()
                .SingleInstance();
        }
    }
}
