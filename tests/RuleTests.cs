using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xunit;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Models;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Configuration;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.RoomService;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Room;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Host;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Tests
{
    public class RuleTests
    {
        [Fact]
        public async Task TheMailAppGetsOnlyPlainTextWithItsRecipientsInOrder()
        {
            using var session = new AppSession();
            var email = new EmailService();

            await Assert.ThrowsAsync<FeatureNotSupportedException>(() => email.ComposeAsync(new EmailMessage("Hi", "<b>Hi</b>") { BodyFormat = EmailBodyFormat.Html }));

            await session.RunAsync(() => email.ComposeAsync(new EmailMessage("Hi there", "Body", "a@b.c") { Cc = { "d@e.f" } }).Wait());
            await session.WaitForOutputAsync("[open] mailto:?body=Body&subject=Hi%20there&to=a%40b.c&cc=d%40e.f");
        }

        [Fact]
        public async Task TheRoomLimitsKeepTheirOrderAndRangesAndAreStoredInCelsius()
        {
            using var session = new AppSession();
            await session.StartAsync();
            var room = new RoomEditViewModel(session.Get<IRoomService>(), session.Get<IConfigurationService>());

            room.TemperatureLimitMinPicker.SetValue(21);
            room.HumidityLimitMaxPicker.SetValue(40);
            room.TemperatureGradientLimit = 12.34;
            room.TemperatureUnit = TemperatureUnit.Fahrenheit;

            Assert.Equal(22, room.TemperatureLimitMaxPicker.Items.Min(x => x.ValueC));
            Assert.Equal(39, room.HumidityLimitMinPicker.ItemsList.Max(x => x.Item1));
            Assert.Equal("70 °F", room.TemperatureLimitMinPicker.SelectedItem.ValueWithUnit);
            Assert.Equal(10.0, room.TemperatureGradientLimit);
            var model = room.CreateRoomModel();
            Assert.Equal(21, model.TemperatureLimitMin);
            Assert.Equal(TemperatureUnit.Fahrenheit, model.TemperatureUnit);
        }
    }
}
