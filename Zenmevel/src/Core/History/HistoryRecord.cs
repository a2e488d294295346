using System;

namespace Zenmevel.Core.History
{
    /// <summary>The stored times of one history item; rankers order opened, then edited (used), then created.</summary>
    public class HistoryRecord
    {
        public DateTime? OpenedTime { get; set; }

        public DateTime? EditedTime { get; set; }

        public DateTime? CreatedTime { get; set; }
    }
}
