/*
 * Coordinates the launcher search bar, the file search windows and the popup menu in response to
 * global hotkeys, hook messages and settings changes. The constructor subscribes to hook messages
 * and registers the hotkeys from settings. OnHotkey then dispatches by comparing the pressed code
 * with the three cached hotkey fields. ToggleLauncher first tries to hand the request to a hooked
 * foreground window before showing or closing its own search bar. The single live search bar is
 * held in searchBar, which is cleared when it closes and followed by a spare window being prepared
 * at idle priority.
 */
using System;
using System.Diagnostics;
using System.Windows.Threading;
using Zenmevel.Core.Extension;
using Zenmevel.Core.Settings;
using Zenmevel.Core.Utils;
using Zenmevel.Core.ViewModels;
using Zenmevel.Interop;
using NLog;
using Keys = System.Windows.Forms.Keys;
using Zenmevel.Core.FileSearchWindow;
using Zenmevel.Core.Hook;
using Zenmevel.Core.HookedWindows;
using Zenmevel.Core.HookedWindows.Implementations;
using Zenmevel.Core.Menus;
using Zenmevel.Core.Menus.ViewModels;
using Zenmevel.Core.Analytics;
using Zenmevel.Core.Commands;
using Zenmevel.Core.Services;
using HotkeyRegistrar = Zenmevel.Core.Services.HotkeyRegistrar;

namespace Zenmevel.Core.Launcher
{
	internal class LauncherPresenter
		: IMainWindowPresenter,
			ISearchExtensionRegistrar
		{
		/// <summary>
		/// Window message codes matched in OnHookMessage, where each matching case marks the
		/// message handled.
		/// </summary>
		private const int WmZenmevelClientShow = 33471;
		private const int WmZenmevelTogglePopupMenu = 33470;

		private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

		private readonly ZenmevelSettings settings;
		private readonly LauncherViewModelFactory viewModelFactory;
		private readonly ILauncherSearchWindowFactory launcherSearchWindowFactory;
		private readonly IFileSearchWindowFactory fileSearchWindowFactory;
		private readonly HookedWindowManager hookedWindowManager;
		private readonly HotkeyRegistrar hotkeyRegistrar;
		private readonly Func<CommandContext, PopupMenuBuilder> popupMenuBuilderFactory;
		private readonly IPopupMenuPresenter popupMenuPresenter;
		private readonly ShellOpener shellOpener;
		private readonly ITrackingEventHub trackingEventHub;
		/// <summary>
		/// Current search bar view model. It is null before the first show and after CloseWindow
		/// fires, and ShowLauncher replaces it whenever it is not visible.
		/// </summary>
		private SearchBarViewModel searchBar;
		/// <summary>
		/// Computed once per process by constructing the provider and factory. ToggleLauncher
		/// compares a hooked window's manifest id against these two values to let Explorer and
		/// desktop windows fall through to the launcher.
		/// </summary>
		private static string explorerProviderId = new ExplorerHookProvider().ProviderId;
		private static string desktopWindowClassName = new DesktopHookFactory().WindowClassName;

		/// <summary>
		/// Cached codes of the currently registered hotkeys. OnSettingsPropertyChanged needs the
		/// old value to unregister, because the setting already holds the new one. Keys.None means
		/// not registered.
		/// </summary>
		private uint showZenmevelHotkey;
		private uint showFileSearchWindowHotkey;
		private uint showPopupMenuHotkey;

		public LauncherPresenter(HookClient hookClient, LauncherViewModelFactory launcherViewModelFactory,
			ILauncherSearchWindowFactory launcherSearchWindowFactory,
			IFileSearchWindowFactory fileSearchWindowFactory,
			ZenmevelSettings zenmevelSettings, HookedWindowManager hookedWindowManager,
			HotkeyRegistrar hotkeyRegistrar, Func<CommandContext, PopupMenuBuilder> popupMenuBuilderFactory,
			IPopupMenuPresenter popupMenuPresenter,
			ShellOpener shellOpener, ITrackingEventHub trackingEventHub)
		{
			viewModelFactory = launcherViewModelFactory;
			this.launcherSearchWindowFactory = launcherSearchWindowFactory;
			this.fileSearchWindowFactory = fileSearchWindowFactory;

			settings = zenmevelSettings;
			this.hookedWindowManager = hookedWindowManager;
			this.hotkeyRegistrar = hotkeyRegistrar;
			this.popupMenuBuilderFactory = popupMenuBuilderFactory;
			this.popupMenuPresenter = popupMenuPresenter;
			this.shellOpener = shellOpener;
			this.trackingEventHub = trackingEventHub;

			// Hook messages are subscribed before hotkeys are registered, so both input paths are
			// live once construction ends.
			hookClient.MessageHook.MessageReceived += OnHookMessage;


			RegisterHotkeys();
		}

		public void
			RegisterExtension(ISearchExtension extension)
		{
			// Showing the launcher first guarantees that searchBar is non-null before
			// EnterSearchMode. "Press Tab" is recorded as the trigger type in tracking.
			ShowLauncher(null,"Press Tab");
			var searchMode = viewModelFactory.CreateExtensionSearchMode(extension);
			searchBar.EnterSearchMode(searchMode);
		}

		public void ResetLauncher()
		{
			try
			{
				Logger.Trace("Preparing search window...");
				// Builds a search bar view model with true and disposes it at once, then prepares
				// a spare window. Any exception is logged and swallowed, so a reset never throws
				// to the caller.
				viewModelFactory.CreateSearchBarViewModel(true).Dispose();
				Logger.Trace("Search window prepared.");
				launcherSearchWindowFactory.PrepareSpare();

				GC.Collect();
			}
			catch (Exception e)
			{
				Logger.Error(e);
			}
		}

		private void SchedulePrepareSpareWindow()
		{
			// Queued on the calling thread's dispatcher at ApplicationIdle, so spare preparation
			// runs only after pending higher-priority work. It must therefore be called from the
			// UI thread.
			Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
				new Action(PrepareSpareWindow));
		}

		private void HandleClientShow()
		{
			// The client-show message toggles only when no show hotkey is configured. With a
			// hotkey set, the message is ignored here but still marked handled by OnHookMessage.
			if (settings.ShowZenmevelHotkey != (uint) Keys.None)
			{
				return;
			}

			ToggleLauncher();
		}

		private void ToggleLauncher()
		{
			if (settings.DisableHotkeyForFullScreenApps &&
				WindowUtils.IsForegroundAppFullScreen())
			{
				Logger.Debug("Foreground app is full screen, won't show popup menu.");
				return;
			}

			var hwnd = WindowUtils.GetForegroundWindow();
			// Windows of this process skip hooked handling and go straight to toggling the
			// launcher.
			if (!IsOwnWindow(hwnd))
			{
				var hookedWindow = hookedWindowManager.GetOrCreateWindow(hwnd, true);
				if (hookedWindow != null)
				{
					var applicationId = hookedWindow.FilePlugin.Manifest.Id;

					// Hooked apps other than Explorer and the desktop get their own search bar and
					// a hotkey tracking event. Explorer, the desktop, and a null hooked window
					// fall through to the launcher.
					if (!(applicationId == explorerProviderId ||
					      applicationId == desktopWindowClassName))
					{
						hookedWindow.PrepareSearchBar();
						trackingEventHub.Track(new ShowSearchBarTrackingEvent
						{
							TriggerType = ShowSearchBarTrackingEvent.TriggerTypeHotkey
						});
						return;
					}
				}
			}

			if (IsLauncherVisible())
			{
				// Pressing the hotkey again while the launcher is visible either switches to the
				// large file search window or closes the bar, depending on the setting.
				if (settings.PressShowZenmevelHotkeyAgainBehavior ==
				    PressShowZenmevelHotkeyAgainBehavior.SwitchToFileSearch)
				{
					searchBar.ShowLargeFileSearchWindow(StringResources.GetString(14955));
					return;
				}

				searchBar.Close();
				return;
			}

			ShowZenmevel(null, ShowSearchBarTrackingEvent.TriggerTypeHotkey);
		}

		public void ShowZenmevel(string query,string triggerType)
		{
			ShowLauncher(query,triggerType);
		}

		public void ShowLauncher(string query, string triggerType)
		{
			// A hidden but non-null bar is disposed and rebuilt with a fresh view, and CloseWindow
			// is wired so that closing clears searchBar. A visible bar is reused as is.
			if (!IsLauncherVisible())
			{
				searchBar?.Dispose();
				Logger.Trace("Creating search window...");
				searchBar = viewModelFactory.CreateSearchBarViewModel(false);
				Logger.Trace("Search window created, creating view...");
				launcherSearchWindowFactory.CreateView(searchBar);
				searchBar.CloseWindow += OnSearchBarClosed;
			}

			// A null query keeps whatever text the bar already holds.
			if (query != null)
			{
				searchBar.Query = query;
			}

			Logger.Trace("View created, showing...");
			searchBar.Show(true, false);
			searchBar?.NotifyPutCursorToEnd();
			// Tracked on every call, including when the bar was already visible.
			trackingEventHub.Track(new ShowSearchBarTrackingEvent
			{
				TriggerType = triggerType
			});
		}
		private bool IsLauncherVisible()
		{
			return searchBar?.IsVisible ?? false;
		}

		private static bool IsOwnWindow(IntPtr hwnd)
		{
			// The window's owning process id is compared with this process's id. For example, the
			// launcher's own window matches and returns true.
			Win32.GetWindowThreadProcessId(hwnd, out var processId);

			return processId == Process.GetCurrentProcess().Id;
		}

		private void RegisterHotkeys()
		{
			showZenmevelHotkey = settings.ShowZenmevelHotkey;
			if (showZenmevelHotkey != (uint) Keys.None)

			{
				// All three hotkeys share OnHotkey. GetType() is passed as the owner key that
				// RemoveHotkey later uses.
				hotkeyRegistrar.AddHotkey(showZenmevelHotkey, OnHotkey, GetType());
			}

			showFileSearchWindowHotkey = settings.ShowFileSearchWindowHotkey;
			if (showFileSearchWindowHotkey != (uint) Keys.None)
			{
				hotkeyRegistrar.AddHotkey(showFileSearchWindowHotkey, OnHotkey, GetType());
			}

			showPopupMenuHotkey = settings.ShowPopupMenuHotkey;
			if (showPopupMenuHotkey != (uint) Keys.None)
			{
				hotkeyRegistrar.AddHotkey(showPopupMenuHotkey, OnHotkey, GetType());
			}

			settings.PropertyChanged += OnSettingsPropertyChanged;
		}

		/// <summary>
		/// Branch order decides ties: if the launcher and file search settings hold the same code,
		/// only ToggleLauncher runs.
		/// </summary>
		private void OnHotkey(uint hotkey)
		{
			if (hotkey == showZenmevelHotkey)
			{
				ToggleLauncher();
			}
			else if (hotkey == showFileSearchWindowHotkey)
			{
				// While the launcher is visible, the file search hotkey goes through the bar's own
				// command. Otherwise a new window opens with trigger "HotKey".
				if (IsLauncherVisible())
				{
					searchBar.ShowLargeSearchWindowCommand.Execute(null);
				}
				else
				{
					ShowFileSearchWindow(null, "HotKey");
				}
			}
			else if (hotkey == showPopupMenuHotkey)
			{
				Logger.Debug("Popup Menu Hotkey pressed, opening popup menu.");
				ShowPopupMenu();
			}
		}

		public void ShowFileSearchWindow(string id, string triggerType)
		{
			fileSearchWindowFactory.ShowNewWindow(id, triggerType);
		}

		public void ActivateFileSearchWindow(string id, string triggerType)
		{
			fileSearchWindowFactory.ActivateLastWindow(id, triggerType);
		}

		private void ShowPopupMenu()
		{
			var hwnd = WindowUtils.GetForegroundWindow();
			// A hooked foreground window shows its own menu. Otherwise a generic menu is built
			// whose open-folder, open-file and select-file actions all use shellOpener.
			var hookedWindow = hookedWindowManager.GetOrCreateWindow(hwnd, true);
			if (hookedWindow != null)
			{
				hookedWindow.ShowPopupMenu();

				return;
			}

			var commandContext = new CommandContext
			{
				OpenFolder = shellOpener,
				OpenFolderAndSelectFile = shellOpener,
				OpenFile = shellOpener
			};

			var popupMenu = popupMenuBuilderFactory(commandContext).CreateItem(MenuType.Popup);
			// A null menu means nothing is shown and nothing is tracked.
			if (popupMenu != null)
			{
				popupMenuPresenter.ShowMenu(popupMenu);

				trackingEventHub.TrackShowPopupMenu("HotKey");
			}
		}

		private void HandleMiddleClickAtCursor()
		{
			// Returns early when the foreground window's class equals ": fake window".
			if (
				WindowUtils.GetWindowClass(WindowUtils.GetForegroundWindow()) ==
				": fake window")
			{
				return;
			}

			// Resolves the window under the cursor to its root, and only a hooked window handles
			// the click. A null result does nothing.
			Win32.GetCursorPos(out var lpPoint);
			var searchWindow = Win32.WindowFromPoint(lpPoint);

			var hwnd = WindowUtils.GetRootWindow(searchWindow);
			var hookedWindow = hookedWindowManager.GetOrCreateWindow(hwnd, true);
			hookedWindow?.HandleMiddleClick();
		}


		private void OnHookMessage(object sender, HookEventArgs e)
		{
			// Messages other than these two are left unhandled for other subscribers.
			switch (e.Message)
			{
				case WmZenmevelClientShow:
					e.Handled = true;
					Logger.Debug("Received WM_ZENMEVEL_CLIENT_SHOW.");
					HandleClientShow();
					break;
				case WmZenmevelTogglePopupMenu:
					e.Handled = true;
					Logger.Trace("Received WM_ZENMEVEL_TOGGLE_POPUP_MENU.");
					HandleMiddleClickAtCursor();

					break;
			}
		}

		private void PrepareSpareWindow()
		{
			// Skips preparation while the launcher is visible or a spare already exists, and logs
			// any failure.
			if (IsLauncherVisible() || launcherSearchWindowFactory.HasSpare)
			{
				return;
			}

			try
			{
				// Create a spare search window for future use
				launcherSearchWindowFactory.PrepareSpare();
			}
			catch (Exception e)
			{
				Logger.Error(e);
			}
		}

		private void OnSearchBarClosed()
		{
			// Clearing the reference makes the next ShowLauncher build a fresh bar.
			searchBar = null;

			SchedulePrepareSpareWindow();
		}

		private void OnSettingsPropertyChanged(object sender,
			System.ComponentModel.PropertyChangedEventArgs eventArgs)
		{
			switch (eventArgs.PropertyName)
			{
				case nameof(ZenmevelSettings.ShowZenmevelHotkey):
				{
					// The old cached code is removed even when it was Keys.None. The new code is
					// registered only if it is not None.
					hotkeyRegistrar.RemoveHotkey(showZenmevelHotkey, GetType());

					showZenmevelHotkey = settings.ShowZenmevelHotkey;
					if (showZenmevelHotkey == (uint) Keys.None)
					{
						break;
					}

					hotkeyRegistrar.AddHotkey(showZenmevelHotkey, OnHotkey, GetType());
					break;
				}
				case nameof(ZenmevelSettings.ShowFileSearchWindowHotkey):
				{
					hotkeyRegistrar.RemoveHotkey(showFileSearchWindowHotkey, GetType());

					showFileSearchWindowHotkey = settings.ShowFileSearchWindowHotkey;
					if (showFileSearchWindowHotkey == (uint) Keys.None)
					{
						break;
					}

					hotkeyRegistrar.AddHotkey(showFileSearchWindowHotkey, OnHotkey, GetType());
					break;
				}
				case nameof(ZenmevelSettings.ShowPopupMenuHotkey):
				{
					hotkeyRegistrar.RemoveHotkey(showPopupMenuHotkey, GetType());

					showPopupMenuHotkey = settings.ShowPopupMenuHotkey;
					if (showPopupMenuHotkey != (uint) Keys.None)
					{
						hotkeyRegistrar.AddHotkey(showPopupMenuHotkey, OnHotkey, GetType());
					}

					break;
				}
			}
		}
	}

	public class LauncherFooterHintRotation
	{
		private bool previewHintTurn;

		/// <summary>
		/// Each call flips the flag and returns it, giving true, false, true and so on per
		/// instance, starting with true.
		/// </summary>
		public bool NextIsPreviewHintTurn()
		{
			previewHintTurn = !previewHintTurn;
			return previewHintTurn;
		}
	}
}
