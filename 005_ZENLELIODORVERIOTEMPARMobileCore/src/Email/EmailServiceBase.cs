/*
 * Builds a mailto URI from an email message, while subclasses supply the actual compose step.
 * Body, subject, to, cc and bcc are added in that order when present, each value percent-escaped,
 * then joined with ampersands.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Essentials;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Email
{
    public abstract class EmailServiceBase : IEmailService
    {
        public abstract Task ComposeAsync(EmailMessage message);

        protected static string GetMailToUri(EmailMessage message)
        {
            // Only non-plain bodies are rejected. A null message passes this check and yields a
            // bare mailto: URI.
            if (message != null && message.BodyFormat != EmailBodyFormat.PlainText)
            {
                throw new FeatureNotSupportedException("Only EmailBodyFormat.PlainText is supported if no email account is set up.");
            }

            var uri = new List<string>();

            if (!string.IsNullOrEmpty(message?.Body))
            {
                uri.Add("body=" + Uri.EscapeDataString(message.Body));
            }

            if (!string.IsNullOrEmpty(message?.Subject))
            {
                uri.Add("subject=" + Uri.EscapeDataString(message.Subject));
            }

            if (message?.To?.Count > 0)
            {
                // The recipients are joined with commas before escaping, so the commas are escaped
                // too.
                uri.Add("to=" + Uri.EscapeDataString(String.Join(",", message.To)));
            }

            if (message?.Cc?.Count > 0)
            {
                uri.Add("cc=" + Uri.EscapeDataString(String.Join(",", message.Cc)));
            }

            if (message?.Bcc?.Count > 0)
            {
                uri.Add("bcc=" + Uri.EscapeDataString(String.Join(",", message.Bcc)));
            }

            var mailToUri = "mailto:";
            // With no fields set, no question mark is added.
            if (uri.Count > 0)
            {
                mailToUri += "?" + String.Join("&", uri);
            }

            return mailToUri;
        }
    }
}
