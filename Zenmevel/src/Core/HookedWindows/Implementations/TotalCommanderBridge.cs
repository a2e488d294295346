/*
 * Exchanges paths with a file-manager window through the hook client. One method packs one or two
 * paths into a byte buffer and sends it as copy data. The other reads the window's current path
 * from its child controls. The buffer holds the source path, a carriage return, the target path, a
 * zero, optional flag bytes and a closing zero.
 */
using System;
using System.Text;
using Zenmevel.Core.Hook;
using Zenmevel.Core.Utils;
using Zenmevel.Interop;

namespace Zenmevel.Core.HookedWindows.Implementations;

internal class TotalCommanderBridge
{
    private const string TotalCommanderClass = "TTOTAL_CMD";
    private const uint CommandMessage = 1075u;
    private const int CommandA = 524;
    private const int CommandB = 529;
    private const int CommandC = 2004;
    private HookClient hook;
    
    public TotalCommanderBridge(HookClient client)
    {
        hook = client;
    }
    
    internal bool SendPathToTotalCommander(IntPtr window, string sourcePath, string targetPath = null, bool leftRight = false, bool newTab = false)
    {
        bool sent;
        // Nothing is sent when the window is null or when both paths are empty; a single empty
        // path is allowed.
        if (window == IntPtr.Zero || string.IsNullOrEmpty(sourcePath) && string.IsNullOrEmpty(targetPath))
            sent = false;
        else {
            // At least 1040 bytes. The 16 spare bytes cover the two three-byte preambles, up to
            // two added backslashes and the five separator and flag bytes.
            var buffer = new byte[Math.Max(1040, Encoding.UTF8.GetByteCount(sourcePath ?? string.Empty) + Encoding.UTF8.GetByteCount(targetPath ?? string.Empty) + 16)];
            var startIndex = 0;
            AppendPath(sourcePath, buffer, ref startIndex);
            buffer[startIndex++] = 13;
            AppendPath(targetPath, buffer, ref startIndex);
            buffer[startIndex++] = 0;
            // Byte 83 is written when leftRight is false and byte 84 when newTab is true, each at
            // most once.
            if (!leftRight)
                buffer[startIndex++] = 83;
            if (newTab)
                buffer[startIndex++] = 84;
            buffer[startIndex++] = 0;
            // For example, source C:\a with default flags gives 3 preamble bytes, 4 path bytes, an
            // added backslash, the carriage return, a zero, byte 83 and a final zero, so 12 bytes
            // are sent.
            hook.SendCopyData(window, IntPtr.Zero, new IntPtr(17475), startIndex, buffer, 0u);
            sent = true;
        }
        return sent;
    }
    
    internal string GetCurrentPath(IntPtr window)
    {
        string name = null;
        // Tries two child lookups by resource string. On a hit it climbs to that child's parent,
        // and the next search runs under that parent.
        var windowByPath = WindowUtils.FindChildWindow(window, StringResources.GetString(57517));
        if (windowByPath == IntPtr.Zero)
            windowByPath = WindowUtils.FindChildWindow(window, StringResources.GetString(58054));
        if (windowByPath != IntPtr.Zero)
            windowByPath = Win32.GetParent(windowByPath);
        var windowByClass = WindowUtils.FindChildWindow(windowByPath, StringResources.GetString(57906));
        if (windowByClass == IntPtr.Zero)
            windowByClass = WindowUtils.FindChildWindow(windowByPath, StringResources.GetString(57899));
        if (windowByClass != IntPtr.Zero) {
            name = hook.GetWindowText(windowByClass);
            name = name?.Trim();
            // A trailing '>' is stripped after trimming, so text such as C:\dir> becomes C:\dir.
            if (!string.IsNullOrEmpty(name) && name[name.Length - 1] == '>')
                name = name.Remove(name.Length - 1);
        }
        if (string.IsNullOrEmpty(name)) {
            var typeList = FindPathControl(window);
            // Fallback when no text was found. The control matched by class and ID 1001 is read
            // between two sends of CommandC, with command 2019 sent just before the read.
            if (typeList != IntPtr.Zero) {
                hook.SendMessage(window, CommandMessage, new IntPtr(CommandC), IntPtr.Zero);
                hook.SendMessage(window, CommandMessage, new IntPtr(2019), IntPtr.Zero);
                name = hook.GetWindowText(typeList);
                hook.SendMessage(window, CommandMessage, new IntPtr(CommandC), IntPtr.Zero);
            }
        }
        return name;
    }
    
    private IntPtr FindPathControl(IntPtr window)
    {
        return WindowUtils.FindChildWindow(window,
            control => WindowUtils.GetWindowClass(control) == StringResources.GetString(52880) && Win32.GetDlgCtrlID(control) == 1001);
    }
    
    private void AppendPath(string text, byte[] buffer, ref int offset)
    {
        if (string.IsNullOrEmpty(text))
            return;
        // A UTF8Encoding built with true gives the three-byte byte-order mark as its preamble, so
        // each non-empty path starts with it.
        var utf8Encoding = new UTF8Encoding(true);
        var preamble = utf8Encoding.GetPreamble();
        Array.Copy(preamble, 0, buffer, offset, preamble.Length);
        offset += preamble.Length;
        var count = utf8Encoding.GetBytes(text, 0, text.Length, buffer, offset);
        offset += count;
        // Byte 92 is the ASCII backslash. A path already ending in one gets no second backslash,
        // and an empty path gets neither preamble nor backslash.
        if (buffer[offset - 1] == 92)
            return;
        buffer[offset++] = 92;
    }
}
