using System.Collections.Generic;

namespace uniffi.zenmevel_engine {
    internal enum SortBy { Unsorted, CombinedScore, MatchScore, FileName, LastWriteTime, Size, Path }

    internal enum TimeBucket { Last24Hours, LastWeek, LastMonth, LastYear, Older }

    internal enum SourceKind { Folder, Ntfs }

    internal enum SourceState { Pending, Indexing, Ready, Error }

    internal enum Priority { Ignored, Low, Normal, High }

    internal enum QueryTokenKind { Keyword, Filter }

    internal enum StringMatcherType { Keyword, Fuzzy }

    internal enum CustomIndexUpdateType { Never, Interval, Daily, Weekly }

    internal enum PersistedSourceKind { Folder, Ntfs }

    internal enum TreeNodeKind { Folder, File }

    /// <summary>One indexed source as the engine reports it; Name is its id.</summary>
    internal class SourceSnapshot {
        public SourceSnapshot(string name, string root, SourceKind kind, SourceState state, bool enabled, string lastError, ulong? totalSize, uint itemCount) {
            Name = name; Root = root; Kind = kind; State = state; Enabled = enabled; LastError = lastError; TotalSize = totalSize; ItemCount = itemCount;
        }
        public string Name { get; }
        public string Root { get; }
        public SourceKind Kind { get; }
        public SourceState State { get; }
        public bool Enabled { get; }
        public string LastError { get; }
        public ulong? TotalSize { get; }
        public uint ItemCount { get; }
    }

    internal class ScoringWeights {
        public ScoringWeights(List<PriorityNote> folders, List<PriorityRank> attributes, List<PriorityEntry> namePatterns, List<PriorityLabel> labels) {
            Folders = folders; Attributes = attributes; NamePatterns = namePatterns; Labels = labels;
        }
        public List<PriorityNote> Folders { get; }
        public List<PriorityRank> Attributes { get; }
        public List<PriorityEntry> NamePatterns { get; }
        public List<PriorityLabel> Labels { get; }
    }

    internal class AddNtfsVolumePayload {
        public AddNtfsVolumePayload(string path, ScoringWeights weights, List<string> excludes, ulong? volumeHandle, ulong? rootHandle, ulong? journalHandle) {
            Path = path; Weights = weights; Excludes = excludes; VolumeHandle = volumeHandle; RootHandle = rootHandle; JournalHandle = journalHandle;
        }
        public string Path { get; }
        public ScoringWeights Weights { get; }
        public List<string> Excludes { get; }
        public ulong? VolumeHandle { get; }
        public ulong? RootHandle { get; }
        public ulong? JournalHandle { get; }
    }

    internal class CustomFolderSpec {
        public CustomFolderSpec(string path, ScoringWeights weights, List<string> excludes, CustomIndexUpdateType updateType, uint intervalSeconds, uint timeOfDaySeconds, uint weekday, bool onlyWhenIdle) {
            Path = path; Weights = weights; Excludes = excludes; UpdateType = updateType; IntervalSeconds = intervalSeconds; TimeOfDaySeconds = timeOfDaySeconds; Weekday = weekday; OnlyWhenIdle = onlyWhenIdle;
        }
        public string Path { get; }
        public ScoringWeights Weights { get; }
        public List<string> Excludes { get; }
        public CustomIndexUpdateType UpdateType { get; }
        public uint IntervalSeconds { get; }
        public uint TimeOfDaySeconds { get; }
        public uint Weekday { get; }
        public bool OnlyWhenIdle { get; }
    }

    internal class PathFilter {
        public PathFilter(string text, QueryTokenKind kind, bool negated) {
            Text = text; Kind = kind; Negated = negated;
        }
        public string Text { get; }
        public QueryTokenKind Kind { get; }
        public bool Negated { get; }
    }

    internal class QueryMatcher {
        public QueryMatcher(string query, StringMatcherType matcherType) {
            Query = query; MatcherType = matcherType;
        }
        public string Query { get; }
        public StringMatcherType MatcherType { get; }
    }

    /// <summary>One group of folder-name matchers; a folder must match every one.</summary>
    internal class AttributeFilter {
        public AttributeFilter(List<QueryMatcher> value) {
            Value = value;
        }
        public List<QueryMatcher> Value { get; }
    }

    internal class PageRequest {
        public PageRequest(ulong cursor, ulong offset, ulong limit) {
            Cursor = cursor; Offset = offset; Limit = limit;
        }
        public ulong Cursor { get; }
        public ulong Offset { get; }
        public ulong Limit { get; }
    }

    internal class ConfigItem {
        public ConfigItem(string name) {
            Name = name;
        }
        public string Name { get; }
    }

    internal class ConfigItemConverter : FfiConverterRustBuffer<ConfigItem> {
        public static ConfigItemConverter Instance = new ConfigItemConverter();
        public override ConfigItem Read(FfiBuffer stream) => new ConfigItem(StringConverter.Instance.Read(stream));
        public override int SizeOf(ConfigItem value) => StringConverter.Instance.SizeOf(value.Name);
        public override void Write(ConfigItem value, FfiBuffer stream) => StringConverter.Instance.Write(value.Name, stream);
    }

    internal class PersistedSource {
        public PersistedSource(string id, PersistedSourceKind sourceKind) {
            Id = id; SourceKind = sourceKind;
        }
        public string Id { get; }
        public PersistedSourceKind SourceKind { get; }
    }

    internal class SingleInt {
        public SingleInt(ulong value) {
            Value = value;
        }
        public ulong Value { get; }
    }

    internal class Pair {
        public Pair(uint first, uint second) {
            First = first; Second = second;
        }
        public uint First { get; }
        public uint Second { get; }
    }

    internal class PageInfo {
        public PageInfo(ulong pageIndex, ulong pageCount, ulong pageSize, ulong totalCount) {
            PageIndex = pageIndex; this.pageCount = pageCount; PageSize = pageSize; TotalCount = totalCount;
        }
        public ulong PageIndex { get; }
        public ulong pageCount { get; }
        public ulong PageSize { get; }
        public ulong TotalCount { get; }
    }

    /// <summary>The tree-scope answer of set_tree_scope, under the member names its converter reads.</summary>
    internal class PageRecord {
        public PageRecord(string psv, ulong psw, bool psx, ulong psy, string psz) {
            this.psv = psv; this.psw = psw; this.psx = psx; this.psy = psy; this.psz = psz;
        }
        public string psv { get; }
        public ulong psw { get; }
        public bool psx { get; }
        public ulong psy { get; }
        public string psz { get; }
    }

    internal class IndexStatus {
        public IndexStatus(ulong rootCount, ulong itemCount, ulong pendingCount, SlotStatistics slots, PageInfo pageInfo1, PageInfo pageInfo2, PageInfo pageInfo3, PageInfo pageInfo4, PageInfo pageInfo5) {
            this.rootCount = rootCount; this.itemCount = itemCount; this.pendingCount = pendingCount; this.slots = slots;
            this.pageInfo1 = pageInfo1; this.pageInfo2 = pageInfo2; this.pageInfo3 = pageInfo3; this.pageInfo4 = pageInfo4; this.pageInfo5 = pageInfo5;
        }
        public ulong rootCount { get; }
        public ulong itemCount { get; }
        public ulong pendingCount { get; }
        public SlotStatistics slots { get; }
        public PageInfo pageInfo1 { get; }
        public PageInfo pageInfo2 { get; }
        public PageInfo pageInfo3 { get; }
        public PageInfo pageInfo4 { get; }
        public PageInfo pageInfo5 { get; }
    }
}
