using System.Diagnostics;

namespace Zenmevel.Common
{
    /// <summary>Timing marks for UI work; written to the trace only while Enabled is set.</summary>
    public static class UiPerfLog
    {
        private static readonly Stopwatch Clock = Stopwatch.StartNew();

        public static bool Enabled { get; set; }

        public static void Stamp(string message)
        {
            if (Enabled)
                Trace.WriteLine($"[{Clock.Elapsed.TotalMilliseconds:F1} ms] {message}");
        }
    }
}
