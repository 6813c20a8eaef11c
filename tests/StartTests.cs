using System;
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using PlatformStandIn;
using Xamarin.Forms;
using Xunit;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Navigation;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Setup;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Setup;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task WithoutAUserTheSplashIsFollowedByTheLogin()
        {
            using var session = new AppSession();

            await session.StartAsync();

            await session.WaitForScreenAsync("LoginView", "button: Sign in", "button: Register");
            Assert.Contains("=== SplashPage", session.Output);
        }

        [Fact]
        public async Task AUserWithARoomWithSensorsGetsTheDashboard()
        {
            using var session = new AppSession();
            session.StoreRoom("alice", "S1");

            await session.StartAsync();

            await session.WaitForScreenAsync("DashboardView", "label: Office");
        }

        [Fact]
        public async Task AUserWithoutARoomGetsTheRoomSetup()
        {
            using var session = new AppSession();
            session.Database.CreateOrUpdate(new Models.UserModel("alice"));

            await session.StartAsync();

            await session.WaitForScreenAsync("SetupPage", "Setup (1/6)", "label: Activate the sensors");
        }

        [Fact]
        public async Task EveryPageAndViewIsCreatedWithTheAppResources()
        {
            using var session = new AppSession();
            await session.StartAsync();

            var created = await session.RunAsync(() =>
            {
                var viewModelTypes = typeof(ViewModel2ViewMapping).Assembly.GetTypes()
                    .Where(t => ViewModel2ViewMapping.ViewForViewModel(t) != null);
                var views = viewModelTypes.Select(t => ServiceLocator.Current.GetInstance(ViewModel2ViewMapping.ViewForViewModel(t))).ToList();

                var setup = ServiceLocator.Current.GetInstance<SetupViewModel>();
                setup.InitializeAsync(SetupViewModel.Args.CreateInstance(SetupViewModel.SetupMode.Room));
                var setupPage = new SetupPage { BindingContext = setup };
                var carousel = Screen.Elements(setupPage).OfType<CarouselView>().Single();
                views.AddRange(setup.Pages.Select(step => Screen.ItemView(carousel, step)));
                return Task.FromResult(views);
            });

            Assert.Equal(18 + 6, created.Count);
            Assert.All(created, Assert.NotNull);
            Assert.Contains(created, v => v is ContentView { Content: not null } view && view.GetType().Name == "SetupSensorScanV2View");
        }
    }
}
