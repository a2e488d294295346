using System;
using NLog;
using NLog.Config;
using NLog.Targets;
using Sentry;

namespace Zenmevel.Main;

/// <summary>
/// The program's logging: NLog to a file and, through SentryLogTarget, to Sentry breadcrumbs.
/// Sentry is enabled only when a DSN is given; without one the breadcrumbs are dropped.
/// </summary>
internal static class LoggingSetup
{
    public static IDisposable Configure(string logFile, string sentryDsn)
    {
        LogManager.Configuration = CreateConfiguration(logFile);
        return SentrySdk.Init(options => options.Dsn = sentryDsn ?? "");
    }

    internal static LoggingConfiguration CreateConfiguration(string logFile)
    {
        var config = new LoggingConfiguration();
        config.AddRule(LogLevel.Debug, LogLevel.Fatal, new FileTarget("file") { FileName = logFile });
        config.AddRule(LogLevel.Debug, LogLevel.Fatal, new SentryLogTarget { Name = "sentry", Layout = "${logger}: ${message}" });
        return config;
    }
}
