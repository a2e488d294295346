using System;
using Zenmevel.Core.HookedLists;
using Zenmevel.Core.Utils;

namespace Zenmevel.Core.HookedWindows;

/// <summary>A foreground window that the providers are asked to recognise, with its program's path.</summary>
internal class LayoutRequest : WindowInfo
{
    private string path;

    public LayoutRequest(IntPtr window) : base(window)
    {
    }

    public string Path => path ??= PathUtils.GetPathFromHwnd(Handle);

    public bool HasChildWindow(string className) => WindowUtils.FindChildWindow(Handle, className) != IntPtr.Zero;
}
