// Stand-in for Unity Analytics (an outside service): a custom event is printed, not sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var data = eventData == null ? "" : string.Join(", ", eventData.Select(e => $"{e.Key}={e.Value}"));
            Debug.Log($"Analytics: {customEventName} {data}");
            return AnalyticsResult.Ok;
        }
    }
}
