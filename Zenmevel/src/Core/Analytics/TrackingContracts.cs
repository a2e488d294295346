using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Zenmevel.Core.Analytics
{
    /// <summary>An event the program reports; its public properties are the event's data.</summary>
    public interface ITrackingEvent
    {
        [JsonProperty("type")]
        string Type { get; }
    }

    public interface ITrackingEventListener
    {
        void OnTrackingEvent(ITrackingEvent trackingEvent);
    }

    public interface ITrackingEventHub
    {
        void Track(ITrackingEvent trackingEvent);
    }

    public interface IAnalyticsClient
    {
        void Identify(string userId, IDictionary<string, object> properties);

        void Group(string userId, string groupId, string groupType, IDictionary<string, object> properties);

        void Track(string userId, string eventName, IDictionary<string, object> properties);

        Task FlushAsync();
    }

    public class ExecuteSearchItemTrackingEvent : ITrackingEvent
    {
        public string Type => "execute_search_item";

        [JsonProperty("source_type")]
        public string SourceType { get; set; }

        [JsonProperty("index")]
        public int? Index { get; set; }

        [JsonProperty("query_len")]
        public int QueryLen { get; set; }

        [JsonProperty("item_type")]
        public string ItemType { get; set; }
    }

    public class ShowPopupMenuTrackingEvent : ITrackingEvent
    {
        public string Type => "show_popup_menu";

        [JsonProperty("source_type")]
        public string SourceType { get; set; }
    }

    public class ExecuteMenuItemTrackingEvent : ITrackingEvent
    {
        public string Type => "execute_menu_item";

        [JsonProperty("menu_type")]
        public string MenuType { get; set; }

        [JsonProperty("task_type")]
        public string TaskType { get; set; }

        [JsonProperty("item_type")]
        public string ItemType { get; set; }
    }

    public class ShowSearchBarTrackingEvent : ITrackingEvent
    {
        public const string TriggerTypeHotkey = "hotkey";
        public const string TriggerTypeTypeInList = "type_in_list";

        public string Type => "show_search_bar";

        [JsonProperty("trigger_type")]
        public string TriggerType { get; set; }
    }

    public class FileSearchWindowOpenTrackingEvent : ITrackingEvent
    {
        public string Type => "file_search_window_open";

        [JsonProperty("source")]
        public string Source { get; set; }

        [JsonProperty("query_len")]
        public int QueryLen { get; set; }
    }

    /// <summary>The trigger values of the Gety hand-off events.</summary>
    public static class GetyTrackingEvent
    {
        public const string TriggerQuotaExceeded = "quota_exceeded";
        public const string TriggerCapNotice = "cap_notice";
        public const string TriggerContentIntent = "content_intent";
        public const string TriggerRepeatedMiss = "repeated_miss";
        public const string TriggerShortcut = "shortcut";
    }
}
