/*
 * Creates file search windows, connects each new view model's events to its window, and keeps the
 * open windows in activation order. ShowNewWindow builds a window and view model, shows the
 * window, forces it to the foreground and applies any query. ActivateLastWindow brings back the
 * most recently activated window, or falls back to ShowNewWindow when none is open. Both paths
 * report an open event with the caller's source and the query length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interop;
using Zenmevel.Core.Analytics;
using Zenmevel.Core.FileSearchWindow;
using Zenmevel.Core.Utils;
using static Zenmevel.Interop.Win32;

namespace Zenmevel.Main.FileSearchWindow
{
    public class FileSearchWindowFactory : IFileSearchWindowFactory
    {
        private readonly Func<FileSearchWindowVM> _createVm;
        private readonly FileSearchWindowSettings _settings;
        private readonly ITrackingEventHub _eventHub;
        /// <summary>
        /// Kept in activation order, with the most recently activated window last; closed windows
        /// are taken out.
        /// </summary>
        private List<FileSearchWindow> _windows = new List<FileSearchWindow>();

        public FileSearchWindowFactory(
            Func<FileSearchWindowVM> createVm,
            FileSearchWindowSettings settings,
            ITrackingEventHub eventHub)
        {
            _createVm = createVm;
            _settings = settings;
            _eventHub = eventHub;
        }

        public void ShowNewWindow(string query, string openedBy)
        {
            var window = new FileSearchWindow(_settings);
            var vm = _createVm();
            vm.OnClose += window.CloseFromViewModel;
            vm.OnClearSearchResultsSelection += () =>
            {
                window.DataGrid.UnselectAll();
                window.DataGrid.UnselectAllCells();
            };
            vm.OnPutQueryCursorToEnd += () => window.PutSearchBoxCursorToEnd();
            // Each request builds a new context menu over the data grid, with one item per
            // command; clicking an item awaits that command's Execute.
            vm.OnShowMenu += commands =>
            {
                var menu = new System.Windows.Controls.ContextMenu { PlacementTarget = window.DataGrid };
                foreach (var command in commands)
                {
                    menu.Items.Add(new System.Windows.Controls.MenuItem { Header = command.Title, Command = new Zenmevel.Core.RelayCommand(async () => await command.Execute()) });
                }

                menu.IsOpen = true;
            };
            window.SetViewModel(vm);
            // Removing the window before adding it keeps it in the list once and moves it to the
            // end, so Last() returns the most recently activated one.
            window.Activated += (_, __) =>
            {
                _windows.Remove(window);
                _windows.Add(window);
            };
            window.Closed += (_, __) => _windows.Remove(window);
            window.Show();
            // WPF creates the window handle in Show, so this call comes after it.
            WindowUtils.ForceForegroundWindow(new WindowInteropHelper(window).Handle, MouseFlag.None);
            // A null or empty query leaves the view model's query as it was created.
            if (!string.IsNullOrEmpty(query))
            {
                vm.Query = query;
            }

            window.PutSearchBoxCursorToEnd();
            // QueryLen is 0 when the query is null, and 3 for "abc".
            _eventHub.Track(new FileSearchWindowOpenTrackingEvent
            {
                Source = openedBy,
                QueryLen = query?.Length ?? 0,
            });
        }

        public void ActivateLastWindow(string query, string openedBy)
        {
            // ShowNewWindow tracks its own event, so the return prevents a second tracking call.
            if (_windows.Count == 0)
            {
                ShowNewWindow(query, openedBy);
                return;
            }

            var window = _windows.Last();
            if (window.WindowState == System.Windows.WindowState.Minimized)
            {
                window.WindowState = System.Windows.WindowState.Normal; // Restore minimized windows
            }

            WindowUtils.ForceForegroundWindow(new WindowInteropHelper(window).Handle, MouseFlag.None);
            window.Activate();
            // The query is replaced only when it is non-empty and the DataContext is a
            // FileSearchWindowVM.
            if (!string.IsNullOrEmpty(query) && window.DataContext is FileSearchWindowVM existingVm)
            {
                existingVm.Query = query;
            }

            window.SelectAllInSearchBox();
            _eventHub.Track(new FileSearchWindowOpenTrackingEvent
            {
                Source = openedBy,
                QueryLen = query?.Length ?? 0,
            });
        }
    }
}
