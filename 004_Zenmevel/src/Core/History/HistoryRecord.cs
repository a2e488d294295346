using System;

namespace Zenmevel.Core.History
{
    /// <summary>
    /// When a search item was last opened, edited or created, as far as the history knows.
    /// </summary>
    class HistoryRecord
    {
        public DateTime? OpenedTime { get; set; }

        public DateTime? EditedTime { get; set; }

        public DateTime? CreatedTime { get; set; }
    }
}
