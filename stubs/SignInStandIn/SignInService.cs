// Stand-in for the interactive sign-in of the identity service (Azure AD B2C), which cannot be
// reached from here. The account that signs in is named by the environment variable
// TEMPAR_SIGNIN_ACCOUNT, and that name is its unique id; when the variable is unset the user
// cancels the sign-in.
using System;
using System.Collections.Generic;
using Microsoft.Identity.Client;

namespace SignInStandIn
{
    public static class SignInService
    {
        public const string AccountVariable = "TEMPAR_SIGNIN_ACCOUNT";

        public static AuthenticationResult AcquireTokenInteractive(IEnumerable<string> scopes, string authority)
        {
            var account = Environment.GetEnvironmentVariable(AccountVariable);
            Console.WriteLine($"[sign-in] {authority}: {(string.IsNullOrEmpty(account) ? "cancelled" : account)}");
            if (string.IsNullOrEmpty(account))
            {
                throw new MsalClientException(MsalError.AuthenticationCanceledError, "User canceled authentication.");
            }

            var now = DateTimeOffset.Now;
            return new AuthenticationResult(
                accessToken: string.Empty,
                isExtendedLifeTimeToken: false,
                uniqueId: account,
                expiresOn: now.AddHours(1),
                extendedExpiresOn: now.AddHours(1),
                tenantId: null,
                account: null,
                idToken: null,
                scopes: scopes,
                correlationId: Guid.NewGuid());
        }
    }
}
