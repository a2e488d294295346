using System.Collections.Generic;
using System.Linq;
using Zenmevel.Common;

namespace Zenmevel.Core.FileSearch
{
    /// <summary>One engine source as the program shows it: the engine's snapshot, its type and its path.</summary>
    internal class IndexerInfo
    {
        public IndexerInfo(uniffi.zenmevel_engine.SourceSnapshot snapshot, IndexerType type, string path)
        {
            Snapshot = snapshot;
            Type = type;
            Path = path;
        }

        public uniffi.zenmevel_engine.SourceSnapshot Snapshot { get; }
        public IndexerType Type { get; }
        public string Path { get; }
    }

    internal class AllIndexerInfo
    {
        public List<IndexerInfo> Indexers { get; set; } = new List<IndexerInfo>();

        /// <summary>True when no source is still waiting or indexing.</summary>
        public bool IsAllIndexFinished => Indexers.All(i =>
            i.Snapshot.State != uniffi.zenmevel_engine.SourceState.Pending
            && i.Snapshot.State != uniffi.zenmevel_engine.SourceState.Indexing);

        public uint IndexedItemCount => (uint)Indexers.Sum(i => (long)i.Snapshot.ItemCount);
    }
}
