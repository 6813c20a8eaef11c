using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using CommonServiceLocator;
using PlatformStandIn;
using Xunit;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Db;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Host;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Tests
{
    /// <summary>
    /// The app on the phone stand-in, started by the host's own start code with a home folder of
    /// its own; the screens it writes are kept in Output.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        private readonly StringWriter _output = new StringWriter();
        private readonly TextWriter _console = Console.Out;

        public AppSession(string account = null)
        {
            Environment.SetEnvironmentVariable("HOME", Simulation.NewFolder());
            Environment.SetEnvironmentVariable("TEMPAR_SIGNIN_ACCOUNT", account);
            Console.SetOut(TextWriter.Synchronized(_output));
            Phone.Start();
            Phone.RunInBackground();
        }

        public string Output => _output.ToString();

        /// <summary>The database file of the app, to fill before the start or to read after.</summary>
        public Database Database => new Database(HostContainerBuilder.DatabasePath);

        public void StoreRoom(string userId, params string[] sensorIds)
        {
            var database = Database;
            database.CreateOrUpdate(new UserModel(userId));
            var room = new RoomModel
            {
                Description = "Office",
                TemperatureLimitMin = 18,
                TemperatureLimitMax = 22,
                HumidityLimitMin = 30,
                HumidityLimitMax = 60,
                TemperatureGradientLimit = 2,
                TemperatureVelocityPerHourLimit = 2,
                TemperatureVelocityPerDayLimit = 2,
                SensorIds = sensorIds.ToList()
            };
            for (var i = 0; i < sensorIds.Length; i++)
            {
                database.CreateOrUpdate(new SensorModel(sensorIds[i], Guid.Empty));
                room.SetSensorPosition(sensorIds[i], i + 1);
            }

            database.CreateOrUpdate(room);
        }

        public Task StartAsync() => Phone.InvokeAsync(() => { Startup.Start(); });

        /// <summary>Closes the app and launches it again on the same data.</summary>
        public Task RestartAsync()
        {
            Phone.MainLoop.Quit();
            Phone.Start();
            Phone.RunInBackground();
            return StartAsync();
        }

        /// <summary>The view model of the page on the screen.</summary>
        public Task<T> ViewModelAsync<T>() => Phone.InvokeAsync(() => Task.FromResult((T)Screen.TopPage.BindingContext));

        public Task TapAsync(string text) => Phone.InvokeAsync(() => Phone.Tap(text));

        /// <summary>Runs a command of the screen's view model as a tap on its control does.</summary>
        public Task ExecuteAsync(System.Windows.Input.ICommand command) => Phone.InvokeAsync(() => command.Execute(null));

        /// <summary>Waits until the output holds the text.</summary>
        public async Task WaitForOutputAsync(string text)
        {
            var end = DateTime.Now.AddSeconds(20);
            while (!Output.Contains(text))
            {
                Assert.True(DateTime.Now < end, $"The output did not show {text}:\n{Output}");
                await Task.Delay(100);
            }
        }

        public T Get<T>() => ServiceLocator.Current.GetInstance<T>();

        public Task RunAsync(Action action) => Phone.InvokeAsync(action);

        public Task<T> RunAsync<T>(Func<Task<T>> work) => Phone.InvokeAsync(work);

        /// <summary>Waits until the screen shows the page and all the texts, and returns it.</summary>
        public async Task<string> WaitForScreenAsync(string page, params string[] texts)
        {
            var end = DateTime.Now.AddSeconds(20);
            while (true)
            {
                var screen = await Phone.InvokeAsync(() => Task.FromResult(Phone.ScreenText()));
                if (screen.StartsWith($"=== {page}") && texts.All(screen.Contains))
                {
                    return screen;
                }

                Assert.True(DateTime.Now < end, $"The screen did not show {page} with {string.Join(", ", texts)}:\n{screen}\nOUTPUT:\n{Output}");
                await Task.Delay(100);
            }
        }

        /// <summary>The app goes to sleep, so its pages stop their work, and the phone stops.</summary>
        public void Dispose()
        {
            Phone.InvokeAsync(() => Xamarin.Forms.Application.Current?.SendSleep()).Wait(5000);
            Console.SetOut(_console);
            Phone.MainLoop.Quit();
        }
    }
}
