/*
 * Defines the shape of one history ledger line and of the item it points at, mapped to JSON
 * through Newtonsoft attributes so that each property gets a short key. Properties marked to
 * ignore nulls are left out of a line when unset. Version, time, kind, rank and origin are always
 * written. A static helper turns a DateTime into the millisecond value stored under "t", and
 * LocalTime turns it back so that entries can be grouped by month.
 */
using System;
using System.Threading;
using Newtonsoft.Json;

namespace Zenmevel.Core.History.Ledger
{
    /// <summary>
    /// One JSONL line in the on-disk history ledger.
    /// v = schema version; t = unix time in milliseconds.
    /// </summary>
    internal sealed class LedgerEntry
    {
        public const int CurrentVersion = 1;

        /// <summary>
        /// Starts at CurrentVersion, so a newly built entry carries the current schema without the
        /// caller setting it. Reading an older line replaces it with the stored value.
        /// </summary>
        private int v = CurrentVersion;
        private long t;
        private string kind;
        private string surface;
        private LedgerItem item;
        private string query;
        /// <summary>
        /// The default of -1 marks an entry with no rank. This property has no null handling, so
        /// the -1 is still written to the line.
        /// </summary>
        private int rank = -1;
        private string action;
        private string param;
        private string session;
        /// <summary>
        /// This default comes from a string resource. Entries built by the migrator replace it with
        /// their own origin.
        /// </summary>
        private string origin = StringResources.GetString(54365);
        private double? ttl;
        private ManualResetEventSlim complete;

        [JsonProperty("v")]
        public int SchemaVersion
        {
            get => v;
            set => v = value;
        }

        [JsonProperty("t")]
        public long UnixTime
        {
            get => t;
            set => t = value;
        }

        [JsonProperty("kind")]
        public string Kind
        {
            get => kind;
            set => kind = value;
        }

        [JsonProperty("surface", NullValueHandling = NullValueHandling.Ignore)]
        public string Surface
        {
            get => surface;
            set => surface = value;
        }

        [JsonProperty("item", NullValueHandling = NullValueHandling.Ignore)]
        public LedgerItem Item
        {
            get => item;
            set => item = value;
        }

        [JsonProperty("query", NullValueHandling = NullValueHandling.Ignore)]
        public string Query
        {
            get => query;
            set => query = value;
        }

        [JsonProperty("rank")]
        public int Rank
        {
            get => rank;
            set => rank = value;
        }

        [JsonProperty("action", NullValueHandling = NullValueHandling.Ignore)]
        public string Action
        {
            get => action;
            set => action = value;
        }

        [JsonProperty("params", NullValueHandling = NullValueHandling.Ignore)]
        public string Parameters
        {
            get => param;
            set => param = value;
        }

        [JsonProperty("session", NullValueHandling = NullValueHandling.Ignore)]
        public string Session
        {
            get => session;
            set => session = value;
        }

        [JsonProperty("origin")]
        public string Origin
        {
            get => origin;
            set => origin = value;
        }

        [JsonProperty("ttl", NullValueHandling = NullValueHandling.Ignore)]
        public double? Ttl
        {
            get => ttl;
            set => ttl = value;
        }

        /// <summary>
        /// UnixTime converted back to a local DateTime.
        /// </summary>
        public DateTime LocalTime => DateTimeOffset.FromUnixTimeMilliseconds(UnixTime).LocalDateTime;

        /// <summary>
        /// An Unspecified DateTime is treated as local wall-clock time before conversion, so legacy
        /// times with no kind are read in this machine's time zone. Utc and Local values convert by
        /// their own kind.
        /// </summary>
        public static long ToUnixMilliseconds(DateTime value)
        {
            var utc = value.Kind == DateTimeKind.Unspecified
                ? DateTime.SpecifyKind(value, DateTimeKind.Local)
                : value;
            return new DateTimeOffset(utc).ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// This property is internal and has no JsonProperty attribute, so Json.NET's default
        /// serialization skips it and the signal never appears in a ledger line.
        /// </summary>
        internal ManualResetEventSlim CompletionSignal
        {
            get => complete;
            set => complete = value;
        }
    }

    /// <summary>
    /// Type and Id are always written, as null when unset. Name is left out when it is null.
    /// </summary>
    internal sealed class LedgerItem
    {
        private string type;
        private string id;
        private string name;

        [JsonProperty("type")]
        public string Type
        {
            get => type;
            set => type = value;
        }

        [JsonProperty("id")]
        public string Id
        {
            get => id;
            set => id = value;
        }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name
        {
            get => name;
            set => name = value;
        }
    }
}
