/*
 * Looks up history records for search items and sorts the items into groups by their latest kind
 * of activity. LoadHistoryAsync starts one store lookup per item whose key has an Id, then waits
 * for all of them. It returns entries whose Record can then be read without waiting.
 * GroupByLastTime expects entries that were loaded this way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zenmevel.Core.History;

namespace Zenmevel.Core.Search
{
	class HistorySearcher
	{
		private IHistoryAccessStore historyStore;

		public HistorySearcher(IHistoryAccessStore historyStore)
		{
			this.historyStore = historyStore;
		}

		public async Task<List<HistoryEntry>> LoadHistoryAsync(IEnumerable<ISearchItem> items)
		{
			List<HistoryEntry> entries = items.Select(CreateEntry).ToList();
			// Items without a lookup have no task and are left out of the wait. If any lookup
			// fails, WhenAll throws and no entries are returned.
			await Task.WhenAll(entries.Select(entry => entry.RecordTask).Where(task => task != null));
			return entries;
		}

		public GroupedEntries GroupByLastTime(IEnumerable<HistoryEntry> entries)
		{
			GroupedEntries groups = new GroupedEntries();
			foreach(HistoryEntry entry in entries)
			{
				HistoryRecord record = entry.Record;
				if(record != null)
				{
					// The checks run in the order opened, edited, created. An entry with several
					// times set lands only in the first matching group.
					if(record.OpenedTime != null)
					{
						groups.OpenedGroup.Add(entry);
						continue;
					}
					if(record.EditedTime != null)
					{
						groups.EditedGroup.Add(entry);
						continue;
					}
					if(record.CreatedTime != null)
					{
						groups.CreatedGroup.Add(entry);
						continue;
					}
				}
				// Entries with no record, or with a record that has no time set, go to OtherGroup,
				// which keeps the input order.
				groups.OtherGroup.Add(entry);
			}
			// Each group is sorted newest first by the time that placed it there, so Value is
			// never null. For example, times 3 and 5 sort as 5, 3.
			groups.OpenedGroup.Sort((a, b) => b.Record.OpenedTime.Value.CompareTo(a.Record.OpenedTime.Value));
			groups.EditedGroup.Sort((a, b) => b.Record.EditedTime.Value.CompareTo(a.Record.EditedTime.Value));
			groups.CreatedGroup.Sort((a, b) => b.Record.CreatedTime.Value.CompareTo(a.Record.CreatedTime.Value));
			return groups;
		}

		private HistoryEntry CreateEntry(ISearchItem item)
		{
			Task<HistoryRecord> recordTask = null;
			HistoryKey key = item.GetHistoryKey();
			// A null key or an empty Id means no store lookup is made for this item.
			if(!string.IsNullOrEmpty(key?.Id))
				recordTask = historyStore.GetEntryAsync(key);
			return new HistoryEntry
			{
				Item = item,
				RecordTask = recordTask
			};
		}

		public class HistoryEntry
		{
			private ISearchItem item;
			private Task<HistoryRecord> recordTask;

			public ISearchItem Item
			{
				get
				{
					return item;
				}
				set
				{
					item = value;
				}
			}

			/// <summary>
			/// Result waits for the lookup to finish and is null when no lookup was started.
			/// </summary>
			public HistoryRecord Record => RecordTask?.Result;

			public Task<HistoryRecord> RecordTask
			{
				get
				{
					return recordTask;
				}
				set
				{
					recordTask = value;
				}
			}
		}

		public class GroupedEntries
		{
			private readonly List<HistoryEntry> openedGroup = new List<HistoryEntry>();
			private readonly List<HistoryEntry> editedGroup = new List<HistoryEntry>();
			private readonly List<HistoryEntry> createdGroup = new List<HistoryEntry>();
			private readonly List<HistoryEntry> otherGroup = new List<HistoryEntry>();

			public List<HistoryEntry> OpenedGroup => openedGroup;

			public List<HistoryEntry> EditedGroup => editedGroup;

			public List<HistoryEntry> CreatedGroup => createdGroup;

			public List<HistoryEntry> OtherGroup => otherGroup;
		}
	}
}
