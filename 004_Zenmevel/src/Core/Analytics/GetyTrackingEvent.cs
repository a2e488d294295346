namespace Zenmevel.Core.Analytics
{
    // Trigger values sent with the Gety hand-off tracking events.
    public static class GetyTrackingEvent
    {
        public const string TriggerQuotaExceeded = "quota_exceeded";
        public const string TriggerCapNotice = "cap_notice";
        public const string TriggerContentIntent = "content_intent";
        public const string TriggerRepeatedMiss = "repeated_miss";
        public const string TriggerShortcut = "shortcut";
    }
}
