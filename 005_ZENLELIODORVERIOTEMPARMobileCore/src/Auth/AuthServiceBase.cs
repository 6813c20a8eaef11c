/*
 * Signs a user in or up with an interactive MSAL token request and returns the account's unique
 * id, or an empty string when no token is obtained. The constructor builds two authorities from
 * configuration and one public client application. LoginAsync and RegisterAsync both go through
 * AcquireUserObjectId and differ only in the authority chosen. Subclasses supply the
 * platform-specific interactive call, and any exception it throws is caught here.
 */
using Microsoft.Identity.Client;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Configuration;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Auth
{
    public abstract class AuthServiceBase : IAuthService
    {
        private readonly string _authoritySignIn;
        private readonly string _authoritySignUp;
        private readonly string[] _scopes;

        /// <summary>
        /// Built once in the constructor and shared with subclasses for their interactive calls.
        /// </summary>
        protected readonly IPublicClientApplication PublicClientApplication;

        /// <summary>
        /// Implemented per platform; a null result counts as a failed sign-in and yields an empty
        /// id.
        /// </summary>
        protected abstract Task<AuthenticationResult> AcquireTokenInteractiveOnPlatformAsync(
            IEnumerable<string> scopes,
            string authority,
            Prompt prompt);

        protected AuthServiceBase(IConfigurationService configurationService)
        {
            _authoritySignIn = configurationService.ZenlelioIdAdInstance + "/" + configurationService.ZenlelioIdSignInPolicy;
            _authoritySignUp = configurationService.ZenlelioIdAdInstance + "/" + configurationService.ZenlelioIdSignUpPolicy;
            _scopes = new string[] { "" };

            // A public client holds no secret: none is sent with the authorization request.
            PublicClientApplication = PublicClientApplicationBuilder
                .Create(configurationService.ZenlelioIdClientId)
                .WithExtraQueryParameters("response_mode=query")
                .Build();
        }

        public async Task<string> LoginAsync()
        {
            string userId = await AcquireUserObjectId(false);
            return userId;
        }

        public async Task<string> RegisterAsync()
        {
            string userId = await AcquireUserObjectId(true);
            return userId;
        }

        /// <summary>
        /// register selects the sign-up authority instead of sign-in; Prompt.ForceLogin asks the
        /// user for credentials on every call.
        /// </summary>
        private async Task<string> AcquireUserObjectId(bool register)
        {
            string userObjectId = string.Empty;

            MsalException exception = null;
            string[] scopes = _scopes;
            try
            {
                string authority = register ? _authoritySignUp : _authoritySignIn;
                var authenticationResult = await this.AcquireTokenInteractiveOnPlatformAsync(
                    scopes,
                    authority,
                    Prompt.ForceLogin);

                if (authenticationResult != null) 
                {
                    userObjectId = authenticationResult.UniqueId;
                }
            }
            catch (MsalException msalException)
            {
                exception = msalException;
            }
            catch (Exception)
            {
                // no users are signed in
            }

            // Every branch below is empty, so an MSAL error with any message still ends with the
            // empty id being returned.
            if (exception != null)
            {
                if (string.IsNullOrEmpty(exception.Message))
                {
                    // could not acquire token
                }
                else if (exception.Message.Contains("AADB2C90118"))
                {
                    // forget password pressed
                }
                else
                {
                    // could not acquire token
                }
            }

            return userObjectId;
        }

    }
}
