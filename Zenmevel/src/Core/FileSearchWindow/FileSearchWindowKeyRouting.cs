/*
 * Decides whether key presses in the results grid and the search bar are consumed, and turns them
 * into select-all, selection navigation or hotkey calls. Each entry point takes the key, the
 * modifiers and optional callbacks, and returns true when the key counts as handled. Each decision
 * is logged with localized text. Hotkeys are packed into a uint by HotkeyUtils.MakeHotkey and
 * passed to the caller's handler, whose result becomes the return value. Null callbacks are
 * skipped, yet select-all and navigation still report the key as handled.
 */
using System;
using System.Windows.Input;
using Zenmevel.Common;
using NLog;

namespace Zenmevel.Core.FileSearchWindow;

public static class FileSearchWindowKeyRouting
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    public static bool TryHandleDataGridPreviewKeyDown(
        Key key,
        ModifierKeys modifiers,
        Action? selectAll,
        Action<FileSearchWindowSelectionNavigation, bool>? handleSelectionNavigationGesture,
        Func<uint, bool>? handleHotkey)
    {
        // Requires Control alone, so Ctrl+Shift+A falls through to the later checks.
        if (modifiers == ModifierKeys.Control && key == Key.A)
        {
            Logger.Debug(StringResources.GetString(58841));
            selectAll?.Invoke();
            return true;
        }

        // Only no modifier or Shift alone qualifies. Shift is passed as the bool argument, so
        // Shift+Down gives (Next, true) and plain Down gives (Next, false).
        if ((modifiers == ModifierKeys.None || modifiers == ModifierKeys.Shift) &&
            TryGetDataGridNavigation(key, out var navigation))
        {
            Logger.Debug(string.Format(StringResources.GetString(57848), modifiers, key, navigation));
            handleSelectionNavigationGesture?.Invoke(navigation, modifiers == ModifierKeys.Shift);
            return true;
        }

        // Only Ctrl+C, Ctrl+X, Ctrl+Return and a bare Delete are forwarded as hotkeys. Any other
        // combination, including Ctrl+Shift+C, returns false here.
        var isHotkey = (modifiers == ModifierKeys.Control && (key == Key.C || key == Key.X || key == Key.Return)) ||
                       (modifiers == ModifierKeys.None && key == Key.Delete);
        if (!isHotkey)
        {
            Logger.Trace(string.Format(StringResources.GetString(57607), modifiers, key));
            return false;
        }

        var hotkey = HotkeyUtils.MakeHotkey(key, modifiers);
        // With no handler the result is false, so the key is not consumed.
        var handled = handleHotkey?.Invoke(hotkey) ?? false;
        Logger.Debug(string.Format(StringResources.GetString(57795), modifiers, key, hotkey, handled));
        return handled;
    }

    public static bool TryHandleSearchBarPreviewKeyDown(
        Key key,
        ModifierKeys modifiers,
        bool hasSelectedText,
        Action<FileSearchWindowSelectionNavigation>? handleSelectionNavigationGesture,
        Func<uint, bool>? handleHotkey)
    {
        // Only an unmodified PageUp or PageDown navigates from the search bar. Arrows, Home and
        // End are not consumed here.
        if (modifiers == ModifierKeys.None && TryGetSearchBarNavigation(key, out var navigation))
        {
            Logger.Debug(string.Format(StringResources.GetString(57990), key, navigation));
            handleSelectionNavigationGesture?.Invoke(navigation);
            return true;
        }

        // Ctrl+C and Ctrl+X go to the result hotkeys only while no text is selected in the search
        // bar. Otherwise they return false and are not consumed.
        if (!hasSelectedText && modifiers == ModifierKeys.Control && (key == Key.C || key == Key.X))
        {
            var hotkey = HotkeyUtils.MakeHotkey(key, modifiers);
            var handled = handleHotkey?.Invoke(hotkey) ?? false;
            Logger.Debug(string.Format(StringResources.GetString(57882), modifiers, key, hotkey, handled));
            return handled;
        }

        Logger.Trace(string.Format(StringResources.GetString(57956), modifiers, key));
        return false;
    }

    /// <summary>
    /// The out value on failure is a placeholder and has no meaning when the method returns false.
    /// </summary>
    private static bool TryGetSearchBarNavigation(Key key, out FileSearchWindowSelectionNavigation navigation)
    {
        switch (key)
        {
            case Key.PageUp:
                navigation = FileSearchWindowSelectionNavigation.PageUp;
                return true;
            case Key.PageDown:
                navigation = FileSearchWindowSelectionNavigation.PageDown;
                return true;
            default:
                navigation = FileSearchWindowSelectionNavigation.Previous;
                return false;
        }
    }

    /// <summary>
    /// Maps six keys to grid navigation. As in the search bar mapping, a false return leaves
    /// Previous as an unused placeholder.
    /// </summary>
    private static bool TryGetDataGridNavigation(Key key, out FileSearchWindowSelectionNavigation navigation)
    {
        switch (key)
        {
            case Key.Up:
                navigation = FileSearchWindowSelectionNavigation.Previous;
                return true;
            case Key.Down:
                navigation = FileSearchWindowSelectionNavigation.Next;
                return true;
            case Key.PageUp:
                navigation = FileSearchWindowSelectionNavigation.PageUp;
                return true;
            case Key.PageDown:
                navigation = FileSearchWindowSelectionNavigation.PageDown;
                return true;
            case Key.Home:
                navigation = FileSearchWindowSelectionNavigation.First;
                return true;
            case Key.End:
                navigation = FileSearchWindowSelectionNavigation.Last;
                return true;
            default:
                navigation = FileSearchWindowSelectionNavigation.Previous;
                return false;
        }
    }
}
