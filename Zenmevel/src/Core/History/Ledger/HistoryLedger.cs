using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using NLog;

namespace Zenmevel.Core.History.Ledger
{
    /// <summary>
    /// Names of the ledger's files: one "yyyy-MM.jsonl" per month in the "HistoryLedger" folder.
    /// </summary>
    internal static class LedgerFileNames
    {
        public const string FolderName = "HistoryLedger";
        public const string Extension = ".jsonl";

        public static string GetMonthKey(DateTime time)
        {
            return time.ToString("yyyy-MM", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// The history ledger: every entry is appended as one JSON line (UTF-8, no BOM) to the file of
    /// the month of its time. Readers get the entries of all months, oldest file first.
    /// </summary>
    internal sealed class HistoryLedger
    {
        static readonly ILogger Log = LogManager.GetCurrentClassLogger();
        static readonly Encoding Utf8 = new UTF8Encoding(false);

        readonly object _lock = new object();

        public HistoryLedger(string folder)
        {
            Folder = folder;
        }

        /// <summary>
        /// One id for this run of the program, written into each entry.
        /// </summary>
        public static string CurrentSession { get; } = Guid.NewGuid().ToString("N");

        public string Folder { get; }

        /// <summary>
        /// Raised after an entry was written.
        /// </summary>
        public event Action<LedgerEntry> Appended;

        public string GetMonthFilePath(DateTime time)
        {
            return Path.Combine(Folder, LedgerFileNames.GetMonthKey(time) + LedgerFileNames.Extension);
        }

        public void Append(LedgerEntry entry)
        {
            try
            {
                lock (_lock)
                {
                    Directory.CreateDirectory(Folder);
                    File.AppendAllText(GetMonthFilePath(entry.LocalTime),
                        JsonConvert.SerializeObject(entry, Formatting.None) + "\n", Utf8);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to append to the history ledger");
                return;
            }
            finally
            {
                entry.CompletionSignal?.Set();
            }

            Appended?.Invoke(entry);
        }

        public List<LedgerEntry> ReadAll()
        {
            var entries = new List<LedgerEntry>();
            lock (_lock)
            {
                if (!Directory.Exists(Folder))
                    return entries;

                foreach (var file in Directory.GetFiles(Folder, "*" + LedgerFileNames.Extension).OrderBy(f => f, StringComparer.Ordinal))
                {
                    foreach (var line in File.ReadAllLines(file, Utf8))
                    {
                        if (string.IsNullOrWhiteSpace(line))
                            continue;
                        try
                        {
                            var entry = JsonConvert.DeserializeObject<LedgerEntry>(line);
                            if (entry != null)
                                entries.Add(entry);
                        }
                        catch (JsonException e)
                        {
                            Log.Warn(e, "Skipped a malformed line of {0}", file);
                        }
                    }
                }
            }

            return entries;
        }

        public void Clear()
        {
            lock (_lock)
            {
                if (!Directory.Exists(Folder))
                    return;
                foreach (var file in Directory.GetFiles(Folder, "*" + LedgerFileNames.Extension))
                    File.Delete(file);
            }
        }
    }
}
