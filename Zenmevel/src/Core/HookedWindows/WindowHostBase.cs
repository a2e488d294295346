using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Zenmevel.Common;
using Zenmevel.Core.Hook;
using Zenmevel.Core.HookedLists;
using Zenmevel.Core.Utils;
using Zenmevel.Interop;
using NLog;

namespace Zenmevel.Core.HookedWindows;

internal class WindowHostBase : IDisposable
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    private const int WmCopyData = 0x004A;
    private const uint MessageFilterAllow = 1;
    private const uint ActivationMessage = 33272;
    private const uint DismissMessage = 33270;
    private const uint ForegroundMessage = 33273;

    public enum HookSlot
    {
        PrimarySlot = 7,
        SecondarySlot = 2
    }

    protected WND_MAINTYPE windowMainType;
    protected nint windowHandle;
    protected HookClient hookService;
    private IDisposable messageSource; // the HwndSource message window, once attached
    private bool isWindowStateSet;

    private readonly List<HookSlot> hookSlots =
        new List<HookSlot>();

    private nint targetWindow;
    private IHookedListSource hookedItems;

    public WindowHostBase(WND_MAINTYPE mainType)
    {
        windowMainType = mainType;
    }

    public WindowHostBase()
        : this(WND_MAINTYPE.WND_NONE)
    {
    }

    public nint WindowHandle { get => targetWindow; set => targetWindow = value; }

    public IHookedListSource HookedItems { get => hookedItems; set => hookedItems = value; }

    public event EventHandler ActivationRequested;

    public event EventHandler DismissRequested;

    public event Action<bool> ForegroundChanged;

    public virtual void Dispose()
    {
        Logger.Debug(StringResources.GetString(51134));

        if (hookService != null)
        {
            foreach (HookSlot slot in hookSlots) hookService.UnregisterWindow(WindowHandle, (int)slot);

            if (isWindowStateSet) hookService.ReleaseWindow(WindowHandle);
        }

        messageSource?.Dispose();
    }

    public virtual bool AttachToWindow(nint window, HookClient client)
    {
        WindowHandle = window;

        windowHandle = client.GetSharedSlot(window);
        if (windowHandle == IntPtr.Zero) return false;

        hookService = client;
        var source = new HwndSource(0, 0, 0, 0, 0, 0, 0, null, Win32.HWND_MESSAGE);
        messageSource = source;
        source.AddHook(WndProc);

        Win32.ChangeWindowMessageFilterEx(source.Handle, HookConstants.WindowMessageId, MessageFilterAllow, IntPtr.Zero);
        Win32.ChangeWindowMessageFilterEx(source.Handle, (uint)WmCopyData, MessageFilterAllow, IntPtr.Zero);

        isWindowStateSet = client.SetWindowState(windowHandle, window, source.Handle, windowMainType, WND_SUBTYPE.WNDST_NONE);
        return isWindowStateSet;
    }

    public void AddHook(HookSlot slot)
    {
        hookService.TryRegisterWindow(WindowHandle, (int)slot, windowHandle);
        hookSlots.Add(slot);
    }

    public virtual Rect GetPlacementBounds()
    {
        return WindowUtils.GetWindowBounds(WindowHandle);
    }

    private nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
    {
        if (msg == HookConstants.WindowMessageId)
        {
            handled = true;
            return DispatchMessage((uint)(int)wParam, lParam);
        }

        if (msg == WmCopyData)
        {
            Win32.COPYDATASTRUCT copy = Marshal.PtrToStructure<Win32.COPYDATASTRUCT>(lParam);
            handled = true;
            return HandleCopyData(copy);
        }

        return IntPtr.Zero;
    }

    protected virtual nint DispatchMessage(uint message, nint data)
    {
        switch (message)
        {
            case ActivationMessage:
                ActivationRequested?.Invoke(this, null);
                break;
            case DismissMessage:
                DismissRequested?.Invoke(this, null);
                break;
            case ForegroundMessage:
                ForegroundChanged?.Invoke(data != IntPtr.Zero);
                break;
        }

        return IntPtr.Zero;
    }

    protected virtual nint HandleCopyData(in Win32.COPYDATASTRUCT data)
    {
        return IntPtr.Zero;
    }
}
