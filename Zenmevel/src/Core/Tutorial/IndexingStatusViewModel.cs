/*
 * Shows live progress of the file indexer on a tutorial page and offers commands to open the file
 * search window and the launcher. The constructor sets a zero-count message, then starts a 100 ms
 * DispatcherTimer. On each tick the timer asks FileSearchEngine for indexer info and rewrites
 * IndexingInfo with the item count and a scaled elapsed time. It stops itself once indexing is
 * reported complete. The setters raise PropertyChanged only when the value actually changes, so
 * identical ticks cause no UI refresh.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Input;
using System.Windows.Threading;
using Zenmevel.Common;
using Zenmevel.Core.FileSearch;
using Zenmevel.Core.Launcher;
using Zenmevel.Localization;

namespace Zenmevel.Core.Tutorial;

internal class IndexingStatusViewModel : INotifyPropertyChanged
{
	public ICommand OpenFileSearchWindowCommand { get; }

    public ICommand OpenLauncherCommand { get; }

    public string IndexingInfo
    {
        get => indexingInfo_;
        private set
        {
            if (string.Equals(indexingInfo_, value, StringComparison.Ordinal))
            {
                return;
            }
            indexingInfo_ = value;
            RaisePropertyChanged(IndexerPropertyName.IndexingInfo);
        }
    }

    public bool IsIndexFinished
    {
        get => isIndexFinished_;
        private set
        {
            if (isIndexFinished_ == value)
            {
                return;
            }
            isIndexFinished_ = value;
            RaisePropertyChanged(IndexerPropertyName.IsIndexFinished);
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    internal IndexingStatusViewModel(FileSearchEngine fileSearchManager, IMainWindowPresenter presenter)
    {
        fileSearchManager_ = fileSearchManager;
        mainWindowPresenter_ = presenter;
        OpenFileSearchWindowCommand = new RelayCommand(OpenFileSearchWindow);
        OpenLauncherCommand = new RelayCommand(OpenLauncher);
        // Started before the timer so the reported time covers the whole wait; the tick closure
        // keeps a reference to it.
        Stopwatch watch = new Stopwatch();
        watch.Start();
        IndexingInfo = string.Format(Loc.Get(LocKey.Tutorial_WelcomePage_IndexInfo), 0, 0.0.ToString("f2"));
        DispatcherTimer dispatcherTimer = new DispatcherTimer();
        // A null info result leaves the text unchanged and the timer running, so polling simply
        // retries on the next tick.
        dispatcherTimer.Tick += async delegate { var info = await fileSearchManager_.GetAllIndexerInfo(); if (info is { })
        {
            uint indexedCount = info.IndexedItemCount;


            // The shown time is three quarters of the real elapsed time and never below 0.1; after
            // 2 s of real time it reads 1.50.
            double seconds = Math.Max(watch.Elapsed.TotalSeconds *.75, 0.1);


            IndexingInfo =
                string.Format(Loc.Get(LocKey.Tutorial_WelcomePage_IndexInfo),
                   indexedCount.ToString("N0"), seconds.ToString("F2"));
            // Once indexing is finished, IsIndexFinished becomes true and polling stops, which
            // freezes the last message.
            if (info.IsAllIndexFinished)
            {
                IsIndexFinished = true;
                dispatcherTimer.Stop();
            }
        }
        };
        dispatcherTimer.Interval = TimeSpan.FromMilliseconds(100);
        dispatcherTimer.Start();
    }

    private void OpenFileSearchWindow()
    {
        mainWindowPresenter_.ShowFileSearchWindow(null, "/");
    }

    private void OpenLauncher()
    {
        mainWindowPresenter_.ShowLauncher(null, StringResources.GetString(2005));
    }

    /// <summary>
    /// Takes prebuilt event args, which the setters supply from IndexerPropertyName.
    /// </summary>
    protected void RaisePropertyChanged(PropertyChangedEventArgs e)
    {
        PropertyChanged?.Invoke(this, e);
    }

    private readonly FileSearchEngine fileSearchManager_;

    private readonly IMainWindowPresenter mainWindowPresenter_;

    private string indexingInfo_;

    private bool isIndexFinished_;
}
