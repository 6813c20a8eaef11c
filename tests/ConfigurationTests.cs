/*
 * Runs the room and sensor configuration screens end to end. Each test stores a room with two
 * simulated sensors and starts the app on the dashboard. It then edits settings through taps,
 * typing, pickers and a slider run on the main loop. Finally it checks both the text on the screen
 * and what the database holds after the save or delete.
 */
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PlatformStandIn;
using Xunit;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// The unit is written into the stored room before StartAsync, so the app reads it at
        /// start. Waiting for the S2 label means both sensor cards exist before a test taps one.
        /// </summary>
        private static async Task StartDashboardAsync(AppSession session, TemperatureUnit unit = TemperatureUnit.Celsius)
        {
            Simulation.UseSensors(new { name = "S1", temperature = 21.5 }, new { name = "S2", temperature = 20.5 });
            session.StoreRoom("alice", "S1", "S2");
            var room = session.Database.ReadRoom();
            room.TemperatureUnit = unit;
            session.Database.CreateOrUpdate(room);
            await session.StartAsync();
            await session.WaitForScreenAsync("DashboardView", "label: Office", "label: S2");
        }

        [Fact]
        public async Task TheRoomConfigurationShowsEditsAndStoresTheRoom()
        {
            using var session = new AppSession();
            await StartDashboardAsync(session, TemperatureUnit.Fahrenheit);
            await session.TapAsync("Office");
            // In Fahrenheit the stored 18–22 °C limits show rounded. 18 °C is 64.4 °F and 22 °C is
            // 71.6 °F, giving 64 °F - 72 °F.
            await session.WaitForScreenAsync("RoomConfigurationView", "label: Fahrenheit", "label: 64 °F - 72 °F", "label: 2.0 K/m");

            await session.TapAsync("icon_edit");
            await session.WaitForScreenAsync("RoomConfigurationView", "menu: [icon_save]", "entry: Office", "entry: 2.0 K/m");
            // Type, Pick and Slide are given the text a control currently shows and its new value.
            // The temperature picker is addressed as 22 °C because the unit has just been switched
            // to Celsius.
            await session.RunAsync(() =>
            {
                Phone.Type("Office", "Lab");
                Phone.Pick("Fahrenheit", "Celsius");
                Phone.Pick("22 °C", "25 °C");
                Phone.Slide("1", "5");
            });
            // The slider value must show as 5.0 K/m before the save tap, so the save sees all four
            // edits.
            await session.WaitForScreenAsync("RoomConfigurationView", "entry: 5.0 K/m");
            await session.TapAsync("icon_save");

            await session.WaitForScreenAsync("RoomConfigurationView", "label: Lab", "label: Celsius", "label: 18 °C - 25 °C", "label: 5.0 K/m");
            // Read after the save, the stored room must match every edit. The sensor list and its
            // order must stay as StoreRoom wrote them.
            var stored = session.Database.ReadRoom();
            Assert.Equal("Lab", stored.Description);
            Assert.Equal(TemperatureUnit.Celsius, stored.TemperatureUnit);
            Assert.Equal(25, stored.TemperatureLimitMax);
            Assert.Equal(5.0, stored.TemperatureGradientLimit);
            Assert.Equal(new[] { "S1", "S2" }, stored.SensorIds);

            await session.TapAsync("S2");
            await session.WaitForScreenAsync("SensorConfigurationPage", "label: S2");
        }

        [Fact]
        public async Task TheSensorConfigurationStoresTheSettingsAndDeletesAfterConfirmation()
        {
            using var session = new AppSession();
            await StartDashboardAsync(session);
            await session.TapAsync("S1");
            await session.WaitForScreenAsync("SensorConfigurationPage", "label: S1", "button: Delete sensor");

            await session.TapAsync("icon_edit");
            // In edit mode the id entry is disabled, so only the name and the distances to the
            // other sensors can be changed.
            await session.WaitForScreenAsync("SensorConfigurationPage", "menu: [icon_save]", "entry: S1 (disabled)", "picker: S2");
            await session.RunAsync(() =>
            {
                Phone.Type("1", "Door");
                Phone.Pick("2", "4.0 m");
            });
            await session.TapAsync("icon_save");
            await session.WaitForScreenAsync("SensorConfigurationPage", "label: Door (S1)", "label: 4.0 m");

            // The distance is read back from both sensors, so the save must store it on S1 towards
            // S2 and on S2 towards S1.
            var s1 = session.Database.ReadSensors().Single(x => x.Id == "S1");
            Assert.Equal("Door", s1.Name);
            Assert.Equal(4.0, s1.GetDistance("S2"));
            Assert.Equal(4.0, session.Database.ReadSensors().Single(x => x.Id == "S2").GetDistance("S1"));

            // Refused: nothing changes.
            await session.TapAsync("Delete sensor");
            // With no answer queued, the confirmation takes its refusing choice, which the output
            // logs as Keep.
            await session.WaitForOutputAsync("[tap] Keep");
            await session.WaitForScreenAsync("SensorConfigurationPage");
            Assert.Equal(new[] { "S1", "S2" }, session.Database.ReadRoom().SensorIds);

            // An answer queued before the tap confirms the deletion, which removes S1 from the
            // room's list and returns to the dashboard.
            DialogAnswers.Enqueue("Delete");
            await session.TapAsync("Delete sensor");
            await session.WaitForScreenAsync("DashboardView", "label: S2");
            Assert.Equal(new[] { "S2" }, session.Database.ReadRoom().SensorIds);
            // Still nearby, S1 is seen again, but as a new sensor without its settings.
            Assert.DoesNotContain(session.Database.ReadSensors(), x => x.Name == "Door");

            // The remaining sensor's card still follows its live values.
            Simulation.UseSensors(new { name = "S1", temperature = 21.5 }, new { name = "S2", temperature = 23.5 });
            await session.WaitForScreenAsync("DashboardView", "label: 23.5");

            // Without sensors the dashboard opens the add-sensor setup.
            await session.TapAsync("S2");
            await session.WaitForScreenAsync("SensorConfigurationPage", "label: S2");
            DialogAnswers.Enqueue("Delete");
            await session.TapAsync("Delete sensor");
            // The room record itself remains, read back with an empty sensor list.
            await session.WaitForScreenAsync("SetupPage", "Setup (1/3)");
            Assert.Empty(session.Database.ReadRoom().SensorIds);
        }
    }
}
