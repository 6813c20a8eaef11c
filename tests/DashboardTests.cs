/*
 * Checks the dashboard against simulated sensors. The room card and one card per sensor show live
 * values and a status against the room limits. A refresh first corrects each sensor's log
 * interval, and only a later pull downloads the logs. Every chart command opens a web-view chart
 * whose embedded data is parsed back and checked. Screen state is polled through
 * WaitForScreenAsync and view-model state through Simulation.WaitUntil, both with time limits.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PlatformStandIn;
using Xamarin.Essentials;
using Xunit;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.SensorService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Dashboard;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Tests
{
    public class DashboardTests
    {
        /// <summary>
        /// Each simulated sensor carries a history of 150 logged readings starting at 20.0. The
        /// values expected below fit 20.0 + 149 × step: 34.9 for a 0.1 step and 49.8 for 0.2.
        /// </summary>
        private static object Sensor(string name, double temperature, uint logInterval = 600, double step = 0.1) =>
            new { name, temperature, humidity = 45.2, battery = 87, rssi = -58, logInterval, logs = Simulation.Logs(150, 20.0, step) };

        /// <summary>
        /// Stores a room with S1 at position 1 and S2 at position 2, starts the app, and returns
        /// the dashboard's view model once the room card shows.
        /// </summary>
        private static async Task<DashboardViewModel> StartDashboardAsync(AppSession session)
        {
            session.StoreRoom("alice", "S1", "S2");
            await session.StartAsync();
            await session.WaitForScreenAsync("DashboardView", "label: Office");
            return await session.ViewModelAsync<DashboardViewModel>();
        }

        [Fact]
        public async Task TheCardsShowTheLiveValuesAndTheStatusAgainstTheRoomLimits()
        {
            Simulation.UseSensors(Sensor("S1", 21.5, step: 0), Sensor("S2", 24.5, step: 0));
            using var session = new AppSession();
            var dashboard = await StartDashboardAsync(session);
            var room = dashboard.Items.OfType<RoomItemViewModel>().Single();
            var sensors = dashboard.Items.OfType<SensorItemViewModel>().ToDictionary(x => x.Model.Id);

            // The average is (21.5 + 24.5) / 2 = 23.0 °C, and the 3.0 shown equals 24.5 − 21.5.
            await session.WaitForScreenAsync("DashboardView", "label: 23.0 °C", "label: 3.0", "label: 21.5", "label: 24.5", "label: 45.2");
            // Against the stored 18–22 °C limits, S1 at 21.5 lies inside and S2 at 24.5 above. The
            // room average of 23.0 also lies above 22, so the room is expected at Error.
            Simulation.WaitUntil(() => room.Status == RoomStatus.Error);
            Assert.Equal(RoomStatus.Ok, sensors["S1"].Status);
            Assert.Equal(RoomStatus.Attention, sensors["S2"].Status);
            Assert.Equal("87", sensors["S1"].CurrentBatteryLevelDisplay);
            Assert.Equal("-58", sensors["S1"].CurrentRssiDisplay);
            Assert.Equal($"Version {AppInfo.VersionString}", dashboard.Version);

            // S2 cools down into the limits while the app is in the background (after the refresh,
            // which restarts the scan when it ends): the values follow only once it is back; then
            // the average is 21.0 and the gradient 1.0.
            Simulation.WaitUntil(() => room.UpdatedAt != null && !dashboard.IsRefreshInProgress, 30);
            // Phone.Home sends the app to the background. The 3 s delay gives the new readings
            // time to arrive, yet the screen must still show the old 24.5 until Resume.
            await session.RunAsync(Phone.Home);
            Simulation.UseSensors(Sensor("S1", 21.5, step: 0), Sensor("S2", 20.5, step: 0));
            await Task.Delay(3000);
            await session.WaitForScreenAsync("DashboardView", "label: 24.5");
            await session.RunAsync(Phone.Resume);
            await session.WaitForScreenAsync("DashboardView", "label: 20.5");
            Simulation.WaitUntil(() => room.Status == RoomStatus.Ok && sensors["S2"].Status == RoomStatus.Ok);
            Assert.Equal("21.0", room.TemperatureAvgDisplay);
            Assert.Equal("1.0", room.TemperatureGradientAvgDisplay);
        }

        [Fact]
        public async Task RefreshSetsTheLogIntervalFirstAndThenDownloadsTheLogs()
        {
            Simulation.UseSensors(Sensor("S1", 21.5), Sensor("S2", 21.0, 300, 0.2));
            using var session = new AppSession();
            var dashboard = await StartDashboardAsync(session);
            var room = dashboard.Items.OfType<RoomItemViewModel>().Single();
            var sensorService = session.Get<ISensorService>();

            // The refresh after appearing finds S2 logging every 300 s: it only sets 600 s.
            Simulation.WaitUntil(() => sensorService.Sensors.Single(x => x.Id == "S2").LogInterval == 600u && !dashboard.IsRefreshInProgress, 30);
            // No logs have been downloaded yet. The first refresh only corrected the interval, so
            // the download time is unset and S1 has no stored log.
            Assert.Null(sensorService.SensorLogsUpdatedAt);
            Assert.Empty(session.Database.ReadSensorDataLog("S1"));

            // The pull gesture starts a second refresh, which finds both intervals at 600 s and
            // downloads the logs.
            await session.RunAsync(Phone.Pull);

            Simulation.WaitUntil(() => room.UpdatedAt != null, 30);
            Assert.Equal(150, session.Database.ReadSensorDataLog("S1").Count);
            // S2 logs with a 0.2 step, so its last reading is 20.0 + 149 × 0.2 = 49.8. The
            // comparison uses three decimals because the sum is floating point.
            Assert.Equal(49.8, session.Database.ReadSensorDataLog("S2").Last().Temperature, 3);
            Simulation.WaitUntil(() => room.TemperatureChangePerHourAvgDisplay == "15.3");
            Assert.Equal("29.1", room.TemperatureChangePerDayAvgDisplay);
            await session.WaitForScreenAsync("DashboardView", "label: Updated", "label: 15.3", "label: 29.1");
        }

        [Fact]
        public async Task EveryChartOpensInTheDialogWithItsSeriesBoundsAndRange()
        {
            Simulation.UseSensors(Sensor("S1", 21.5), Sensor("S2", 21.0, 600, 0.2));
            using var session = new AppSession();
            var dashboard = await StartDashboardAsync(session);
            var room = dashboard.Items.OfType<RoomItemViewModel>().Single();
            var s1 = dashboard.Items.OfType<SensorItemViewModel>().Single(x => x.Model.Id == "S1");
            Simulation.WaitUntil(() => room.UpdatedAt != null, 30);

            // Each entry pairs a chart command with its dialog title and the last y value of its
            // series. The room average is the mean of the sensors' last readings, 34.9 and 49.8,
            // and the gradient 14.9 is their difference.
            var charts = new (System.Windows.Input.ICommand Command, string Title, double LastValue)[]
            {
                (room.CmdShowTemperatureChart, "Average temperature [°C]", (34.9 + 49.8) / 2),
                (room.CmdShowGradientChart, "Temperature gradient [K/m]", 14.9),
                (room.CmdShowVelocityPerHourChart, "Temperature change per hour [K/h]", 15.3),
                (room.CmdShowVelocityPerDayChart, "Temperature change per day [K/d]", 29.1),
                (s1.CmdShowTemperatureChart, "Temperature [°C]", 34.9),
                (s1.CmdShowHumidityChart, "Humidity [%]", 189.0),
            };
            // Every chart opens on the 1-day range. After checking the last point the test goes
            // back, so each command runs from the dashboard.
            foreach (var chart in charts)
            {
                await session.ExecuteAsync(chart.Command);
                await session.WaitForScreenAsync("ContentPage", $"label: {chart.Title}", "radio button: 1 day (checked)");
                Assert.Equal(chart.LastValue, (double)(await ShownChartAsync(session, _ => true))["y"].Last(), 3);
                await session.RunAsync(() => Phone.BackAsync());
                await session.WaitForScreenAsync("DashboardView");
            }

            await session.ExecuteAsync(s1.CmdShowTemperatureChart);
            await session.WaitForScreenAsync("ContentPage", "label: Temperature [°C]");
            var oneDay = await ShownChartAsync(session, _ => true);
            // At a 600 s interval one day holds 86400 / 600 = 144 readings, so the 1-day range
            // shows only the latest 144 of the 150.
            Assert.Equal(144, oneDay["y"].Count());
            // The warning band of the sensor temperature chart is the room's stored 18–22 °C
            // limits.
            Assert.Equal(18.0, (double)oneDay["warningMin"]);
            Assert.Equal(22.0, (double)oneDay["warningMax"]);
            Assert.Equal(16.0, (double)oneDay["yMin"]);
            Assert.Equal(36.0, (double)oneDay["yMax"]);
            // xMin and xMax are in milliseconds, and their span equals the chosen range rather
            // than the span of the data.
            Assert.Equal(TimeSpan.FromDays(1).TotalMilliseconds, (double)oneDay["xMax"] - (double)oneDay["xMin"]);

            // The predicate waits for the redrawn page. 150 readings at 600 s cover 25 hours, so
            // all of them fit into 7 days.
            await session.TapAsync("7 days");
            var sevenDays = await ShownChartAsync(session, x => x["y"].Count() == 150);
            Assert.Equal(TimeSpan.FromDays(7).TotalMilliseconds, (double)sevenDays["xMax"] - (double)sevenDays["xMin"]);
        }

        [Fact]
        public async Task TheRoomCardOpensTheRoomAndASensorCardItsSensor()
        {
            Simulation.UseSensors(Sensor("S1", 21.5), Sensor("S2", 21.0));
            using var session = new AppSession();
            await StartDashboardAsync(session);

            await session.TapAsync("Office");
            await session.WaitForScreenAsync("RoomConfigurationView", "label: Office", "label: 18 °C - 22 °C", "button: Add sensor");
            await session.RunAsync(() => Phone.BackAsync());
            await session.WaitForScreenAsync("DashboardView");

            await session.TapAsync("S2");
            await session.WaitForScreenAsync("SensorConfigurationPage", "label: S2", "button: Delete sensor");
        }

        /// <summary>The data of the chart page that the dialog's web view shows, once it is as expected.</summary>
        private static async Task<JObject> ShownChartAsync(AppSession session, Func<JObject, bool> expected)
        {
            // Reads the file path shown for the web view, loads that HTML and parses its chart
            // data. It retries for up to 20 seconds, since the file may still hold the previous
            // range until the predicate accepts it.
            var end = DateTime.Now.AddSeconds(20);
            while (true)
            {
                var screen = await session.WaitForScreenAsync("ContentPage", "web view: /");
                var path = screen.Substring(screen.IndexOf("web view: ", StringComparison.Ordinal) + "web view: ".Length).Split('\n')[0].Trim();
                var series = Series(File.ReadAllText(path));
                if (expected(series))
                {
                    return series;
                }

                Assert.True(DateTime.Now < end, $"The chart did not show the expected series:\n{series}");
                await Task.Delay(100);
            }
        }

        /// <summary>The data of the chart page.</summary>
        private static JObject Series(string html)
        {
            // The chart data is the JSON assigned to c in the page's script, cut from after "var c
            // = " up to the next ";\n", so parsing depends on that exact layout.
            var start = html.IndexOf("var c = ", StringComparison.Ordinal) + "var c = ".Length;
            return JObject.Parse(html.Substring(start, html.IndexOf(";\n", start, StringComparison.Ordinal) - start));
        }
    }
}
