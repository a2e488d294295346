/*
 * Watches Windows device-change broadcasts and turns them into three events: a drive letter
 * arriving, a registered device about to be removed, and a pending removal being cancelled.
 * RegisterDevice takes ownership of an open device handle under a PnP name and asks the OS,
 * through INativeDeviceApi, to send handle notifications to a window whose hook is HandleMessage.
 * HandleMessage decodes WM_DEVICECHANGE, maps the notification handle in the message back to a PnP
 * name, closes that entry on a query-remove, and drops it on remove-complete. Dispose unregisters
 * every entry, disposes their file handles, then disposes the window on its own dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Microsoft.Win32.SafeHandles;
using NLog;

namespace Zenmevel.Core.FileSearch;

class DeviceNotificationWatcher : IDisposable
{
    static readonly ILogger logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Event GUIDs compared against custom events in HandleMessage and named in DescribeEventGuid;
    /// the first starts query-remove handling, the second and third count as a cancelled removal,
    /// and the rest are only named in the log.
    /// </summary>
    internal static readonly Guid KnownInterfaceGuid1 = new Guid(StringResources.GetString(87405));
    internal static readonly Guid KnownInterfaceGuid2 = new Guid(StringResources.GetString(87360));
    internal static readonly Guid KnownInterfaceGuid3 = new Guid(StringResources.GetString(87707));
    internal static readonly Guid KnownInterfaceGuid4 = new Guid(StringResources.GetString(87806));
    internal static readonly Guid KnownInterfaceGuid5 = new Guid(StringResources.GetString(87761));
    internal static readonly Guid KnownInterfaceGuid6 = new Guid(StringResources.GetString(87604));
    internal static readonly Guid KnownInterfaceGuid7 = new Guid(StringResources.GetString(87567));
    internal static readonly Guid KnownInterfaceGuid8 = new Guid(StringResources.GetString(87650));

    /// <summary>
    /// The values match the Windows DBT_* codes: the first two are device types read from a
    /// broadcast header, the rest are event codes carried in the WM_DEVICECHANGE wParam.
    /// </summary>
    internal const int HandleDeviceType = 6;
    internal const int VolumeDeviceType = 2;
    internal const int DeviceArrival = 0x8000;
    internal const int QueryRemove = 0x8001;
    internal const int QueryRemoveFailed = 0x8002;
    internal const int RemovePending = 0x8003;
    internal const int RemoveComplete = 0x8004;
    internal const int CustomEvent = 0x8006;

    const int WM_DEVICECHANGE = 0x0219;
    const int DEVICE_NOTIFY_WINDOW_HANDLE = 0x00000000;

    readonly INativeDeviceApi _deviceApi;
    /// <summary>
    /// Null when constructed with registerWindow false; registrations then pass IntPtr.Zero as the
    /// recipient, and HandleMessage, being internal, has to be called directly.
    /// </summary>
    readonly HwndSource? _windowHandle;
    /// <summary>
    /// Each entry owns the SafeFileHandle passed in, which is disposed when the entry is replaced,
    /// closed, removed or the watcher is disposed.
    /// </summary>
    readonly Dictionary<string, DeviceEntry> _registrationsByPnpName = new Dictionary<string, DeviceEntry>();

    internal event Action<char>? VolumeArrived;
    internal event Action<string>? DeviceRemoving;
    internal event Action<string>? RemovalCancelled;

    internal DeviceNotificationWatcher() : this(new NativeDeviceApi(), true)
    {
    }
    
    /// <summary>
    /// With registerWindow false no native window is created, so a substitute deviceApi can be used
    /// without a message loop.
    /// </summary>
    internal DeviceNotificationWatcher(INativeDeviceApi deviceApi, bool registerWindow)
    {
        _deviceApi = deviceApi;
        if (!registerWindow)
            return;
        // Arguments are class style, style, extended style, position, size, name and parent, all
        // zero or null, giving an invisible window; it belongs to the calling thread's dispatcher,
        // which Dispose later relies on.
        _windowHandle = new HwndSource(0, 0, 0, 0, 0, 0, 0, null, IntPtr.Zero);
        _windowHandle.AddHook(HandleMessage);
    }

    internal void RegisterDevice(string pnpName, SafeFileHandle safeHandle)
    {
        // Unusable handles are ignored without registering or disposing anything.
        if (safeHandle == null || safeHandle.IsInvalid || safeHandle.IsClosed)
            return;
        
        // The registration carries only the raw handle value, so the entry must keep safeHandle
        // open for as long as the registration lives.
        IntPtr registration = _deviceApi.RegisterNotification(_windowHandle?.Handle ?? IntPtr.Zero, safeHandle.DangerousGetHandle());

        logger.Debug($"{pnpName}, RegistrationHandle {registration}");
        
        // Registering the same PnP name again unregisters and disposes the previous entry first,
        // so each name has one registration; when registration fails, safeHandle is disposed here,
        // so a usable handle passed in is always consumed.
        if (registration != IntPtr.Zero)
        {
            if (_registrationsByPnpName.TryGetValue(pnpName, out var oldRegistration))
            {
                _deviceApi.UnregisterNotification(oldRegistration.Handle);
                oldRegistration.FileHandle?.Dispose();
            }

            _registrationsByPnpName[pnpName] = new DeviceEntry(registration, safeHandle);
        }
        else
            safeHandle.Dispose();
    }

    [DllImport("user32.dll", EntryPoint = "RegisterDeviceNotification", SetLastError = true)]
    static extern IntPtr RegisterDeviceNotification(
        IntPtr hRecipient,
        ref BroadcastDeviceHandle notificationFilter,
        int flags);

    [DllImport("user32.dll", EntryPoint = "UnregisterDeviceNotification", CharSet = CharSet.Auto)]
    static extern uint UnregisterDeviceNotification(IntPtr hHandle);

    public void Dispose()
    {
        foreach (var pair in _registrationsByPnpName.Values)
        {
            _deviceApi.UnregisterNotification(pair.Handle);
            pair.FileHandle?.Dispose();
        }
        _registrationsByPnpName.Clear();

        // An HwndSource must be disposed on the thread that created it; Invoke blocks until that
        // completes.
        _windowHandle?.Dispatcher.Invoke(new Action(DisposeWindow));
    }

    internal IntPtr HandleMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        // Other messages return zero without setting handled, leaving them to normal window
        // processing.
        if (msg != WM_DEVICECHANGE)
            return IntPtr.Zero;

        logger.Debug($"{wParam.ToInt64()}, {FriendlyDeviceChangeString(wParam)}");

        if (wParam == (IntPtr)DeviceArrival)
        {
            // The common header is read first so lParam is only reinterpreted as a volume
            // broadcast when its type says so.
            if (Marshal.PtrToStructure<BroadcastHeader>(lParam).DeviceType == VolumeDeviceType)
            {
                var vol = Marshal.PtrToStructure<BroadcastVolume>(lParam);
                // Each set bit raises its own event, lowest first: a UnitMask of 0x14 (bits 2 and
                // 4) raises 'C' and then 'E'.
                for (var i = 0; i < 26; i++)
                {
                    var drive = ToLogicalDriveString(vol.UnitMask & (1u << i));
                    if (drive.HasValue)
                    {
                        logger.Debug(string.Format(StringResources.GetString(59546), drive));
                        VolumeArrived?.Invoke(drive.Value);
                    }
                }
            }
        }
        else if (wParam == (IntPtr)QueryRemove)
        {
            var pnpName = GetPnpNameFromMessage(lParam);
            if (pnpName != null)
                HandleQueryRemove(pnpName, StringResources.GetString(59490));

            // Returning 1 (TRUE) grants the removal request; this happens even when the handle is
            // not one of ours.
            handled = true;
            return new IntPtr(1);
        }
        else if (wParam == (IntPtr)QueryRemoveFailed)
        {
            var pnpName = GetPnpNameFromMessage(lParam);
            if (pnpName != null)
                HandleRemovalCancelled(pnpName, StringResources.GetString(59828));
        }
        else if (wParam == (IntPtr)RemoveComplete)
        {
            var pnpName = GetPnpNameFromMessage(lParam);
            if (pnpName != null)
                HandleRemoveComplete(pnpName);
        }
        else if (wParam == (IntPtr)CustomEvent && Marshal.PtrToStructure<BroadcastHeader>(lParam).DeviceType == HandleDeviceType)
        {
            var device = Marshal.PtrToStructure<BroadcastDeviceHandle>(lParam);
            var pnpName = FindPnpNameByHandle(device.NotificationHandle);
            logger.Debug(StringResources.GetString(59920) + DescribeEventGuid(device.EventGuid) + StringResources.GetString(60008)
                + string.Format(StringResources.GetString(59995), device.EventGuid, pnpName ?? StringResources.GetString(59979)));

            if (pnpName != null)
            {
                if (device.EventGuid == KnownInterfaceGuid1)
                    HandleQueryRemove(pnpName, StringResources.GetString(59975));
                else if (device.EventGuid == KnownInterfaceGuid2 || device.EventGuid == KnownInterfaceGuid3)
                    HandleRemovalCancelled(pnpName, DescribeEventGuid(device.EventGuid));
            }
        }

        return IntPtr.Zero;
    }

    /// <summary>
    /// The file handle stays open while DeviceRemoving subscribers run and is closed right after so
    /// the device can go; the stopwatch therefore times the subscribers plus the close. An already
    /// closed entry is only logged, so a query-remove broadcast and a matching custom event for the
    /// same device raise DeviceRemoving once.
    /// </summary>
    private void HandleQueryRemove(string pnpName, string messageType)
    {
        // The indexer cannot miss here because every caller gets pnpName from FindPnpNameByHandle.
        var registration = _registrationsByPnpName[pnpName];
        if (registration.IsClosed)
        {
            logger.Debug(StringResources.GetString(60215) + pnpName + StringResources.GetString(60173) + messageType);
            return;
        }

        logger.Info(StringResources.GetString(60249) + pnpName + StringResources.GetString(61828) + messageType + StringResources.GetString(38399));
        var stopwatch = Stopwatch.StartNew();
        DeviceRemoving?.Invoke(pnpName);
        registration.Close();
        logger.Info(string.Format(StringResources.GetString(38397), pnpName, stopwatch.ElapsedMilliseconds));
    }

    /// <summary>
    /// Only an entry closed by an earlier query-remove raises RemovalCancelled; IsClosed is never
    /// reset, so the entry stays closed and a later query-remove for it is only logged until
    /// RegisterDevice replaces it.
    /// </summary>
    private void HandleRemovalCancelled(string pnpName, string messageType)
    {
        if (!_registrationsByPnpName[pnpName].IsClosed)
            return;

        logger.Info(StringResources.GetString(38374) + pnpName + StringResources.GetString(38205) + messageType + StringResources.GetString(40849));
        RemovalCancelled?.Invoke(pnpName);
    }

    /// <summary>
    /// Unregisters the notification, disposes any still-open file handle and forgets the name;
    /// later messages carrying that handle resolve to null.
    /// </summary>
    private void HandleRemoveComplete(string pnpName)
    {
        var registration = _registrationsByPnpName[pnpName];
        logger.Info(StringResources.GetString(40959) + pnpName + StringResources.GetString(40902));
        _deviceApi.UnregisterNotification(registration.Handle);
        registration.Close();
        _registrationsByPnpName.Remove(pnpName);
    }

    /// <summary>
    /// Returns null for broadcasts that are not handle-type or whose notification handle matches no
    /// entry, logging the known names in the second case.
    /// </summary>
    private string? GetPnpNameFromMessage(IntPtr lParam)
    {
        if (Marshal.PtrToStructure<BroadcastHeader>(lParam).DeviceType != HandleDeviceType)
            return null;

        var device = Marshal.PtrToStructure<BroadcastDeviceHandle>(lParam);
        var pnpName = FindPnpNameByHandle(device.NotificationHandle);
        if (pnpName == null)
        {
            logger.Debug(string.Format(StringResources.GetString(39079), device.NotificationHandle.ToInt64())
                + StringResources.GetString(39156)
                + string.Join(StringResources.GetString(39128), _registrationsByPnpName.Keys)
                + StringResources.GetString(39133));
        }

        return pnpName;
    }

    /// <summary>
    /// Linear scan comparing the registration handle returned by RegisterNotification; the first
    /// match wins.
    /// </summary>
    private string? FindPnpNameByHandle(IntPtr handle)
    {
        foreach (var pair in _registrationsByPnpName)
        {
            if (pair.Value.Handle == handle)
                return pair.Key;
        }

        return null;
    }

    /// <summary>
    /// Used for logging and as the message type of a cancelled removal; an unlisted GUID gets a
    /// fallback string.
    /// </summary>
    static string DescribeEventGuid(Guid eventGuid)
    {
        if (eventGuid == KnownInterfaceGuid1)
            return StringResources.GetString(39122);
        if (eventGuid == KnownInterfaceGuid2)
            return StringResources.GetString(38942);
        if (eventGuid == KnownInterfaceGuid3)
            return StringResources.GetString(39035);
        if (eventGuid == KnownInterfaceGuid4)
            return StringResources.GetString(39021);
        if (eventGuid == KnownInterfaceGuid5)
            return StringResources.GetString(38978);
        if (eventGuid == KnownInterfaceGuid6)
            return StringResources.GetString(39206);
        if (eventGuid == KnownInterfaceGuid7)
            return StringResources.GetString(39177);
        if (eventGuid == KnownInterfaceGuid8)
            return StringResources.GetString(39275);
        return StringResources.GetString(39247);
    }

    static string FriendlyDeviceChangeString(IntPtr wParam)
    {
        switch (wParam.ToInt64())
        {
            case DeviceArrival:
                return StringResources.GetString(84252);
            case QueryRemove:
                return StringResources.GetString(84306);
            case QueryRemoveFailed:
                return StringResources.GetString(84292);
            case RemovePending:
                return StringResources.GetString(87348);
            case RemoveComplete:
                return StringResources.GetString(87324);
            case CustomEvent:
                return StringResources.GetString(87419);
            default:
                return StringResources.GetString(87403);
        }
    }

    /// <summary>
    /// Returns the letter for the lowest set bit among the low 26, or null when none is set;
    /// HandleMessage passes a single-bit mask, so 1u &lt;&lt; 3 gives 'D' and 0 gives null.
    /// </summary>
    private char? ToLogicalDriveString(uint unitMask)
    {
        for (var i = 0; i < 26; i++)
        {
            if ((unitMask & (1u << i)) != 0)
                return (char)('A' + i);
        }

        return null;
    }

    void DisposeWindow()
    {
        // Reached only through Dispose, which calls it only when the window exists.
        _windowHandle!.Dispose();
    }

    /// <summary>
    /// Pairs a notification registration with the file handle it watches; Close is one-way and
    /// leaves Handle registered until HandleRemoveComplete or Dispose unregisters it.
    /// </summary>
    private sealed class DeviceEntry
    {
        public IntPtr Handle { get; }
        public SafeFileHandle? FileHandle { get; private set; }
        public bool IsClosed { get; private set; }

        public DeviceEntry(IntPtr handle, SafeFileHandle safeFileHandle)
        {
            Handle = handle;
            FileHandle = safeFileHandle;
        }

        public void Close()
        {
            FileHandle?.Dispose();
            FileHandle = null;
            IsClosed = true;
        }
    }

    private sealed class NativeDeviceApi : INativeDeviceApi
    {
        public IntPtr RegisterNotification(IntPtr window, IntPtr deviceHandle)
        {
            // The filter names the device handle to watch; Size is filled from the marshalled size
            // because the native call reads the structure's length from it.
            var filter = new BroadcastDeviceHandle { DeviceType = HandleDeviceType, DeviceHandle = deviceHandle };
            filter.Size = Marshal.SizeOf(filter);
            
            // Flags of zero mean the recipient is a window handle.
            return RegisterDeviceNotification(window, ref filter, DEVICE_NOTIFY_WINDOW_HANDLE);
        }

        public void UnregisterNotification(IntPtr notificationHandle)
        {
            UnregisterDeviceNotification(notificationHandle);
        }
    }
    
    internal interface INativeDeviceApi
    {
        IntPtr RegisterNotification(IntPtr window, IntPtr deviceHandle);
        void UnregisterNotification(IntPtr notificationHandle);
    }

    internal struct BroadcastHeader
    {
        public int Size;
        public int DeviceType;
        public int Reserved;
    }

    /// <summary>
    /// Field order and types fix the marshalled layout both when read from lParam and when sent as
    /// a filter; reordering or resizing a field shifts every later offset.
    /// </summary>
    internal struct BroadcastDeviceHandle
    {
        public int Size;
        public int DeviceType;
        public int Reserved;
        public IntPtr DeviceHandle;
        public IntPtr NotificationHandle;
        public Guid EventGuid;
        public long NameOffset;
        public byte DataA;
        public byte DataB;
    }

    /// <summary>
    /// UnitMask holds one bit per drive letter, bit 0 for 'A'.
    /// </summary>
    internal struct BroadcastVolume
    {
        public uint Size;
        public uint DeviceType;
        public uint Reserved;
        public uint UnitMask;
        public ushort Flags;
    }
}
