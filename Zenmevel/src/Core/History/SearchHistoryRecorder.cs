/*
 * Records a chosen search result in history, stamping both routes with one DateTime.Now read. If
 * the history toggle is on and a ledger exists, only a ledger entry is written. Otherwise the
 * access store gets a last-access time for keys that carry an Id, and file-system results are also
 * added to the path database.
 */
using System;
using Zenmevel.Core.History.Ledger;
using Zenmevel.Core.Search;

namespace Zenmevel.Core.History
{
    class SearchHistoryRecorder : IResultReporter
    {
        readonly IHistoryAccessStore _accessStore;
        readonly HistoryPathDatabase _pathHistory;
        readonly HistoryLedger _ledger;

        public SearchHistoryRecorder(IHistoryAccessStore accessStore, HistoryPathDatabase pathHistory, HistoryLedger ledger = null)
        {
            _accessStore = accessStore;
            _pathHistory = pathHistory;
            _ledger = ledger;
        }

        public void ReportResult(ISearchItem item, string filter, int sortIndex, string surface)
        {
            var now = DateTime.Now;
            var key = item.GetHistoryKey();

            if (HistoryToggle.Enabled && _ledger != null) {
                RecordToLedger(item, key, filter, sortIndex, surface, now);
                return;
            }

            if (key == null && !string.IsNullOrEmpty(filter)) {
                key = new HistoryKey { UsedKeyword = filter };
            }

            // Only keys with a non-empty Id reach the access store, and that store may be absent.
            if (!string.IsNullOrEmpty(key?.Id))
            {
                _accessStore?.SetLastAccess(key, now);
            }

            // File-system results also go to the path database through the overload that takes no
            // source argument.
            if (item is FileSystemSearchItem folder)
            {
                _pathHistory?.AddPath(
                    folder.Path,
                    folder.IsFolder,
                    now);
            }
        }

        void RecordToLedger(ISearchItem item, HistoryKey key, string filter,
                            int sortIndex, string surface, DateTime now) {
            LedgerItem ledgerItem = null;

            // When the key has an Id, a file-system item's folder flag and path take precedence
            // over the key's Type and Id, and the query becomes the key's stored keyword.
            if (!string.IsNullOrEmpty(key?.Id)) {
                var filePath = item as FileSystemSearchItem;
                ledgerItem = new LedgerItem {
                    Type = filePath != null
                        ? (filePath.IsFolder ? StringResources.GetString(51634) : StringResources.GetString(51275))
                        : key.Type,
                    Id = filePath?.Path ?? key.Id,
                    Name = filePath?.DisplayName
                };

                filter = key.UsedKeyword;
            }

            // Nothing is logged when there is neither an item nor any query text.
            if (ledgerItem == null && string.IsNullOrEmpty(filter)) {
                return;
            }

            // An empty filter is stored as a null Query, and Rank keeps the result's sort index.
            _ledger.Append(new LedgerEntry {
                UnixTime = LedgerEntry.ToUnixMilliseconds(now),
                Kind = StringResources.GetString(51607),
                Surface = surface,
                Item = ledgerItem,
                Query = string.IsNullOrEmpty(filter) ? null : filter,
                Rank = sortIndex,
                Parameters = key?.UsedParameters,
                Session = HistoryLedger.CurrentSession
            });
        }
    }
}
