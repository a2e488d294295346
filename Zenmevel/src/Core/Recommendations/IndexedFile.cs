/*
 * Holds one file search hit as handed to recommendations: its path, kind, deletion flag, size and
 * modified time.
 */
using System;

namespace Zenmevel.Core.Recommendations
{
    internal sealed class IndexedFile
    {
        public string Path { get; set; }

        public bool IsFolder { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsHidden { get; set; }

        public ulong? Size { get; set; }

        public DateTime DateModified { get; set; }
    }
}
