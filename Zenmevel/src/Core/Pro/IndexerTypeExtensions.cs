using Zenmevel.Common;
using Zenmevel.Core.Search;

namespace Zenmevel.Core
{
    internal static class IndexerTypeExtensions
    {
        /// <summary>
        /// Results of the folder indexers (IndexerType.Other) are Pro results; the NTFS volume
        /// indexers are not. A result of no known indexer is not.
        /// </summary>
        public static bool IsPro(this IndexerType? type) => type == IndexerType.Other;
    }
}
