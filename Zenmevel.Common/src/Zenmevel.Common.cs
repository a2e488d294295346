/*
 * Shared helpers for a file-search tool: read-only character views over strings (IStringPiece and
 * its structs), which the extension methods and the matcher interface work on, a quicksort that
 * splits large ranges across parallel tasks, hotkey packing between WPF keys and one uint, and a
 * queue that runs tasks on one thread. LazyNotifyTask lets bindings read a result before its task
 * finishes and raises change notifications once it does. The search parameter and result classes
 * carry query options and hits. The WCF contract describes a named-pipe helper service, and
 * CustomFolderIndex holds per-folder reindex schedules whose equality depends on the schedule
 * type.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Zenmevel.Common.FolderIndex;
using Zenmevel.Common.Service;
using Zenmevel.Common.StringMatcher;

namespace Zenmevel.Common
{
    public static class DebugHelper
    {
        /// <summary>
        /// Calls compile away outside DEBUG builds; the caller-info attributes fill in file, member
        /// and line at each call site, and only the file-name part of the path is printed.
        /// </summary>
        [Conditional("DEBUG")]
        public static void LogThread([CallerFilePath] string file = "", [CallerMemberName] string member = "", [CallerLineNumber] int line = 0)
        {
            string fileName = Path.GetFileName(file);
            Console.WriteLine($"{fileName}:{member}:{line}: Thread ID: {Thread.CurrentThread.ManagedThreadId} Name: {Thread.CurrentThread.Name}");
        }
    }
    public class HotkeyUtils
    {
        /// <summary>
        /// The Win32 virtual-key code goes in the low byte and the modifier flags above it, so the
        /// two never overlap: Control (2) with virtual key 0x41 gives 2 &lt;&lt; 8 | 0x41 = 0x241.
        /// </summary>
        public static uint MakeHotkey(Key key, ModifierKeys modifiers)
        {
            int vk = KeyInterop.VirtualKeyFromKey(key);
            return (uint)modifiers << 8 | (uint)vk;
        }
        /// <summary>
        /// Reverses MakeHotkey: the low byte goes back to a WPF Key and the remaining bits become
        /// ModifierKeys, so 0x241 yields modifiers 2 and virtual key 0x41.
        /// </summary>
        public static void GetWpfHotkey(uint hotkey, out Key key, out ModifierKeys modifiers)
        {
            key = KeyInterop.KeyFromVirtualKey((int)hotkey & 0xFF);
            modifiers = (ModifierKeys)(int)(hotkey >> 8);
        }
    }
    /// <summary>
    /// One indexed view for whole strings and slices, so matchers and the extensions below handle
    /// both without allocating substrings.
    /// </summary>
    public interface IStringPiece
    {
        int Length { get; }
        char this[int index] { get; }
        /// <summary>True when every character is below 128, so matchers can skip pinyin lookups.</summary>
        bool OnlyAscii { get; }
    }
    /// <summary>
    /// Wraps a whole string; indexing and Length go straight to it.
    /// </summary>
    public struct StringStringPiece : IStringPiece
    {
        public StringStringPiece(string str)
        {
            String = str;
        }
        public char this[int index]
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => String[index];
        }
        public int Length => String.Length;
        public bool OnlyAscii => this.IsAllAscii();
        public string String { get; }
        public override string ToString() => String;
    }
    /// <summary>
    /// Index i reads _string[_start + i]; only ToString allocates the slice.
    /// </summary>
    public struct SubstringStringPiece : IStringPiece
    {
        private readonly string _string;
        private readonly int _start;
        public SubstringStringPiece(string s, int start, int length)
        {
            _string = s;
            _start = start;
            Length = length;
        }
        public int Length { get; }
        public bool OnlyAscii => this.IsAllAscii();
        public char this[int index]
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => _string[_start + index];
        }
        public override string ToString() => _string.Substring(_start, Length);
    }
    /// <summary>
    /// A slice of another piece, so slices can nest; index i maps to StringPiece[_start + i], and
    /// ToString builds the parent's full string before cutting it.
    /// </summary>
    public struct SubStringPiece : IStringPiece
    {
        private readonly int _start;
        public SubStringPiece(IStringPiece stringPiece, int start, int length)
        {
            StringPiece = stringPiece;
            _start = start;
            Length = length;
        }
        /// <summary>The rest of stringPiece from start on.</summary>
        public SubStringPiece(IStringPiece stringPiece, int start)
            : this(stringPiece, start, stringPiece.Length - start)
        {
        }
        public char this[int index]
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => StringPiece[_start + index];
        }
        public int Length { get; }
        public bool OnlyAscii => this.IsAllAscii();
        public IStringPiece StringPiece { get; }
        public override string ToString() => StringPiece.ToString().Substring(_start, Length);
    }
    /// <summary>
    /// Result returns the default until the task has run to completion, so a binding can read it at
    /// any time. When the task ends, the watcher raises PropertyChanged for the properties tied to
    /// that outcome, and bound views then read them again.
    /// </summary>
    public sealed class LazyNotifyTask<T> : INotifyPropertyChanged
    {
        private readonly Func<Task<T>> _createTaskFunc;
        private readonly T _defaultValue;
        /// <summary>
        /// Lazy form: the factory isn't called until Result is first read.
        /// </summary>
        public LazyNotifyTask(Func<Task<T>> createTaskFunc, T defaultValue = default)
        {
            _createTaskFunc = createTaskFunc;
            _defaultValue = defaultValue;
        }
        /// <summary>
        /// Eager form: watching starts at once, and the watcher task isn't awaited, so its
        /// notifications come later from its continuation.
        /// </summary>
        public LazyNotifyTask(Task<T> task, T defaultValue = default)
        {
            CreatedTask = task;
            _defaultValue = defaultValue;
            WatchTaskAsync(CreatedTask);
        }
        /// <summary>
        /// Already-finished form: no watcher runs and no PropertyChanged is ever raised; Result
        /// returns result right away.
        /// </summary>
        public LazyNotifyTask(T result)
        {
            CreatedTask = Task.FromResult(result);
        }
        public T Result
        {
            get
            {
                // The first read in the lazy form creates and watches the task; later reads reuse
                // that same task.
                if (CreatedTask == null)
                {
                    CreatedTask = _createTaskFunc.Invoke();
                    WatchTaskAsync(CreatedTask);
                }
                // Running, faulted and canceled tasks all yield the default, so reading Result
                // never blocks and never throws the task's exception.
                if (CreatedTask.Status != TaskStatus.RanToCompletion)
                    return _defaultValue;
                return CreatedTask.Result;
            }
        }
        public Task<T> CreatedTask { get; private set; }
        /// <summary>
        /// Status reads CreatedTask with no null check, so the task must already exist; the
        /// properties below return false or null while it doesn't.
        /// </summary>
        public TaskStatus Status => CreatedTask.Status;
        public bool IsCompleted => CreatedTask?.IsCompleted == true;
        public bool IsSuccessfullyCompleted => CreatedTask?.Status == TaskStatus.RanToCompletion;
        public bool IsCanceled => CreatedTask?.IsCanceled == true;
        public bool IsFaulted => CreatedTask?.IsFaulted == true;
        public AggregateException Exception => CreatedTask?.Exception;
        public Exception InnerException => Exception?.InnerException;
        public string ErrorMessage => InnerException?.Message;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every exception is caught here because it stays on the task and is exposed through
        /// Exception; catching it only lets the notifications run. Status and IsCompleted are
        /// always raised, followed by one group chosen by the outcome.
        /// </summary>
        private async Task WatchTaskAsync(Task task)
        {
            try
            {
                await task;
            }
            catch
            {
            }
            // The handler is copied to a local, so it can't turn null between the check and the
            // calls.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null)
                return;
            handler.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
            handler.Invoke(this, new PropertyChangedEventArgs(nameof(IsCompleted)));
            if (task.IsCanceled)
            {
                handler.Invoke(this, new PropertyChangedEventArgs(nameof(IsCanceled)));
            }
            else if (task.IsFaulted)
            {
                handler.Invoke(this, new PropertyChangedEventArgs(nameof(IsFaulted)));
                handler.Invoke(this, new PropertyChangedEventArgs(nameof(Exception)));
                handler.Invoke(this, new PropertyChangedEventArgs(nameof(InnerException)));
                handler.Invoke(this, new PropertyChangedEventArgs(nameof(ErrorMessage)));
            }
            else
            {
                handler.Invoke(this, new PropertyChangedEventArgs(nameof(IsSuccessfullyCompleted)));
                handler.Invoke(this, new PropertyChangedEventArgs(nameof(Result)));
            }
        }
    }
    public static class StringPieceExtensions
    {
        internal static bool IsAllAscii(this IStringPiece str)
        {
            for (int i = 0; i < str.Length; i++)
                if (str[i] >= 128)
                    return false;
            return true;
        }
        /// <summary>Ordinal prefix test, character by character.</summary>
        public static bool StartsWith(this IStringPiece str, IStringPiece prefix)
        {
            if (prefix.Length > str.Length)
                return false;
            for (int i = 0; i < prefix.Length; i++)
                if (str[i] != prefix[i])
                    return false;
            return true;
        }
        public static bool StartsWith(this IStringPiece str, string prefix)
        {
            return str.StartsWith(new StringStringPiece(prefix));
        }
        /// <summary>
        /// Copies the characters one at a time into a builder sized to Length; this works for any
        /// implementation, whatever its ToString does.
        /// </summary>
        public static string GetString(this IStringPiece str)
        {
            StringBuilder sb = new StringBuilder(str.Length);
            for (int i = 0; i < str.Length; i++)
                sb.Append(str[i]);
            return sb.ToString();
        }
        /// <summary>
        /// Scans from the end for the last dot and returns from the dot to the end: "a.tar.gz"
        /// gives ".gz" and "a." gives ".". With no dot it returns null.
        /// </summary>
        public static string GetFileExtension(this IStringPiece str)
        {
            for (int i = str.Length - 1; i >= 0; i--)
                if (str[i] == '.')
                    return new SubStringPiece(str, i, str.Length - i).GetString();
            return default;
        }
        /// <summary>
        /// Returns the part before the last dot without copying: "report.txt" gives "report",
        /// ".gitignore" gives an empty piece, and a name with no dot comes back unchanged.
        /// </summary>
        public static IStringPiece GetBaseFileName(this IStringPiece fileName)
        {
            for (int i = fileName.Length - 1; i >= 0; i--)
                if (fileName[i] == '.')
                    return new SubStringPiece(fileName, 0, i);
            return fileName;
        }
    }
    /// <summary>
    /// A median-of-three quicksort: while a range spans more than ParallelThreshold, both
    /// partitions go to Parallel.Invoke, and smaller ranges go to Array.Sort.
    /// </summary>
    public static class ParallelQuickSort
    {
        /// <summary>
        /// 1 &lt;&lt; 13 = 8192; a range whose hi - lo is at most this is sorted sequentially.
        /// </summary>
        private const int ParallelThreshold = 1 << 13;
        public static void Sort<T>(List<T> list, IComparer<T> comparer)
        {
            if (comparer == null)
                comparer = Comparer<T>.Default;
            // Reads List<T>'s private _items backing array so the sort works in place. Only
            // indices 0..Count-1 are sorted, because the array can be longer than the list. If the
            // field isn't found, List.Sort is used instead.
            var underlyingArray = (T[])list.GetType().GetField("_items", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(list);
            if (underlyingArray != null)
                Sort(underlyingArray, 0, list.Count - 1, comparer);
            else
                list.Sort(comparer);
        }
        public static void Sort<T>(T[] array, IComparer<T> comparer)
        {
            Sort(array, 0, array.Length - 1, comparer);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static void Swap<T>(T[] array, int i, int j)
        {
            T t = array[i];
            array[i] = array[j];
            array[j] = t;
        }
        /// <summary>
        /// lo and hi are inclusive, and hi &lt;= lo covers empty and single-element ranges,
        /// including hi = -1 from an empty array.
        /// </summary>
        private static void Sort<T>(T[] array, int lo, int hi, IComparer<T> comparer)
        {
            if (hi <= lo)
                return;
            if (hi - lo <= ParallelThreshold)
            {
                Array.Sort(array, lo, hi - lo + 1, comparer);
                return;
            }
            // Sorts array[lo], array[mid] and array[hi] among themselves, so 9,5,1 becomes 1,5,9
            // and the pivot is 5. The smaller value left at lo and the larger one at hi then stop
            // the inner scans from running off the range.
            int mid = lo + (hi - lo) / 2;
            if (comparer.Compare(array[lo], array[mid]) > 0)
                Swap(array, lo, mid);
            if (comparer.Compare(array[lo], array[hi]) > 0)
                Swap(array, lo, hi);
            if (comparer.Compare(array[mid], array[hi]) > 0)
                Swap(array, mid, hi);
            T pivot = array[mid];
            // Parks the pivot at hi - 1, so partitioning covers lo+1..hi-2; array[hi] is already
            // no smaller than the pivot.
            Swap(array, mid, hi - 1);
            int i = lo, j = hi - 1;
            // i moves right past elements below the pivot and j moves left past elements above it.
            // Elements equal to the pivot stop both scans and get swapped, which spreads
            // duplicates across both sides.
            while (i < j)
            {
                while (comparer.Compare(array[++i], pivot) < 0)
                {
                }
                while (comparer.Compare(pivot, array[--j]) < 0)
                {
                }
                if (i >= j)
                    break;
                Swap(array, i, j);
            }
            // Puts the pivot in its final slot i, with nothing larger to its left and nothing
            // smaller to its right, so the two sides are independent and can be sorted at the same
            // time on the same array.
            Swap(array, i, hi - 1);
            Parallel.Invoke(() => Sort(array, lo, i - 1, comparer), () => Sort(array, i + 1, hi, comparer));
        }
    }

    public delegate Microsoft.Win32.SafeHandles.SafeFileHandle CreateFileDelegate(string path, uint access, uint flags);
    /// <summary>
    /// Opens a file for another process: the returned raw handle is valid in the process pid.
    /// </summary>
    public delegate IntPtr CreateRemoteFileDelegate(int pid, string path, uint access, uint flags);
    /// <summary>
    /// The EnumMember values give the lowercase names used by data-contract serialization; higher
    /// priorities have larger sbyte values.
    /// </summary>
    [Serializable]
    public enum DiskSearchPriority : sbyte
    {
        [EnumMember(Value = "high")]
        High = 1,
        [EnumMember(Value = "normal")]
        Normal = 0,
        [EnumMember(Value = "low")]
        Low = -1,
        [EnumMember(Value = "ignored")]
        Ignored = -2,
    }
    /// <summary>
    /// Search options filled in by the caller; files and folders are both searched by default, and
    /// MaxResults is 0 unless set.
    /// </summary>
    public class PathDbSearchParam
    {
        public int MaxResults { get; set; }
        public IStringMatcher StringMatcher { get; set; }
        public bool SearchFiles { get; set; } = true;
        public bool SearchFolders { get; set; } = true;
        public bool UseMatchScore { get; set; }
        public CancellationToken CancellationToken { get; set; }
        public List<string> PriorFolders { get; set; }
        public bool OnlySearchInPriorFolders { get; set; }
        /// <summary>Groups of matchers; every matcher of every group must match the folder part.</summary>
        public List<List<IStringMatcher>> FolderPartMatchers { get; set; }
        public string DriveRoot { get; set; }
        public string FileExtensions { get; set; }
        public bool OnlyMatchBaseName { get; set; }
        public bool IsProSearchResult { get; set; }
        /// <summary>Set when the query can match nothing; searchers then return no results.</summary>
        public bool MatchesNothing { get; set; }
        public string ExcludeExtensions { get; set; }
        public List<SearchQueryToken> QueryTokens { get; set; }
        public (DateTimeOffset, DateTimeOffset)? DateModifiedRange { get; set; }
        public ulong? SizeMin { get; set; }
        public ulong? SizeMax { get; set; }
        public FacetSearchFilters FacetFilters { get; set; }
    }
    public enum SearchQueryTokenKind
    {
        Exact,
        Filter
    }
    public class SearchQueryToken
    {
        public bool Negated { get; set; }
        public SearchQueryTokenKind Kind { get; set; }
        public string Text { get; set; }
    }
    /// <summary>Which indexer holds a result: a whole NTFS volume or another (folder) source.</summary>
    public enum IndexerType
    {
        Ntfs,
        Other
    }
    public class PathDbSearchResult
    {
        public string Path { get; set; }
        public bool IsFolder { get; set; }
        public string FileName { get; set; }
        public DateTime DateModified { get; set; }
        public int MatchScore { get; set; }
        public bool InPriorFolder { get; set; }
        public bool IsLowPriority { get; set; }
        public ulong? Size { get; set; }
        public ulong CombinedScore { get; set; }
        public IndexerType? IndexerType { get; set; }
        public bool IsDeleted { get; set; }
    }
    public class StringUtils
    {
        /// <summary>
        /// FormD splits accented letters into a base letter plus combining marks; those marks
        /// (NonSpacingMark) are dropped and FormC recomposes the rest, so "café" becomes "cafe". If
        /// Normalize rejects the text with ArgumentException, the input comes back unchanged. A
        /// null input isn't handled.
        /// </summary>
        public static string RemoveDiacritics(string input)
        {
            try
            {
                StringBuilder s = new StringBuilder();
                string st = input.Normalize(NormalizationForm.FormD);
                for (int i = 0; i < st.Length; i++)
                {
                    char c = st[i];
                    if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                        s.Append(c);
                }
                st = s.ToString().Normalize(NormalizationForm.FormC);
                return st;
            }
            catch (ArgumentException)
            {
                return input;
            }
        }
    }
    /// <summary>
    /// Runs posted tasks one at a time, in posting order, on a single dedicated thread; tasks
    /// posted before Run wait in the queue.
    /// </summary>
    public class WorkerThread
    {
        private readonly BlockingCollection<Task> _taskQueue;
        private readonly Thread _thread;
        public WorkerThread(string threadName = null)
        {
            _taskQueue = new BlockingCollection<Task>();
            _thread = new Thread(delegate ()
            {
                // Blocks while the queue is empty and ends once CompleteAdding has been called and
                // the queue is drained, which lets the thread exit. Canceled tasks are skipped
                // because RunSynchronously throws on them.
                foreach (Task task in _taskQueue.GetConsumingEnumerable())
                {
                    if (!task.IsCanceled)
                        task.RunSynchronously();
                }
            });
            _thread.Name = threadName;
        }
        public void Run()
        {
            _thread.Start();
        }
        /// <summary>
        /// The token only prevents a task that is canceled before the thread reaches it; the action
        /// itself never receives the token.
        /// </summary>
        public void PostTask(Action action, CancellationToken cancelToken = default)
        {
            PostTask(new Task(action, cancelToken));
        }
        public void PostTask(Task task)
        {
            // The collection is unbounded, so this adds immediately; after Close,
            // BlockingCollection throws InvalidOperationException.
            _taskQueue.TryAdd(task);
        }
        /// <summary>
        /// Stops new posts, then blocks until the queued tasks have run and the thread has ended;
        /// calling it before Run makes Join throw ThreadStateException.
        /// </summary>
        public void Close()
        {
            _taskQueue.CompleteAdding();
            _thread.Join();
        }
    }
}
namespace Zenmevel.Common.StringMatcher
{
    /// <summary>
    /// Matchers take IStringPiece, so whole names and slices such as base names are matched the
    /// same way.
    /// </summary>
    public interface IStringMatcher
    {
        string Query { get; }
        string IncrementalSearchId { get; }
        bool Match(IStringPiece str);
        int GetMatchScore(IStringPiece str);
        BitArray GetMatchedPosition(IStringPiece str);
    }
    public class StringMatchScoreRules
    {
        public const int BadMatchScore = 1;
        /// <summary>
        /// Only scores strictly above BadMatchScore (1) count as good, so a score of 1 or less does
        /// not.
        /// </summary>
        public static bool IsGoodMatch(int score) => score > BadMatchScore;
    }
}
namespace Zenmevel.Common.Service
{
    /// <summary>
    /// CreateFile returns a raw handle as IntPtr; CreateFileDelegate above takes the same path,
    /// access and flags and returns a SafeFileHandle.
    /// </summary>
    [ServiceContract]
    public interface IZenmevelService
    {
        [OperationContract]
        IntPtr CreateFile(int targetProcessId, string path, uint access, uint flags);
        [OperationContract]
        long RunHookHost(int mainProcessId, string path);
        [OperationContract]
        bool ShutdownService();
        [OperationContract]
        string GetVersion();
        [OperationContract]
        int Hello();
        [OperationContract]
        string Hello2();
    }
    public class ZenmevelServiceDefines
    {
        public const string Version = "1.02";
        public const string ServiceName = "ZenmevelServiceV2";
        public const string ServiceAddress = "net.pipe://localhost/Zenmevel/ZenmevelService";
        public const string ServiceReadyEventName = "Zenmevel.Event.ServiceReady";
    }
}
namespace Zenmevel.Common.FolderIndex
{
    /// <summary>
    /// Reindex schedule for one custom folder; the defaults give an interval of 24 hours.
    /// </summary>
    [Serializable]
    public class CustomFolderIndex
    {
        public string Path { get; set; }
        public CustomIndexUpdateIntervalType UpdateIntervalType { get; set; } = CustomIndexUpdateIntervalType.Hour;
        public int UpdateInterval { get; set; } = 24;
        public CustomIndexUpdateType UpdateType { get; set; }
        public DayOfWeek UpdateDayOfWeek { get; set; }
        public TimeSpan? UpdateTimeOfDay { get; set; }
        /// <summary>
        /// MemberwiseClone is shallow, but every property is a string, an enum or a value type, so
        /// the copy shares nothing that can be changed.
        /// </summary>
        public CustomFolderIndex Copy()
        {
            return (CustomFolderIndex)MemberwiseClone();
        }
        /// <summary>
        /// Compares Path and UpdateType, then only the fields the chosen schedule uses: Weekly
        /// checks day and time, Daily only time, Interval the unit and count, and Never nothing
        /// more. So two Daily entries that differ only in UpdateInterval are equal. This overload
        /// doesn't override object.Equals or GetHashCode, and a null other throws
        /// NullReferenceException.
        /// </summary>
        public bool Equals(CustomFolderIndex other)
        {
            if (Path != other.Path || UpdateType != other.UpdateType)
                return false;
            switch (UpdateType)
            {
                case CustomIndexUpdateType.Weekly:
                    return UpdateDayOfWeek == other.UpdateDayOfWeek && UpdateTimeOfDay == other.UpdateTimeOfDay;
                case CustomIndexUpdateType.Daily:
                    return UpdateTimeOfDay == other.UpdateTimeOfDay;
                case CustomIndexUpdateType.Interval:
                    return UpdateIntervalType == other.UpdateIntervalType && UpdateInterval == other.UpdateInterval;
            }
            return true;
        }
    }
    public enum CustomIndexUpdateType
    {
        Never,
        Interval,
        Daily,
        Weekly,
        Idle,
    }
    public enum CustomIndexUpdateIntervalType
    {
        Minute,
        Hour,
    }
}
