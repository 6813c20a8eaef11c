using System.Linq;
using System.Threading.Tasks;
using PlatformStandIn;
using Xamarin.Essentials;
using Xunit;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Tests
{
    public class SetupTests
    {
        [Fact]
        public async Task TheRoomSetupStoresTheRoomWithItsSensorsAndOpensTheDashboard()
        {
            Simulation.UseSensors(new { name = "S1", temperature = 21.5 }, new { name = "S2", temperature = 19.5 });
            using var session = new AppSession();
            session.Database.CreateOrUpdate(new UserModel("alice"));
            await session.StartAsync();
            await session.WaitForScreenAsync("SetupPage", "Setup (1/6)");
            Permissions.UserAllows = false;

            await session.TapAsync("Next");
            await session.WaitForScreenAsync("SetupPage", "Setup (2/6)", "label: Turn on Bluetooth");
            await session.TapAsync("Back");
            await session.WaitForScreenAsync("SetupPage", "Setup (1/6)");
            await session.TapAsync("Next");
            await session.WaitForScreenAsync("SetupPage", "Setup (2/6)");
            await session.TapAsync("Next");
            await session.WaitForScreenAsync("SetupPage", "Setup (3/6)", "label: Room settings");

            await session.RunAsync(() =>
            {
                Phone.Type("e.g. Living room", "Office");
                Phone.Pick("Celsius", "Fahrenheit");
                Phone.Pick("64 °F", "66 °F");
                Phone.Pick("60 %", "55 %");
                Phone.Slide("1", "3.5");
            });
            await session.WaitForScreenAsync("SetupPage", "picker: Fahrenheit", "picker: 66 °F", "slider: 3.5 (0 to 10)", "entry: 3.5 K/m (disabled)");

            // Location is refused: the step stays.
            await session.TapAsync("Next");
            await session.WaitForOutputAsync("[alert] To find Bluetooth sensors nearby");
            await session.WaitForScreenAsync("SetupPage", "Setup (3/6)");

            Permissions.UserAllows = true;
            await session.TapAsync("Next");
            await session.WaitForScreenAsync("SetupPage", "Setup (4/6)", "label: 2 sensors found", "label: S1 (selected)", "label: S2 (selected)");

            await session.TapAsync("S1");
            await session.TapAsync("S2");
            Assert.DoesNotContain("(selected)", await session.WaitForScreenAsync("SetupPage", "label: S1", "label: S2"));
            await session.TapAsync("Next");
            await session.WaitForOutputAsync("[alert] Please select at least one sensor.");
            await session.TapAsync("S1");
            await session.TapAsync("S2");
            await session.TapAsync("Next");
            await session.WaitForScreenAsync("SetupPage", "Setup (5/6)", "label: Place the sensors in the room.");
            // S1 starts in cell 4 and S2 in cell 6: S2 dragged onto S1's cell stays, S1 moves up to cell 1.
            await session.RunAsync(() =>
            {
                Phone.Drag("S2", "-2,0");
                Phone.Drag("S1", "0,-1");
            });

            await session.TapAsync("Next");
            await session.WaitForScreenAsync("SetupPage", "Setup (6/6)", "button: Start");
            await session.TapAsync("S1");
            await session.WaitForScreenAsync("SensorConfigurationPage", "menu: [icon_save]", "entry: ()", "entry: S1 (disabled)", "picker: S2");
            await session.RunAsync(() =>
            {
                Phone.Type("1", "Window");
                Phone.Pick("2", "2.5 m");
            });
            await session.TapAsync("icon_save");
            await session.WaitForScreenAsync("SensorConfigurationPage", "menu: [icon_edit]", "label: Window (S1)", "label: 2.5 m");
            await session.RunAsync(() => Phone.BackAsync());
            await session.WaitForScreenAsync("SetupPage", "Setup (6/6)", "label: Window (S1)");

            await session.TapAsync("Start");
            await session.WaitForScreenAsync("DashboardView", "label: Office", "label: Window (S1)", "label: S2");

            var stored = session.Database.ReadRoom();
            Assert.Equal("Office", stored.Description);
            Assert.Equal(TemperatureUnit.Fahrenheit, stored.TemperatureUnit);
            Assert.Equal(19, stored.TemperatureLimitMin);
            Assert.Equal(55, stored.HumidityLimitMax);
            Assert.Equal(3.5, stored.TemperatureGradientLimit);
            Assert.Equal(new[] { "S1", "S2" }, stored.SensorIds);
            Assert.Equal(1, stored.GetSensorPosition("S1"));
            Assert.Equal(6, stored.GetSensorPosition("S2"));
            var sensors = session.Database.ReadSensors();
            var s1 = sensors.Single(x => x.Id == "S1");
            Assert.Equal("Window", s1.Name);
            Assert.Equal(2.5, s1.GetDistance("S2"));
            Assert.Equal(2.5, sensors.Single(x => x.Id == "S2").GetDistance("S1"));
        }

        [Fact]
        public async Task TheAddSensorSetupAddsANewlyFoundSensorToTheStoredRoom()
        {
            Simulation.UseSensors(new { name = "S1", temperature = 21.5 }, new { name = "S2", temperature = 19.5 });
            using var session = new AppSession();
            session.StoreRoom("alice", "S1");
            await session.StartAsync();
            await session.WaitForScreenAsync("DashboardView", "label: Office");

            await session.TapAsync("Office");
            await session.WaitForScreenAsync("RoomConfigurationView", "button: Add sensor");
            await session.TapAsync("Add sensor");

            await session.WaitForScreenAsync("SetupPage", "Setup (1/3)", "label: 2 sensors found");
            await session.TapAsync("S2");
            await session.TapAsync("Next");
            await session.WaitForScreenAsync("SetupPage", "Setup (2/3)", "label: Back");
            // Back on the first step shows no Back.
            await session.TapAsync("Back");
            Assert.DoesNotContain("label: Back", await session.WaitForScreenAsync("SetupPage", "Setup (1/3)", "label: S2 (selected)"));
            await session.TapAsync("Next");
            await session.WaitForScreenAsync("SetupPage", "Setup (2/3)");
            await session.TapAsync("Next");
            await session.WaitForScreenAsync("SetupPage", "Setup (3/3)");
            await session.TapAsync("Start");

            await session.WaitForScreenAsync("DashboardView", "label: S1", "label: S2");
            var stored = session.Database.ReadRoom();
            Assert.Equal(new[] { "S1", "S2" }, stored.SensorIds);
            Assert.Equal(2, stored.SensorPositions.Count);
        }
    }
}
