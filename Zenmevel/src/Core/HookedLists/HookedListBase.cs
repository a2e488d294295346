/*
 * Wraps one hooked window so callers can watch it through plain .NET events and filter its typed
 * characters. The constructor registers the window with the hook client under codes 4 and 3 and
 * subscribes to the message hook's two events. Dispose undoes each of those steps, so an
 * undisposed instance keeps its handlers attached to the shared hook. Hook events are matched to
 * this window by handle and turned into the five events, while completed calls pass through the
 * key filter.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Zenmevel.Core.Hook;
using Zenmevel.Core.Utils;

namespace Zenmevel.Core.HookedLists;

internal abstract class HookedListBase : IDisposable
{
    private Func<char, int, bool> keyFilter;
    protected IntPtr windowHandle;
    protected IntPtr parentHandle;
    protected HookClient hook;
    
    public event EventHandler FocusGained;
    
    public event EventHandler FocusLost;
    
    public event EventHandler Moved;
    
    public event EventHandler DoubleClicked;
    
    public event EventHandler Closed;
    
    public Func<char, int, bool> KeyFilter {
        get => keyFilter;
        set => keyFilter = value;
    }
    
    public IntPtr Handle => windowHandle;
    
    protected HookedListBase(IntPtr handle, IntPtr parent, HookClient client)
    {
        windowHandle = handle;
        parentHandle = parent;
        hook = client;
        client.TryRegisterWindow(windowHandle, 4, parentHandle);
        client.TryRegisterWindow(windowHandle, 3, parentHandle);
        hook.MessageHook.MessageReceived += new EventHandler<HookEventArgs>(OnHookEvent);
        hook.MessageHook.CallCompleted += new EventHandler<HookMessageWrapper>(OnHookMessage);
    }
    
    public void Dispose()
    {
        hook.UnregisterWindow(windowHandle, 4);
        hook.UnregisterWindow(windowHandle, 3);
        // Unsubscribing with a new delegate works because delegates compare equal by target and
        // method, so this removes the handler added in the constructor.
        hook.MessageHook.MessageReceived -= new EventHandler<HookEventArgs>(OnHookEvent);
        hook.MessageHook.CallCompleted -= new EventHandler<HookMessageWrapper>(OnHookMessage);
    }
    
    public Rect GetBounds()
    {
        return WindowUtils.GetWindowBounds(windowHandle);
    }
    
    public abstract Task<List<IHookedListItem>> GetItemsAsync();
    
    private void OnHookEvent(object sender, HookEventArgs e)
    {
        if ((IntPtr)e.LParam != windowHandle)
            return;
        // Marked handled for any message aimed at this window, including codes that none of the
        // cases below match.
        e.Handled = true;
        switch (e.Message) {
        case 32973:
            DoubleClicked?.Invoke(this, null);
            break;
        case 32969:
            FocusGained?.Invoke(this, null);
            break;
        case 32970:
            FocusLost?.Invoke(this, null);
            break;
        case 32974:
        case 32975:
            Moved?.Invoke(this, null);
            break;
        case 32971:
            Closed?.Invoke(this, null);
            break;
        }
    }
    
    private void OnHookMessage(object sender, HookMessageWrapper e)
    {
        if ((IntPtr)e.Message.Hwnd != windowHandle)
            return;
        e.Handled = true;
        // Only message 258 reaches the filter, with WParam as the character and LParam as the int.
        // A filter returning true sets Blocked; false, or no filter at all, leaves the message
        // unblocked.
        if (e.Message.Msg != 258U || KeyFilter == null || !KeyFilter(((char)e.Message.WParam), (int)e.Message.LParam))
            return;
        e.Blocked = true;
    }
}
