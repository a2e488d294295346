using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using Zenmevel.Core.Utils;
using Zenmevel.Interop;
using NLog;
// ReSharper disable InconsistentNaming

namespace Zenmevel.Core.Hook;

class SharedMemoryListReader
{
    private readonly int itemCount;
    private readonly int itemHandleOffsetTableSize;
    private int        curOffset;
    private IntPtr     mem;

    internal int ItemCount => this.itemCount;
    internal int ByteLength => this.itemHandleOffsetTableSize;

    internal SharedMemoryListReader(IntPtr mem)
    {
        this.mem = mem;
        this.itemHandleOffsetTableSize = this.ReadInt();
        this.itemCount = this.ReadInt();
    }

    internal IntPtr ReadNextItem()
    {
        if (this.curOffset < 0 || (long) this.curOffset + 4 > this.ByteLength)
        {
            return IntPtr.Zero;
        }

        int itemHandleOffset = this.ReadInt();
        if (itemHandleOffset < 0 || (long) this.curOffset + itemHandleOffset > this.ByteLength)
        {
            return IntPtr.Zero;
        }

        IntPtr itemPtr = IntPtr.Add(this.mem, this.curOffset);
        this.curOffset += itemHandleOffset;

        return this.curOffset > this.ByteLength ? IntPtr.Zero : itemPtr;
    }

    private int ReadInt()
    {
        int value = Marshal.ReadInt32(this.mem, this.curOffset);
        this.curOffset += 4;
        return value;
    }
}

internal static class HookConstants
{
    public const int WordBase          = 0x10000;
    public const int ToolbarNotifyCode = 0x407;

    public const int ShowHotkeyCode = 32895;
    public const string SendMessageName = "WM_ZENMEVEL_SENDMESSAGE";
    public const string CallCompleteEventName = "ZenmevelEventHookComCallComplete";
    public const int HookReadyCode = 4726;

    public const int ShowMainCode        = 32869;
    public const int HideMainCode        = 32870;
    public const int ShowSettingsCode    = 32871;
    public const int ShowSearchCode      = 32872;
    public const int ShowHelpCode        = 32876;
    public const int OpenFolderCode      = 32969;
    public const int OpenFileCode        = 32970;
    public const int CopyPathCode        = 32971;
    public const int RenameItemCode      = 32972;
    public const int DeleteItemCode      = 32973;
    public const int NewFolderCode       = 32974;
    public const int SelectAllCode       = 32975;
    public const int RefreshViewCode     = 32976;
    public const int ShowPropertiesCode  = 32977;
    public const int NavigateUpCode      = 33069;
    public const int NavigateBackCode    = 33070;
    public const int NavigateForwardCode = 33071;
    public const int OpenTerminalCode    = 33072;
    public const int OpenInTabCode       = 33073;
    public const int CloseTabCode        = 33074;

    public const int NextTabCode         = 33169;
    public const int PreviousTabCode     = 33171;
    public const int ReadListCode        = 33172;
    public const int ToggleViewCode      = 33173;
    public const int SortByNameCode      = 33174;
    public const int SortByDateCode      = 33175;
    public const int CloseWindowCode     = 33176;
    public const int PinWindowCode       = 33177;
    public const int UnpinWindowCode     = 33178;
    public const int ZoomInCode          = 33179;
    public const int ZoomOutCode         = 33180;
    public const int ResetZoomCode       = 33181;
    public const int ActivateWindowCode  = 33269;
    public const int MinimizeWindowCode  = 33270;
    public const int MaximizeWindowCode  = 33271;
    public const int RestoreWindowCode   = 33272;
    public const int FlashWindowCode     = 33273;
    public const int ShowWindowCode      = 33274;
    public const int HideWindowCode      = 33275;
    public const int FocusPaneCode       = 33276;
    public const int ToggleSidebarCode   = 33369;
    public const int ToggleStatusCode    = 33370;
    public const int ListPrevCode        = 33469;
    public const int ListNextCode        = 33470;
    public const int ListFirstCode       = 33471;
    public const int SetWindowStateCode  = 33569;
    public const int ReleaseWindowCode   = 33570;
    public const int SetWindowFlagCode   = 33571;
    public const int ClearWindowFlagCode = 33572;
    public const int ApplyFilterCode     = 33618;
    public const int MenuOpenCode        = 5682;
    public const int ClearFilterCode     = 33669;
    public const int ToggleFilterCode    = 33670;
    public const int SearchNextCode      = 33671;
    public const int SearchPrevCode      = 33672;
    public const int SelectNextCode      = 33673;
    public const int SelectPrevCode      = 33674;
    public const int ScrollUpCode        = 33675;
    public const int ScrollDownCode      = 33676;
    public const int ShowContextMenuCode = 33769;

    public const int CopyDataKind = 3;
    public const int ExtendedKind = 4;

    public const int ComCallSignature    = 18001;
    public const int ComCallAltSignature = 18002;
    public const int CopyDataSignature   = 18055;

    public const string ToolbarClassName          = "ZenmevelToolbarCls";
    public const string ToolbarWindowName         = "ZenmevelToolbarWnd";
    public const string ServerWindowName          = "Zenmevel_ServerWindow";
    public const string MainSharedMemoryName      = "ZenmevelX_MainSharedMemory";
    public const string ProcessSharedMemoryPrefix = "ZenmevelX_ProcessSharedMemory_";
    public const int BufferSize                   = 1024;
    public const int HighWordFlag                 = 32768;

    public static uint PackWords(uint wParamL, uint wParamH)
    {
        return (wParamL & 0xffff) | ((wParamH & 0xffff) << 16);
    }

    private static uint? windowMessageId;

    public static uint WindowMessageId => windowMessageId ??= Win32.RegisterWindowMessage(StringResources.GetString(50332));
}

internal class HookHelperLauncher
{
    private static readonly ILogger L = LogManager.GetCurrentClassLogger();

    private ZenmevelServiceClient serviceClient;
    private string executablePath;

    private int threadId = -1;
    private int processId = -1;

    public HookHelperLauncher(ZenmevelServiceClient client, bool is64)
    {
        this.serviceClient = client;
        this.executablePath = Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory,
            string.Format(StringResources.GetString(50309), (object) (is64 ? 64 : 32)));
    }

    public bool Start()
    {
        try
        {
            long processInf = serviceClient.RunHookHost(executablePath);
            this.processId = (int) (processInf >> 32);
            this.threadId = (int) (processInf & (long) uint.MaxValue);
            if (this.processId <= 0 || this.threadId <= 0)
            {
                throw new InvalidOperationException(StringResources.GetString(50388) + executablePath + StringResources.GetString(50226));
            }

            return true;
        }
        catch (FaultException ex)
        {
            L.Fatal(StringResources.GetString(50208) + executablePath + StringResources.GetString(50272) + ex.Message +
                    StringResources.GetString(56150) + ex.Code.Name);
            throw;
        }
    }

    public void Stop()
    {
        try
        {
            Process processById = Process.GetProcessById(this.processId);
            Win32.PostThreadMessage(this.threadId, 18U, IntPtr.Zero, IntPtr.Zero);
            processById.WaitForExit();
        }
        catch (Exception ex)
        {
            L.Info(string.Format(StringResources.GetString(58443), this.executablePath, ex));
        }
    }
}

internal partial class HookClient : IDisposable
{
    private static readonly ILogger L = LogManager.GetCurrentClassLogger();

    private WindowMessageHook messageHook;
    private readonly ZenmevelServiceClient serviceClient;
    private SharedMemory sharedMemory;
    private HookHelperLauncher launcher32;
    private HookHelperLauncher launcher64;
    private unsafe NativeInputEvent* PointerToDataBase;

    public WindowMessageHook MessageHook
    {
        get => this.messageHook;
        private set => this.messageHook = value;
    }

    private object syncRoot = new object();
    private WindowHookRegistry hookRegistry = new WindowHookRegistry();

    public HookClient(ZenmevelServiceClient client)
    {
        this.serviceClient = client;
    }

    public unsafe bool Initialize()
    {
        this.sharedMemory = new SharedMemory(StringResources.GetString(50414), (uint) sizeof (NativeInputEvent));
        this.PointerToDataBase = (NativeInputEvent*) ((IntPtr) this.sharedMemory.ViewHandle).ToPointer();
        this.MessageHook = new WindowMessageHook();
        this.PointerToDataBase->EventType = (uint) (int) (IntPtr) this.MessageHook.WindowHandle;
        this.launcher32 = new HookHelperLauncher(this.serviceClient, false);
        this.launcher32.Start();
        if (Environment.Is64BitOperatingSystem)
        {
            this.launcher64 = new HookHelperLauncher(this.serviceClient, true);
            this.launcher64.Start();
        }

        this.PointerToDataBase->Timeout = 1;
        return true;
    }

    public unsafe void Dispose()
    {
        this.PointerToDataBase->Timeout = 0;
        this.launcher32?.Stop();
        this.launcher64?.Stop();
        this.sharedMemory.Dispose();
        this.MessageHook.Dispose();
    }

    public bool TrySendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
    {
        return this.SendRaw(false, hWnd, msg, wParam, lParam, HookClient.MessageDataKind.Value, 0) != IntPtr.Zero;
    }

    public IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
    {
        return this.SendRaw(true, hWnd, msg, wParam, lParam, HookClient.MessageDataKind.Value, 0);
    }

    public unsafe bool SendText(IntPtr hWnd, string msgText)
    {
        fixed (char* ptr = msgText)
            return this.SendRaw(true, hWnd, 12U, IntPtr.Zero, (IntPtr) ptr, HookClient.MessageDataKind.Text, 2 * (1 + msgText.Length)) != IntPtr.Zero;
    }

    public unsafe bool SetWindowState(IntPtr toolbarWindowHwnd, IntPtr hwndFrom, IntPtr hDroppedData, WND_MAINTYPE mainType, WND_SUBTYPE subType)
    {
        lock (this.syncRoot)
        {
            this.PointerToDataBase->Bounds.Left = (uint) (int) hDroppedData;
            this.PointerToDataBase->Bounds.Top = CombineWords((uint) mainType, (uint) subType);
            this.PointerToDataBase->Bounds.Right = 0;
            Win32.SendMessage(toolbarWindowHwnd, HookConstants.WindowMessageId, (IntPtr) HookConstants.SetWindowStateCode, hwndFrom);
            int dragDropProcessed = this.PointerToDataBase->Bounds.Right;
            return dragDropProcessed != 0;
        }
    }

    public void ReleaseWindow(IntPtr toolbarWindowHwnd)
    {
        this.SendMessage(toolbarWindowHwnd, HookConstants.WindowMessageId, (IntPtr) HookConstants.ReleaseWindowCode, IntPtr.Zero);
    }

    public string GetWindowText(IntPtr toolbarWindowHwnd)
    {
        StringBuilder buffer = new StringBuilder(1000);
        IntPtr lpdwResult;
        Win32.SendMessageTimeoutText(toolbarWindowHwnd, 13, 1000, buffer, Win32.SendMessageTimeoutFlags.SMTO_NORMAL, 1000U, out lpdwResult);
        return lpdwResult != IntPtr.Zero ? buffer.ToString() : null;
    }

    public unsafe IntPtr SendCopyData(IntPtr targetWindow, IntPtr fromWindow, IntPtr data_dwData, int data_cbData, byte[] data_lpData, uint userIL = 0)
    {
        fixed (byte* lpData = data_lpData)
        {
            Win32.COPYDATASTRUCT cds = new Win32.COPYDATASTRUCT
            {
                dwData = data_dwData,
                cbData = data_cbData,
                lpData = (IntPtr) lpData
            };
            return this.SendRaw(true, targetWindow, 74U, fromWindow, (IntPtr) (void*) &cds, HookClient.MessageDataKind.CopyData, 0);
        }
    }

    public unsafe IntPtr GetSharedSlot(IntPtr hwnd)
    {
        return WindowUtils.Is64BitProcessWindow(hwnd) 
            ? (IntPtr) (long) this.PointerToDataBase->EventFlags 
            : (IntPtr) (long) this.PointerToDataBase->EventCode;
    }

    public bool TryRegisterWindow(IntPtr hwnd, int msg, IntPtr lParam)
    {
        return this.hookRegistry.TryRegisterWindow(hwnd, msg, lParam);
    }

    public void UnregisterWindow(IntPtr hwnd, int msg)
    {
        this.hookRegistry.UnregisterWindow(hwnd, msg);
    }

    internal void RequestClose(IntPtr toolbarWindowHwnd)
    {
        this.SendMessage(toolbarWindowHwnd, HookConstants.WindowMessageId, (IntPtr) HookConstants.CloseWindowCode, IntPtr.Zero);
    }

    internal void ActivateWindow(IntPtr windowHwnd, IntPtr explorerHwnd)
    {
        if (!Win32.IsWindow(windowHwnd))
            return;
        WindowUtils.ForceForegroundWindow(explorerHwnd, default(Win32.MouseFlag));
        this.SendMessage(explorerHwnd, HookConstants.WindowMessageId, (IntPtr) HookConstants.ActivateWindowCode, windowHwnd);
        this.TrySendMessage(windowHwnd, 256U, (IntPtr) 13, IntPtr.Zero);
        this.TrySendMessage(windowHwnd, 257U, (IntPtr) 13, IntPtr.Zero);
    }

    internal unsafe bool TryReadList(IntPtr dialogHwnd, uint dialogCookie, ref ShellItem headerItem, List<ShellItem> items)
    {
        lock (this.syncRoot)
        {
            if (this.SendMessage(dialogHwnd, HookConstants.WindowMessageId, (IntPtr) HookConstants.ReadListCode, (IntPtr) (int) dialogCookie) == IntPtr.Zero)
                return false;
            using (HookClient.MappedViewHandle mappedView = new HookClient.MappedViewHandle(this.PointerToDataBase))
            {
                if (mappedView.MappedView == IntPtr.Zero)
                    return false;
                SharedMemoryListReader listReader = new SharedMemoryListReader(mappedView.MappedView);
                if (listReader.ItemCount <= 0)
                    return false;
                headerItem = new ShellItem(PidlHelpers.ClonePidl(listReader.ReadNextItem()));
                items.Clear();
                items.Capacity = Math.Min(listReader.ItemCount, Math.Max(0, listReader.ByteLength) / 4);
                while (true)
                {
                    IntPtr itemPtr = listReader.ReadNextItem();
                    if (itemPtr != IntPtr.Zero)
                        items.Add(new ShellItem(PidlHelpers.ClonePidl(itemPtr)));
                    else
                        break;
                }

                return true;
            }
        }
    }

    private static uint CombineWords(uint low, uint high)
    {
        return low & ushort.MaxValue | (high & ushort.MaxValue) << 16;
    }

    #region SendRaw Definition

    internal unsafe IntPtr SendRaw(
        bool returnResult,
        IntPtr targetWindow,
        uint originMsg,
        IntPtr data_dwData,
        IntPtr data_lpData,
        HookClient.MessageDataKind dataType,
        int data_LpDataSize)
    {
        int size = 12 + sizeof (IntPtr) * 2;
        Win32.COPYDATASTRUCT? copyData = new Win32.COPYDATASTRUCT?();

        if (dataType == HookClient.MessageDataKind.CopyData)
        {
            copyData = new Win32.COPYDATASTRUCT?(Marshal.PtrToStructure<Win32.COPYDATASTRUCT>(data_lpData));
        }

        switch (dataType)
        {
            case HookClient.MessageDataKind.Value:
                size += sizeof (IntPtr);
                break;
            case HookClient.MessageDataKind.Text:
                size += data_LpDataSize;
                break;
            case HookClient.MessageDataKind.CopyData:
                size += sizeof (IntPtr) + 4 + copyData.Value.cbData;
                break;
        }

        fixed (byte* bufferPtr = new byte[size])
        {
            IntPtr ptr = (IntPtr) bufferPtr;
            Marshal.WriteInt32(ptr, returnResult ? 1 : 0);
            IntPtr windowField = ptr + 4;
            Marshal.WriteIntPtr(windowField, targetWindow);
            IntPtr messageField = windowField + sizeof (IntPtr);
            Marshal.WriteInt32(messageField, (int) originMsg);
            IntPtr wParamField = messageField + 4;
            Marshal.WriteIntPtr(wParamField, data_dwData);
            IntPtr kindField = wParamField + sizeof (IntPtr);
            Marshal.WriteInt32(kindField, (int) dataType);
            IntPtr dataField = kindField + 4;
            if (dataType == HookClient.MessageDataKind.Value)
            {
                Marshal.WriteIntPtr(dataField, data_lpData);
            }
            else if (dataType == HookClient.MessageDataKind.Text)
            {
                Win32.CopyMemory(dataField, data_lpData, (uint) data_LpDataSize);
            }
            else if (dataType == HookClient.MessageDataKind.CopyData)
            {
                Marshal.WriteIntPtr(dataField, copyData.Value.dwData);
                IntPtr cbDataField = dataField + sizeof (IntPtr);
                Marshal.WriteInt32(cbDataField, copyData.Value.cbData);
                IntPtr bytesField = cbDataField + 4;
                Win32.CopyMemory(bytesField, copyData.Value.lpData, (uint) copyData.Value.cbData);
            }

            IntPtr zenmevelHookHwnd = this.GetSharedSlot(targetWindow);

            Win32.COPYDATASTRUCT lParam = new Win32.COPYDATASTRUCT
            {
                dwData = (IntPtr) HookConstants.CopyDataSignature,
                cbData = size,
                lpData = (IntPtr) bufferPtr
            };

            return Win32.SendMessage(zenmevelHookHwnd, 74U, IntPtr.Zero, (IntPtr) (void*) &lParam);
        }
    }

    #endregion

    internal enum MessageDataKind
    {
        Value = 1,
        Text,
        CopyData,
    }

    /// <summary>
    /// See also SharedMemoryListReader.
    /// </summary>
    private partial class MappedViewHandle : IDisposable
    {
        private readonly nint mappedView;
        private readonly nint mappingHandle;

        internal nint MappedView => this.mappedView;

        public void Dispose()
        {
            if (this.mappingHandle != IntPtr.Zero)
            {
                Win32.UnmapViewOfFile(this.MappedView);
                Win32.CloseHandle(this.mappingHandle);
            }
        }
    }
}
