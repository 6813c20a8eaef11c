/*
 * Covers the login screen and the dashboard menu: signing in, registering, skipping, the shop and
 * mail links, the toolbar menu pages, logging out and the data export. The account a sign-in
 * returns comes from the TEMPAR_SIGNIN_ACCOUNT environment variable, which AppSession sets and a
 * test may change while running. Opened links, alerts, taps and shares are checked in the console
 * output that the session collects.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.Identity.Client;
using Xamarin.Essentials;
using Xunit;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Auth;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Login;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Host;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Tests
{
    public class LoginAndMenuTests
    {
        [Fact]
        public async Task SignInFailsWhenTheUserCancelsAndOpensTheSetupForTheSignedInAccount()
        {
            using var session = new AppSession();
            await session.StartAsync();
            await session.WaitForScreenAsync("LoginView");

            // With no account in the environment, the sign-in ends without a user. The app shows
            // an alert, stays on the login screen and stores no user.
            await session.TapAsync("Sign in");
            await session.WaitForOutputAsync("[alert] Sign-in failed. Please try again.");
            await session.WaitForScreenAsync("LoginView");
            Assert.Null(session.Database.ReadUser());

            // Setting the account only now makes the next tap succeed without a restart, which the
            // test relies on the variable being read at each sign-in.
            Environment.SetEnvironmentVariable("TEMPAR_SIGNIN_ACCOUNT", "alice");
            await session.TapAsync("Sign in");

            await session.WaitForScreenAsync("SetupPage", "Setup (1/6)");
            Assert.Equal("alice", session.Database.ReadUser().Id);

            // The phone's public client sends no secret with its sign-in request.
            var client = (IPublicClientApplication)typeof(AuthServiceBase)
                .GetField("PublicClientApplication", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(session.Get<IAuthService>());
            // The client is taken by reflection from the private PublicClientApplication field, so
            // renaming that field breaks this check. Its extra query parameters must ask for
            // response_mode=query.
            Assert.Equal("query", client.AppConfig.ExtraQueryParameters["response_mode"]);
            Assert.DoesNotContain("client_secret", client.AppConfig.ExtraQueryParameters.Keys);
        }

        [Fact]
        public async Task RegisteringUsesTheSignUpPolicyAndStoresTheUser()
        {
            using var session = new AppSession("bob");
            await session.StartAsync();
            await session.WaitForScreenAsync("LoginView");

            await session.TapAsync("Register");

            await session.WaitForScreenAsync("SetupPage");
            // The output must name the sign-up policy together with the returned account, and the
            // user is stored as after a sign-in.
            Assert.Contains("B2C_1A_ZenlelioIdNormalSignUp: bob", session.Output);
            Assert.Equal("bob", session.Database.ReadUser().Id);
        }

        [Fact]
        public async Task SkippingGoesOnWithoutAnAccount()
        {
            using var session = new AppSession();
            await session.StartAsync();
            await session.WaitForScreenAsync("LoginView");

            var login = await session.ViewModelAsync<LoginViewModel>();
            // The skip command is run directly on the view model. It must reach the setup with no
            // user stored.
            await session.ExecuteAsync(login.CmdSkip);

            await session.WaitForScreenAsync("SetupPage", "label: Activate the sensors");
            Assert.Null(session.Database.ReadUser());
        }

        [Fact]
        public async Task TheLinksOpenTheShopAndTheMailToTheContactAddress()
        {
            using var session = new AppSession();
            await session.StartAsync();
            await session.WaitForScreenAsync("LoginView");

            await session.TapAsync("Order sensors");
            await session.TapAsync("Write us an e-mail");

            // Both links open through the phone, which logs each URI. The mail link is a mailto
            // URI with its subject and recipient percent-encoded.
            await session.WaitForOutputAsync("[open] https://shop.vendor.example/products/626140-9141-070");
            await session.WaitForOutputAsync("[open] mailto:?subject=Question%20about%20TEMPAR%20go&to=accessories%40vendor.example");
        }

        [Fact]
        public async Task TheToolbarMenuOpensInformationTipsAndSensorHelpThatClose()
        {
            using var session = new AppSession();
            session.StoreRoom("alice", "S1");
            await session.StartAsync();
            await session.WaitForScreenAsync("DashboardView");
            var dashboard = await session.ViewModelAsync<ViewModel>();

            // Each queued answer picks that entry from the toolbar menu's choices, so it is queued
            // before the command runs.
            DialogAnswers.Enqueue("Information");
            await session.ExecuteAsync(dashboard.CmdToolbarMenu);
            await session.WaitForScreenAsync("InformationView", "label: About TEMPAR go", "button: Contact us by e-mail");
            await session.TapAsync("More");
            await session.WaitForOutputAsync("[open] https://shop.vendor.example/products/626140-9141-070");
            await session.TapAsync("Close");
            await session.WaitForScreenAsync("DashboardView");

            DialogAnswers.Enqueue("Tips");
            await session.ExecuteAsync(dashboard.CmdToolbarMenu);
            await session.WaitForScreenAsync("TipsView", "label: Tips for a healthy room climate.", "label: Heating");
            await session.TapAsync("Close");
            await session.WaitForScreenAsync("DashboardView");

            DialogAnswers.Enqueue("Sensor help");
            await session.ExecuteAsync(dashboard.CmdToolbarMenu);
            await session.WaitForScreenAsync("SensorHelpPage", "label: The sensor is not found", "label: Press the button on the sensor until its light flashes.");
            await session.TapAsync("Close");
            await session.WaitForScreenAsync("DashboardView");

            // Without a choice the menu is cancelled and the dashboard stays.
            await session.ExecuteAsync(dashboard.CmdToolbarMenu);
            // With no answer queued the menu is cancelled, which the output logs as Cancel, and no
            // page opens.
            await session.WaitForOutputAsync("[tap] Cancel");
            await session.WaitForScreenAsync("DashboardView");
        }

        [Fact]
        public async Task LoggingOutClearsTheUserAndTheNextStartOpensTheLogin()
        {
            using var session = new AppSession();
            session.StoreRoom("alice", "S1");
            await session.StartAsync();
            await session.WaitForScreenAsync("DashboardView", "menu: Information | Tips | Sensor help | Log out");

            await session.TapAsync("Log out");

            await session.WaitForScreenAsync("LoginView");
            Assert.Null(session.Database.ReadUser());
            // The restart keeps the same home folder and database. The login screen therefore
            // shows because logging out cleared the stored user.
            await session.RestartAsync();
            await session.WaitForScreenAsync("LoginView", "button: Sign in");
        }

        [Fact]
        public async Task TheDataExportSharesADatedCopyOfTheDatabase()
        {
            using var session = new AppSession();
            session.StoreRoom("alice", "S1");
            await session.StartAsync();
            await session.WaitForScreenAsync("DashboardView");

            await session.TapAsync("Export data");

            // The copy is expected in the cache directory, named with the current date in
            // day-month-year order.
            var copy = Path.Combine(FileSystem.CacheDirectory, $"tempar-go-database_backup_{DateTime.Now:dd-MM-yyyy}.db");
            await session.WaitForOutputAsync($"[share] Database Backup: {copy}");
            await session.WaitForOutputAsync("[loading hidden]");
            // The share must be logged before the last loading indicator is hidden, so the
            // indicator covers the whole export.
            Assert.True(session.Output.IndexOf("[share]") < session.Output.LastIndexOf("[loading hidden]"));
            // Opening the copy as a database shows it holds the data: it still has the room
            // StoreRoom wrote.
            Assert.Equal("Office", new Db.Database(copy).ReadRoom().Description);
        }
    }
}
