/*
 * Fills the base container builder with this platform's implementations. Each is registered as a
 * single instance, so every resolve of an interface shares one object. The database is built by a
 * lambda on first resolve, with its file in the documents folder.
 */
using System;
using System.IO;
using Autofac;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Auth;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Bluetooth;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Configuration;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Email;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Navigation;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Host
{
    /// <summary>
    /// The platform's registrations: the database file, the development configuration, sign-in,
    /// e-mail, navigation and the Bluetooth scanner.
    /// </summary>
    public class HostContainerBuilder : IoCContainerBuilderBase
    {
        /// <summary>The file that the data export copies.</summary>
        public static string DatabasePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "zenlelio.dorverio.tempar.mobile.db");

        /// <summary>
        /// builder is passed by ref, so the registrations land on the base class's builder.
        /// </summary>
        protected override void Register(ref ContainerBuilder builder)
        {
            // Registered by lambda because the Database constructor takes the file path, which the
            // container cannot supply.
            builder.Register(_ => new Database(DatabasePath)).As<IDatabase>().SingleInstance();
            // Every service that takes IConfigurationService receives this development
            // configuration.
            builder.RegisterType<ConfigurationServiceDev>().As<IConfigurationService>().SingleInstance();
            builder.RegisterType<AuthService>().As<IAuthService>().SingleInstance();
            builder.RegisterType<EmailService>().As<IEmailService>().SingleInstance();
            builder.RegisterType<NavigationManager>().As<INavigationManager>().SingleInstance();
            builder.RegisterType<BleScanner>().As<IBleScanner>().SingleInstance();
        }
    }
}
