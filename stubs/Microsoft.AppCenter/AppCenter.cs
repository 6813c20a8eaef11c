// Stand-in for Microsoft.AppCenter (an analytics service, not served here). Nothing starts it, so
// it stays unconfigured.
using System;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static bool Configured => false;

        public static Task<Guid?> GetInstallIdAsync() => Task.FromResult<Guid?>(null);
    }
}
