/*
 * Sends app analytics to RudderStack and routes tracking events to listeners.
 * RudderAnalyticsClient initializes RudderStack in its constructor, forwards identify, track and
 * flush calls to RudderAnalytics.Client, and writes RudderStack's own log output to NLog at debug
 * level. TrackingEventHub passes each event it receives to every listener it was built with. The
 * extension methods build specific events and hand them to a hub. The remaining classes are event
 * types: each takes its Type from the string resources and names its payload fields for JSON.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RudderStack;

namespace Zenmevel.Core.Analytics
{
    class RudderAnalyticsClient : IAnalyticsClient
    {
        private static readonly NLog.ILogger s_logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Adds each property to the message as an indented "key: value" entry, followed by a
        /// resource string. With null properties only the message is logged. Every RudderStack
        /// level is written at NLog's debug level.
        /// </summary>
        private static void RudderStackLog(Logger.Level level, string log, IDictionary<string, object> properties)
        {
            if (properties != null)
            {
                foreach (var key in properties.Keys)
                {
                    log += $"    {key}: {properties[key]}" + StringResources.GetString(38779);
                }
            }

            s_logger.Debug($"RudderStack ({level}): {log}");
        }

        public RudderAnalyticsClient()
        {
            // The handler is attached before Initialize, so log output produced while RudderStack
            // starts up also reaches NLog.
            Logger.Handlers += RudderStackLog;

            RudderAnalytics.Initialize(StringResources.GetString(36989),
                new RudderConfig(StringResources.GetString(36953)));
        }

        public void Identify(string userId, IDictionary<string, object> properties)
        {
            RudderAnalytics.Client.Identify(userId, properties);
        }

        /// <summary>
        /// Group calls are accepted and discarded, so nothing reaches RudderStack for them.
        /// </summary>
        public void Group(string userId, string groupId, string groupType, IDictionary<string, object> properties)
        {
            // Ignore.
        }

        public void Track(string userId, string eventName, IDictionary<string, object> properties)
        {
            RudderAnalytics.Client.Track(userId, eventName, properties);
        }

        public Task FlushAsync()
        {
            return RudderAnalytics.Client.FlushAsync();
        }
    }

    public class TrackingEventHub : ITrackingEventHub
    {
        /// <summary>
        /// Holds a copy of the listeners made at construction. Changes to the source sequence after
        /// that are not seen.
        /// </summary>
        private readonly List<ITrackingEventListener> _trackingEventListeners = new List<ITrackingEventListener>();

        /// <summary>
        /// Construct
        /// </summary>
        /// <param name="trackingEventListeners">
        /// All registered <see cref="ITrackingEventListener"/> implementations.
        /// </param>
        public TrackingEventHub(IEnumerable<ITrackingEventListener> trackingEventListeners)
        {
            // The sequence is enumerated once here. A null argument makes AddRange throw.
            _trackingEventListeners.AddRange(trackingEventListeners);
        }

        /// <summary>
        /// Calls the listeners one after another, in their stored order, on the caller's thread. If
        /// a listener throws, the listeners after it are not called for that event.
        /// </summary>
        public void Track(ITrackingEvent trackingEvent)
        {
            foreach (var listener in _trackingEventListeners)
            {
                listener.OnTrackingEvent(trackingEvent);
            }
        }
    }

    public static class TrackingEventHubExtensions
    {
        public static void TrackSearchItemExecution(this ITrackingEventHub trackingEventHub,
            Search.ISearchItem item, string query, int? index, string sourceType)
        {
            // Items that return no analytics info produce no event.
            var analyticsInfo = item.GetAnalyticsInfo();
            if (analyticsInfo == null)
            {
                return;
            }

            // A null query gives a QueryLen of 0, and a query "abc" gives 3. Index is passed
            // through as given and can be null.
            var trackingEvent = new ExecuteSearchItemTrackingEvent
            {
                SourceType = sourceType,
                Index = index,
                QueryLen = query?.Length ?? 0
            };
            // ItemType is set only when the info has an "item_type" entry. If that entry is not a
            // string, the "as" cast leaves ItemType null.
            if (analyticsInfo.TryGetValue("item_type", out var trackingItemType))
            {
                trackingEvent.ItemType = trackingItemType as string;
            }

            trackingEventHub.Track(trackingEvent);
        }

        public static void TrackShowPopupMenu(this ITrackingEventHub trackingEventHub, string sourceType)
        {
            trackingEventHub.Track(new ShowPopupMenuTrackingEvent { SourceType = sourceType });
        }
    }

    /// <summary>
    /// Only properties marked with JsonProperty carry their snake_case names in JSON output. Type
    /// is the event name, read from the string resources.
    /// </summary>
    public class LauncherRecommendationImpressionTrackingEvent : ITrackingEvent
    {
        public string Type => StringResources.GetString(37249);

        [JsonProperty("item_count")]
        public int ItemCount { get; set; }

        [JsonProperty("source_kinds")]
        public Dictionary<string, int> SourceKinds { get; set; }
    }

    public class AutoQuickSwitchTrackingEvent : ITrackingEvent
    {
        public string Type => StringResources.GetString(36367);
    }

    public class ShowProPageTrackingEvent : ITrackingEvent
    {
        public string Type => StringResources.GetString(36422);
    }

    public class TutorialCloseTrackingEvent : ITrackingEvent
    {
        public string Type => StringResources.GetString(36660);
    }

    public class ProActivateLicenseTrackingEvent : ITrackingEvent
    {
        public string Type => StringResources.GetString(36469);
    }

    public class GetyHandoffShownTrackingEvent : ITrackingEvent
    {
        public string Type => StringResources.GetString(35002);

        [JsonProperty("trigger")]
        public string Trigger { get; set; }

        [JsonProperty("variant")]
        public string Variant { get; set; }
    }

    public class GetyHandoffClickedTrackingEvent : ITrackingEvent
    {
        public string Type => StringResources.GetString(36723);

        [JsonProperty("trigger")]
        public string Trigger { get; set; }

        [JsonProperty("variant")]
        public string Variant { get; set; }

        [JsonProperty("destination")]
        public string Destination { get; set; }
    }

    public class GetyHandoffDismissedTrackingEvent : ITrackingEvent
    {
        public string Type => StringResources.GetString(34966);

        [JsonProperty("trigger")]
        public string Trigger { get; set; }

        [JsonProperty("variant")]
        public string Variant { get; set; }

        /// <summary>
        /// The count of dismissals is sent along with the trigger and variant that were shown.
        /// </summary>
        [JsonProperty("dismiss_count")]
        public int DismissCount { get; set; }
    }

    public class GetyHandoffDisabledTrackingEvent : ITrackingEvent
    {
        public string Type => StringResources.GetString(35063);

        [JsonProperty("source")]
        public string Source { get; set; }
    }
}
