using System;
using System.Runtime.InteropServices;
using Zenmevel.Core.Utils;
using Zenmevel.Interop;

namespace Zenmevel.Core.Hook;

/// <summary>
/// The dialog operations the hook host runs inside the target (its shell browser and view): the
/// request goes as a WM_Z code, an item id list or text goes through the shared block's buffer.
/// </summary>
internal partial class HookClient
{
    private const int ChangeFolderCode = 33580;
    private const int GetFolderCode = 33581;
    private const int SelectItemCode = 33582;
    private const int PendingSelectionCode = 33583;
    private const int GetFolderPathCode = 33584;

    public bool SetControlText(IntPtr dialog, IntPtr control, string text)
    {
        return Win32.IsWindow(dialog) && this.SendText(control, text);
    }

    public bool ChangeDialogFolder(IntPtr hwnd, ShellItem folder)
    {
        return this.SendWithPidl(hwnd, ChangeFolderCode, folder.PIDL(), IntPtr.Zero);
    }

    public bool SelectDialogItem(IntPtr hwnd, IntPtr pidl, uint flags)
    {
        return this.SendWithPidl(hwnd, SelectItemCode, pidl, (IntPtr) flags);
    }

    public bool SetPendingSelection(IntPtr hwnd, IntPtr pidl)
    {
        return this.SendWithPidl(hwnd, PendingSelectionCode, pidl, IntPtr.Zero);
    }

    public unsafe ShellItem GetDialogFileFolder(IntPtr hwnd)
    {
        lock (this.syncRoot)
        {
            if (this.SendMessage(hwnd, HookConstants.WindowMessageId, (IntPtr) GetFolderCode, IntPtr.Zero) == IntPtr.Zero)
                return null;
            return new ShellItem(PidlHelpers.ClonePidl((IntPtr) this.PointerToDataBase->Buffer));
        }
    }

    public unsafe string GetFolderDialogPath(IntPtr hwnd)
    {
        lock (this.syncRoot)
        {
            if (this.SendMessage(hwnd, HookConstants.WindowMessageId, (IntPtr) GetFolderPathCode, IntPtr.Zero) == IntPtr.Zero)
                return null;
            return Marshal.PtrToStringUni((IntPtr) this.PointerToDataBase->Buffer);
        }
    }

    private unsafe bool SendWithPidl(IntPtr hwnd, int code, IntPtr pidl, IntPtr lParam)
    {
        int size = PidlHelpers.GetPidlSize(pidl);
        if (size == 0 || size > 65536)
            return false;
        lock (this.syncRoot)
        {
            Win32.CopyMemory((IntPtr) this.PointerToDataBase->Buffer, pidl, (uint) size);
            return this.SendMessage(hwnd, HookConstants.WindowMessageId, (IntPtr) code, lParam) != IntPtr.Zero;
        }
    }

    private partial class MappedViewHandle
    {
        /// <summary>Maps the section whose handle the host duplicated into this process and left in the shared block.</summary>
        internal unsafe MappedViewHandle(NativeInputEvent* shared)
        {
            this.mappingHandle = (nint) shared->ExtraInfo;
            if (this.mappingHandle != IntPtr.Zero)
                this.mappedView = Win32.MapViewOfFile(this.mappingHandle, Win32.FileRights.FILE_MAP_READ, 0, 0, 0);
        }
    }
}
