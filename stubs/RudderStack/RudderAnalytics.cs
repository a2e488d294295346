/*
 * Stand-in for the RudderStack .NET analytics SDK (RudderAnalytics, RudderConfig, Logger), with
 * only the members the program calls. It keeps identify and track calls in a queue that
 * FlushAsync empties; it sends nothing over the network.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RudderStack
{
    public class RudderConfig
    {
        public RudderConfig(string dataPlaneUrl)
        {
            DataPlaneUrl = dataPlaneUrl;
        }

        public string DataPlaneUrl { get; }
    }

    public static class Logger
    {
        public enum Level
        {
            Debug,
            Info,
            Warn,
            Error
        }

        public delegate void LogHandler(Level level, string message, IDictionary<string, object> properties);

        public static event LogHandler Handlers;

        internal static void Log(Level level, string message, IDictionary<string, object> properties = null)
        {
            Handlers?.Invoke(level, message, properties);
        }
    }

    public static class RudderAnalytics
    {
        public static RudderClient Client { get; private set; }

        public static void Initialize(string writeKey, RudderConfig config)
        {
            Client = new RudderClient(writeKey, config);
            Logger.Log(Logger.Level.Info, "Initialized for " + config.DataPlaneUrl);
        }
    }

    public class RudderClient
    {
        private readonly object sync = new object();
        private readonly List<(string Kind, string UserId, string Event, IDictionary<string, object> Properties)> queue = new();

        internal RudderClient(string writeKey, RudderConfig config)
        {
            WriteKey = writeKey;
            Config = config;
        }

        public string WriteKey { get; }

        public RudderConfig Config { get; }

        public void Identify(string userId, IDictionary<string, object> traits)
        {
            Enqueue("identify", userId, null, traits);
        }

        public void Track(string userId, string eventName, IDictionary<string, object> properties)
        {
            Enqueue("track", userId, eventName, properties);
        }

        public Task FlushAsync()
        {
            int count;
            lock (sync)
            {
                count = queue.Count;
                queue.Clear();
            }

            Logger.Log(Logger.Level.Debug, $"Flushed {count} message(s)");
            return Task.CompletedTask;
        }

        private void Enqueue(string kind, string userId, string eventName, IDictionary<string, object> properties)
        {
            if (string.IsNullOrEmpty(userId))
                throw new ArgumentException("A user id is required.", nameof(userId));
            lock (sync)
            {
                queue.Add((kind, userId, eventName, properties == null ? null : new Dictionary<string, object>(properties)));
            }

            Logger.Log(Logger.Level.Debug, $"Enqueued {kind} {eventName}", properties);
        }
    }
}
