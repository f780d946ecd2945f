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

namespace UnityEngine.Analytics
{
    /// <summary>The analytics service's data privacy page: the stand-in answers with a placeholder address for this app.</summary>
    public static class DataPrivacy
    {
        public static void FetchPrivacyUrl(System.Action<string> success, System.Action<string> failure = null) =>
            success?.Invoke("https://privacy.invalid/analytics?app=" + System.Uri.EscapeDataString(Application.productName));
    }
}
