// Stand-in for Microsoft.AppCenter.Analytics (an analytics service, not served here): events go
// nowhere.
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
        }
    }
}
