/*
 * Converts two legacy JSON history stores, one of searches and one of path visits, into JSONL
 * ledger files split by month. A marker file records the run so that it is not repeated. Migrate
 * uses the marker and the presence of legacy files to choose between doing nothing, only archiving
 * files, writing an empty marker, or running DoMigrate. DoMigrate reads both inputs, including
 * earlier .migrated archives, and filters and links the rows. WriteSortedByMonth then swaps in a
 * staged ledger, after which the marker is written and the inputs are renamed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Zenmevel.Core.History.Ledger;
using Zenmevel.Core.Utils;
using NLog;
using Newtonsoft.Json;

namespace Zenmevel.Core.History.Migration
{
    /// <summary>
    /// One-shot migrator from the legacy JSON history files (search history +
    /// path history) into the JSONL ledger.
    /// Guarded by a marker file. Returns false on failure.
    /// </summary>
    internal sealed class HistoryMigrator
    {
        /// <summary>
        /// Marker-file name written by <see cref="Migrate"/> after the legacy
        /// history has been folded into the new ledger.
        /// </summary>
        public const string MarkerFileName = "migration-done.json";

        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();

        private readonly string _appLogsRoot;
        private readonly string _legacyQueryHistoryPath;
        private readonly string _legacyPathHistoryPath;
        private readonly int _retentionMonths;
        /// <summary>
        /// This is the largest gap allowed between a search and a path visit for the two to be
        /// merged into one entry.
        /// </summary>
        private readonly TimeSpan _pathLinkWindow = TimeSpan.FromSeconds(2);

        public HistoryMigrator(
            string appLogsRoot,
            string legacyQueryHistoryPath,
            string legacyPathHistoryPath,
            int retentionMonths = 12)
        {
            _appLogsRoot = appLogsRoot;
            _legacyQueryHistoryPath = legacyQueryHistoryPath;
            _legacyPathHistoryPath = legacyPathHistoryPath;
            _retentionMonths = retentionMonths;
        }

        public string MarkerPath => Path.Combine(_appLogsRoot, MarkerFileName);

        /// <summary>
        /// Returns true when the migration ran, was already done, or had nothing to migrate. It
        /// returns false only when an exception escapes. A failure before WriteMarker leaves no
        /// marker, so the next call starts over.
        /// </summary>
        public bool Migrate(DateTime now)
        {
            try
            {
                Directory.CreateDirectory(_appLogsRoot);

                // Only the live legacy paths count here. Archived .migrated copies are checked
                // separately by HasAnyLegacyFiles.
                var hasLegacyInput =
                    File.Exists(_legacyQueryHistoryPath) || File.Exists(_legacyPathHistoryPath);

                if (File.Exists(MarkerPath))
                {
                    // Marker already written: only archive legacy files that are still around.
                    if (!hasLegacyInput)
                    {
                        return true;
                    }

                    Log.Warn(
                        "Migration marker exists but legacy inputs remain; resuming migration to consume leftover legacy files");
                    // The leftover files are renamed without being read into the ledger again.
                    ConsumeLeftoverLegacyFiles();
                    return true;
                }

                // The full migration still runs when only .migrated archives remain, because
                // GetInputCandidates yields them too. An empty marker is written only when neither
                // live nor archived files exist.
                if (!hasLegacyInput && !HasAnyLegacyFiles())
                {
                    WriteMarker(now, new MigrationStats(), isEmpty: true);
                    return true;
                }

                var stats = DoMigrate(now);
                // The marker is written before the inputs are renamed, so its hash map is keyed by
                // their original file names. ConsumeLegacyFile swallows rename errors, so a file
                // that fails to rename sends the next run down the marker branch, which tries the
                // rename again.
                WriteMarker(now, stats, isEmpty: false);
                ConsumeLeftoverLegacyFiles();

                Log.Info(
                    "Migration done: queries={0}, pathsTotal={1}, rowsWritten={2}, pathsLinked={3}, beyondRetention={4}, malformedSkipped={5}",
                    stats.KeywordsRead,
                    stats.PathsRead,
                    stats.EntriesWritten,
                    stats.Matched,
                    stats.Expired,
                    stats.Invalid);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Ledger migration failed; caller will fall back to legacy DB cleanup");
                return false;
            }
        }

        private MigrationStats DoMigrate(DateTime now)
        {
            var stats = new MigrationStats();

            // Anchor retention at the calendar start of (current month - (retention - 1)).
            var anchorFirstOfMonth = new DateTime(now.Year, now.Month, 1);
            // With retention 12, the window covers the current month and the eleven before it.
            // With retention 1, it starts on the first of the current month. With 0, AddMonths(1)
            // moves it to the first of next month, so every past row expires.
            var retentionStart = anchorFirstOfMonth.AddMonths(-(_retentionMonths - 1));

            var queryRows = new List<PendingEntry>();
            var seenQueryKeys = new HashSet<string>(StringComparer.Ordinal);
            foreach (var path in GetInputCandidates(_legacyQueryHistoryPath))
            {
                foreach (var row in ReadJsonArray<SearchHistoryEntry>(path, stats))
                {
                    stats.KeywordsRead++;
                    // Null elements and rows with no key count as invalid, after KeywordsRead has
                    // already counted them.
                    if (row?.HistoryKey == null) { stats.Invalid++; continue; }
                    if (row.Time < retentionStart) { stats.Expired++; continue; }

                    // A row is a duplicate only if it has the same tick count and the same type,
                    // id and keyword. A null part formats as empty text.
                    var dedupKey = string.Format(
                        CultureInfo.InvariantCulture,
                        "{0}|{1}|{2}|{3}",
                        row.Time.Ticks,
                        row.HistoryKey.Type,
                        row.HistoryKey.Id,
                        row.HistoryKey.UsedKeyword);
                    if (!seenQueryKeys.Add(dedupKey)) { stats.Duplicates++; continue; }

                    queryRows.Add(new PendingEntry { SearchTime = row.Time, Key = row.HistoryKey });
                }
            }

            var pathRows = new List<PathRecord>();
            var seenPathKeys = new HashSet<string>(StringComparer.Ordinal);
            foreach (var path in GetInputCandidates(_legacyPathHistoryPath))
            {
                foreach (var row in ReadJsonArray<HistoryPathDBItem>(path, stats))
                {
                    stats.PathsRead++;
                    if (string.IsNullOrEmpty(row?.Path)) { stats.Invalid++; continue; }
                    if (row.AccessTime < retentionStart) { stats.Expired++; continue; }

                    // Dedup and linking use the normalized path. The ledger keeps the original
                    // Path text of the first row seen.
                    var pathKey = PathStringHelpers.NormalizePath(row.Path);
                    var dedupKey = string.Format(
                        CultureInfo.InvariantCulture,
                        "{0}|{1}",
                        row.AccessTime.Ticks,
                        pathKey);
                    if (!seenPathKeys.Add(dedupKey)) { stats.Duplicates++; continue; }

                    pathRows.Add(new PathRecord
                    {
                        AccessTime = row.AccessTime,
                        Path = row.Path,
                        normalizedPath = pathKey,
                        IsFolder = row.IsFolder,
                        Source = row.Source,
                    });
                }
            }

            // Each group keeps the order in which the rows were read. A search therefore links to
            // the first unmatched visit in that order that falls within the window, not to the
            // nearest one.
            var pathRowsByKey = pathRows
                .GroupBy(p => p.normalizedPath, StringComparer.Ordinal)
                .ToDictionary(g => g.Key, g => g.ToList(), StringComparer.Ordinal);

            var output = new List<LedgerEntry>();

            foreach (var q in queryRows)
            {
                var isFile = string.Equals(q.Key.Type, "file", StringComparison.OrdinalIgnoreCase);
                var id = q.Key.Id;
                var isFolder = false;

                if (isFile && !string.IsNullOrEmpty(q.Key.Id))
                {
                    var queryPathKey = PathStringHelpers.NormalizePath(q.Key.Id);
                    if (pathRowsByKey.TryGetValue(queryPathKey, out var candidates))
                    {
                        // Example: a file search at 10:00:00.5 and an unmatched visit to the same
                        // normalized path at 10:00:01.9 are 1.4 s apart, which is within 2 s. The
                        // search takes the visit's Path and IsFolder, and the visit is not written
                        // on its own.
                        var match = candidates
                            .FirstOrDefault(p => !p.Matched && Distance(p.AccessTime, q.SearchTime) <= _pathLinkWindow);

                        if (match != null)
                        {
                            match.Matched = true;
                            id = match.Path;
                            isFolder = match.IsFolder;
                            stats.Matched++;
                        }
                    }
                }

                // This check runs after linking. Linking needs a non-empty Id, so a row rejected
                // here was never matched to a visit.
                if (string.IsNullOrEmpty(q.Key.Id))
                {
                    // A row with neither Id nor keyword is unusable; a keyword-only
                    // row is kept without an item.
                    if (string.IsNullOrEmpty(q.Key.UsedKeyword))
                    {
                        stats.Invalid++;
                        continue;
                    }

                    stats.KeywordOnly++;
                }

                // A file search becomes "folder" or "file" according to the linked visit, and
                // "file" when no visit was linked. Other types keep their legacy type and get no
                // Name.
                var queryItem = (!string.IsNullOrEmpty(q.Key.Id))
                    ? new LedgerItem
                    {
                        Type = isFile
                            ? (isFolder ? "folder" : "file")
                            : q.Key.Type,
                        Id = id,
                        Name = isFile
                            ? GetBaseName(id)
                            : null,
                    }
                    : null;

                // Surface is null, so it is left out of the line, while the -1 rank is still
                // written.
                var line = new LedgerEntry
                {
                    UnixTime = LedgerEntry.ToUnixMilliseconds(q.SearchTime),
                    Kind = "search",
                    Surface = null,
                    Item = queryItem,
                    Query = q.Key.UsedKeyword,
                    Rank = -1,
                    Parameters = q.Key.UsedParameters,
                    Origin = "migrated",
                };
                output.Add(line);
            }

            // Only visits that no search absorbed become path entries.
            foreach (var listRow in pathRows)
            {
                if (listRow.Matched) continue;

                // Surface is a resource-provided default when the visit has no Source; otherwise
                // it is the source prefixed with "path:".
                var line = new LedgerEntry
                {
                    UnixTime = LedgerEntry.ToUnixMilliseconds(listRow.AccessTime),
                    Kind = "path",
                    Surface = string.IsNullOrEmpty(listRow.Source) ? StringResources.GetString(57524) : "path:" + listRow.Source,
                    Item = new LedgerItem
                    {
                        Type = listRow.IsFolder ? "folder" : "file",
                        Id = listRow.Path,
                        Name = GetBaseName(listRow.Path),
                    },
                    Rank = -1,
                    Origin = "migrated",
                };
                output.Add(line);
            }

            // This count is taken before writing. Every entry lands in exactly one month file, so
            // it equals the total number of lines across those files.
            stats.EntriesWritten = output.Count;

            WriteSortedByMonth(output);
            return stats;
        }

        /// <summary>
        /// Builds the whole ledger in a staging directory and then replaces the target directory
        /// with it, so an interrupted write never leaves a partly written ledger under the target
        /// name.
        /// </summary>
        private void WriteSortedByMonth(List<LedgerEntry> entries)
        {
            var targetDirectory = Path.Combine(_appLogsRoot, "HistoryLedger");
            var stagingDirectory = Path.Combine(_appLogsRoot, "_migration-staging");

            // Clearing old staging files first keeps output from an interrupted earlier run out of
            // the new ledger.
            if (Directory.Exists(stagingDirectory))
            {
                Directory.Delete(stagingDirectory, recursive: true);
            }
            Directory.CreateDirectory(stagingDirectory);

            // Month keys come from each entry's local time, so an entry near a month boundary
            // lands in the month of this machine's time zone.
            foreach (var grouping in entries.GroupBy(e => LedgerFileNames.GetMonthKey(e.LocalTime)))
            {
                var monthPath = Path.Combine(stagingDirectory, grouping.Key + ".jsonl");
                using (var fs = new FileStream(monthPath, FileMode.Create, FileAccess.Write, FileShare.None))
                using (var writer = new StreamWriter(fs, new System.Text.UTF8Encoding(encoderShouldEmitUTF8Identifier: false)))
                {
                    // OrderBy is stable, so entries with equal times keep their list order, with
                    // search lines ahead of path lines.
                    foreach (var entry in grouping.OrderBy(e => e.UnixTime))
                    {
                        writer.WriteLine(JsonConvert.SerializeObject(entry, new JsonSerializerSettings
                        {
                            Formatting = Formatting.None,
                        }));
                    }

                    writer.Flush();
                    // Forces the bytes to disk before the directory swap below.
                    fs.Flush(flushToDisk: true);
                }
            }

            // Any existing ledger directory is replaced as a whole by the staged one, not merged
            // with it.
            if (Directory.Exists(targetDirectory))
            {
                Directory.Delete(targetDirectory, recursive: true);
            }

            Directory.Move(stagingDirectory, targetDirectory);
        }

        private void WriteMarker(
            DateTime now,
            MigrationStats stats,
            bool isEmpty)
        {
            // Sources maps each input's file name to its SHA-256 hex, or to "unavailable" when
            // hashing fails. In the empty case there are no inputs, so the map is empty.
            var marker = new MigrationMarker
            {
                MigratedAt = now.ToString("O", CultureInfo.InvariantCulture),
                IsEmpty = isEmpty,
                Sources = GetInputCandidates(_legacyQueryHistoryPath)
                    .Concat(GetInputCandidates(_legacyPathHistoryPath))
                    .ToDictionary(Path.GetFileName, ComputeFileSha256),
                Stats = stats,
            };

            File.WriteAllText(MarkerPath, JsonConvert.SerializeObject(marker, Formatting.Indented));
        }

        private void ConsumeLeftoverLegacyFiles()
        {
            ConsumeLegacyFile(_legacyQueryHistoryPath);
            ConsumeLegacyFile(_legacyPathHistoryPath);
        }

        /// <summary>
        /// Renames the file to path.migrated, replacing any older archive. Errors are logged and
        /// swallowed, so archiving never turns a migration into a failure.
        /// </summary>
        private static void ConsumeLegacyFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return;
            }

            try
            {
                var archivePath = path + ".migrated";
                if (File.Exists(archivePath))
                {
                    File.Delete(archivePath);
                }

                File.Move(path, archivePath);
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "Failed to consume legacy ndjson file: {0}", path);
            }
        }

        /// <summary>
        /// Yields the live file first and then its .migrated archive, so a rerun reads earlier
        /// archived input together with any new file. The dedup keys in DoMigrate absorb rows that
        /// appear in both.
        /// </summary>
        private IEnumerable<string> GetInputCandidates(string legacyPath)
        {
            if (string.IsNullOrEmpty(legacyPath))
            {
                yield break;
            }

            if (File.Exists(legacyPath))
            {
                yield return legacyPath;
            }

            var migratedPath = legacyPath + ".migrated";
            if (File.Exists(migratedPath))
            {
                yield return migratedPath;
            }
        }

        private bool HasAnyLegacyFiles()
        {
            return GetInputCandidates(_legacyQueryHistoryPath).Any() ||
                   GetInputCandidates(_legacyPathHistoryPath).Any();
        }

        /// <summary>
        /// Reads one JSON document, not line-delimited input. It scans tokens for the first
        /// property named data, at any depth, whose value is an array, converts each element to T,
        /// and stops after that array.
        /// </summary>
        private IEnumerable<T> ReadJsonArray<T>(string ndjsonPath, MigrationStats stats)
            where T : class
        {
            var results = new List<T>();

            try
            {
                using (var sr = File.OpenText(ndjsonPath))
                using (var reader = new JsonTextReader(sr))
                {
                    var serializer = JsonSerializer.CreateDefault();

                    while (reader.Read())
                    {
                        if (reader.TokenType != JsonToken.PropertyName ||
                            !string.Equals((string)reader.Value, "data", StringComparison.Ordinal)) continue;

                        // A data property whose value is not an array is skipped, and the outer
                        // scan goes on.
                        if (!reader.Read() || reader.TokenType != JsonToken.StartArray) continue;

                        while (reader.Read())
                        {
                            if (reader.TokenType == JsonToken.EndArray) break;

                            T item;
                            // The element is read as a token first. A failed conversion then
                            // leaves the reader past that element, so only that row is dropped and
                            // counted as invalid.
                            var row = Newtonsoft.Json.Linq.JToken.ReadFrom(reader);
                            try
                            {
                                item = row.ToObject<T>(serializer);
                            }
                            catch (JsonException)
                            {
                                stats.Invalid++;
                                continue;
                            }

                            results.Add(item);
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // A read or parse failure partway through is logged, and the rows collected before
                // it are still returned.
                Log.Warn(ex, "Reading legacy ndjson file failed: {0}", ndjsonPath);
            }

            return results;
        }

        /// <summary>
        /// Returns the absolute difference, so the window applies on both sides of the search time.
        /// </summary>
        private static TimeSpan Distance(DateTime first, DateTime second)
        {
            return first > second ? first - second : second - first;
        }

        /// <summary>
        /// Example: "a/b/c/" is trimmed to "a/b/c" and yields "c". A path with no separator is
        /// returned whole, minus any trailing separators.
        /// </summary>
        private static string GetBaseName(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var trimmed = path.TrimEnd('\\', '/');
            var idx = Math.Max(trimmed.LastIndexOf('\\'), trimmed.LastIndexOf('/'));
            return idx < 0
                ? trimmed
                : trimmed.Substring(idx + 1);
        }

        /// <summary>
        /// Returns the hash as uppercase hex with the dashes removed, or "unavailable" on any
        /// error.
        /// </summary>
        private static string ComputeFileSha256(string path)
        {
            try
            {
                using (var sha = SHA256.Create())
                using (var fs = File.OpenRead(path))
                {
                    return BitConverter.ToString(sha.ComputeHash(fs)).Replace("-", string.Empty);
                }
            }
            catch (Exception)
            {
                return "unavailable";
            }
        }

        private sealed class PendingEntry
        {
            public DateTime SearchTime { get; set; }
            public HistoryKey Key { get; set; }
        }

        /// <summary>
        /// Matched is set once a search absorbs this visit. After that the visit links to no other
        /// search and is not written as a path entry.
        /// </summary>
        private sealed class PathRecord
        {
            public DateTime AccessTime { get; set; }
            public string Path { get; set; }
            public string normalizedPath { get; set; }
            public bool IsFolder { get; set; }
            public string Source { get; set; }
            public bool Matched { get; set; }
        }

        /// <summary>
        /// Written into the marker under its property names. KeywordsRead and PathsRead count every
        /// row that ReadJsonArray returns, including rows rejected later. Elements that fail
        /// conversion are counted only in Invalid.
        /// </summary>
        public sealed class MigrationStats
        {
            public int KeywordsRead { get; set; }

            public int PathsRead { get; set; }

            public int EntriesWritten { get; set; }

            /// <summary>
            /// Legacy query rows preserved without an attached path (Id null, UsedKeyword set).
            /// </summary>
            public int KeywordOnly { get; set; }

            /// <summary>
            /// Counts visits folded into a search entry instead of being written separately.
            /// </summary>
            public int Matched { get; set; }

            /// <summary>
            /// Row appears multiple times in the legacy input (same dedup key).
            /// </summary>
            public int Duplicates { get; set; }

            /// <summary>
            /// Row's time predates the retention window.
            /// </summary>
            public int Expired { get; set; }

            /// <summary>
            /// Row was unusable at read time.
            /// </summary>
            public int Invalid { get; set; }
        }

        /// <summary>
        /// Serialized as indented JSON into the marker file. Its presence alone is what Migrate
        /// checks; the contents are not read back.
        /// </summary>
        private sealed class MigrationMarker
        {
            [JsonProperty("migratedAt")]
            public string MigratedAt { get; set; }

            [JsonProperty("isEmpty")]
            public bool IsEmpty { get; set; }

            [JsonProperty("sources")]
            public Dictionary<string, string> Sources { get; set; }

            [JsonProperty("stats")]
            public MigrationStats Stats { get; set; }
        }
    }
}
