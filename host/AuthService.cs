/*
 * Supplies the platform step of the base class's interactive sign-in. It passes the scopes and
 * authority to SignInService on a thread-pool thread.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using SignInStandIn;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Auth;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Configuration;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Host
{
    /// <summary>
    /// The interactive sign-in of this platform, answered by the sign-in stand-in.
    /// </summary>
    public class AuthService : AuthServiceBase
    {
        public AuthService(IConfigurationService configurationService) : base(configurationService)
        {
        }

        protected override Task<AuthenticationResult> AcquireTokenInteractiveOnPlatformAsync(IEnumerable<string> scopes, string authority, Prompt prompt)
        {
            // Task.Run moves the call off the caller's thread; the prompt argument is not passed
            // on.
            return Task.Run(() => SignInService.AcquireTokenInteractive(scopes, authority));
        }
    }
}
