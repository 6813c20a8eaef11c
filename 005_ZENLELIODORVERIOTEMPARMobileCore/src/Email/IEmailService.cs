/*
 * Declares one async method that composes a Xamarin.Essentials EmailMessage.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Email
{
    public interface IEmailService
    {
        Task ComposeAsync(EmailMessage message);
    }
}
