/*
 * Sends each NLog event to Sentry as a breadcrumb: the rendered layout becomes the message, and
 * the level is mapped from the NLog level.
 */
using NLog;
using NLog.Targets;
using Sentry;

namespace Zenmevel.Main;

public class SentryLogTarget : TargetWithLayout
{
    protected override void Write(LogEventInfo logEvent)
    {
        SentrySdk.AddBreadcrumb(Layout.Render(logEvent), StringResources.GetString(18088), level: GetSentryBreadcrumbLevel(logEvent.Level));
    }

    private static BreadcrumbLevel GetSentryBreadcrumbLevel(LogLevel level)
    {
        if (level == LogLevel.Trace)
        {
            return BreadcrumbLevel.Debug;
        }

        // Ordinal minus 2 is cast to the enum; Info, ordinal 2, gives 0, while Trace would give -2
        // and is handled above.
        return (BreadcrumbLevel)(level.Ordinal - 2);
    }
}
