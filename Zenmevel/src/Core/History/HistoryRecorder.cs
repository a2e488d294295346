/*
 * Records a visited path in exactly one store. When the history toggle is on and a ledger was
 * supplied, it appends a ledger entry. Otherwise it adds the path to the path database, if one
 * exists.
 */
using System;
using Zenmevel.Core.History.Ledger;

namespace Zenmevel.Core.History
{
    sealed class HistoryRecorder
    {
        readonly HistoryPathDatabase _pathHistory;
        readonly HistoryLedger _ledger;

        public HistoryRecorder(HistoryPathDatabase pathHistory, HistoryLedger ledger = null)
        {
            _pathHistory = pathHistory;
            _ledger = ledger;
        }

        public void Record(string path, bool isFolder, DateTime time, string source)
        {
            // Null, empty or whitespace paths are dropped before either store is touched.
            if (string.IsNullOrWhiteSpace(path)) {
                return;
            }

            if (HistoryToggle.Enabled && _ledger != null) {
                _ledger.Append(new LedgerEntry {
                    UnixTime = LedgerEntry.ToUnixMilliseconds(time),
                    Kind = StringResources.GetString(51357),
                    Surface = StringResources.GetString(51211) + source,
                    Item = new LedgerItem {
                        Type = isFolder ? StringResources.GetString(58866) : StringResources.GetString(58879),
                        Id = path.TrimEnd('\\'),
                        Name = GetName(path)
                    },
                    Session = HistoryLedger.CurrentSession
                });
                // This return keeps the ledger and the path database mutually exclusive for a
                // single call.
                return;
            }

            _pathHistory?.AddPath(path, isFolder, time, source);
        }

        /// <summary>
        /// Takes the last segment after trimming trailing separators and accepts both slash kinds;
        /// e.g. "c:\a\b\" trims to "c:\a\b", the last backslash is at index 4, and "b" is returned.
        /// </summary>
        static string GetName(string path)
        {
            var trimmed = path.TrimEnd('\\', '/');
            var index = Math.Max(trimmed.LastIndexOf('\\'), trimmed.LastIndexOf('/'));
            return index >= 0 ? trimmed.Substring(index + 1) : trimmed;
        }
    }
}
