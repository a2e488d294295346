/*
 * Captures a window's handle, its parent's handle and the class names of both at construction.
 * Later changes to the window are not reflected.
 */
using System;
using Zenmevel.Interop;

namespace Zenmevel.Core.HookedLists;

internal class WindowInfo
{
    private readonly IntPtr handle;
    private readonly IntPtr parentHandle;
    private readonly string className;
    private readonly string parentClassName;
    
    public IntPtr Handle => handle;
    
    public IntPtr ParentHandle => parentHandle;
    
    public string ClassName => className;
    
    public string ParentClassName => parentClassName;
    
    public WindowInfo(IntPtr window)
    {
        handle = window;
        parentHandle = Win32.GetParent(window);
        className = Core.Utils.WindowUtils.GetWindowClass(window);
        parentClassName = Core.Utils.WindowUtils.GetWindowClass(ParentHandle);
    }
}
