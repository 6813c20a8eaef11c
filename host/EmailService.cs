using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Email;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Host
{
    /// <summary>
    /// Hands the message to the phone's mail app as a mailto link.
    /// </summary>
    public class EmailService : EmailServiceBase
    {
        public override Task ComposeAsync(EmailMessage message)
        {
            Device.OpenUri(new Uri(GetMailToUri(message)));
            return Task.CompletedTask;
        }
    }
}
