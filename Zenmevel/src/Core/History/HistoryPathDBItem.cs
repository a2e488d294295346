using System;
using System.IO;
using Zenmevel.Common;
using Newtonsoft.Json;

namespace Zenmevel.Core.History
{
    [Serializable]
    public class HistoryPathDBItem
    {
        public string Path { get; set; }

        public bool IsFolder { get; set; }

        public DateTime AccessTime { get; set; }

        public string Source { get; set; }

        [JsonIgnore] public IStringPiece FileName { get; private set; }

        /// <summary>
        /// Lower-case folder path with trailing backslash, e.g. "c:\users\someone\desktop\".
        /// Empty string if the path has no folder separator.
        /// Pre-computed so the search doesn't rebuild it on each query.
        /// </summary>
        [JsonIgnore] public string LowerCaseFolderWithBackslash { get; private set; }

        public void UpdateProperties()
        {
            var indexOfBackSlashBeforeFileName = Path.LastIndexOf('\\');

            if (indexOfBackSlashBeforeFileName >= 0)
            {
                FileName = new SubstringStringPiece(
                    Path,
                    indexOfBackSlashBeforeFileName + 1,
                    Path.Length - indexOfBackSlashBeforeFileName - 1);
                LowerCaseFolderWithBackslash = Path
                    .Substring(0, indexOfBackSlashBeforeFileName + 1)
                    .ToLowerInvariant();
            }
            else
            {
                FileName = new StringStringPiece(Path);
                LowerCaseFolderWithBackslash = "";
            }
        }
    }
}
