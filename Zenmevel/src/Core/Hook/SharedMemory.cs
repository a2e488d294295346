using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Zenmevel.Interop;
using static Zenmevel.Interop.Win32;

namespace Zenmevel.Core.Hook;

internal class SharedMemory : IDisposable
{
    private nint mappingHandle;
    private nint viewHandle;

    public nint ViewHandle
    {
        get => viewHandle;
    }

    public SharedMemory(string name, uint size)
    {
        mappingHandle = CreateFileMapping(
            INVALID_HANDLE_VALUE,
            0,
            FileProtection.ReadWrite,
            0,
            size,
            name);
        if (mappingHandle == IntPtr.Zero) throw new Win32Exception();
        ApplySecurityDescriptor(name);
        viewHandle = MapViewOfFile(mappingHandle, FileRights.FILE_MAP_READ | FileRights.FILE_MAP_WRITE, 0, 0, 0);
        if (viewHandle == IntPtr.Zero) throw new Win32Exception();

        ZeroMemory(viewHandle, new IntPtr(size));
    }

    public void Dispose()
    {
        if (viewHandle != IntPtr.Zero) UnmapViewOfFile(viewHandle);

        if (mappingHandle != IntPtr.Zero) CloseHandle(mappingHandle);

        viewHandle = IntPtr.Zero;

        mappingHandle = IntPtr.Zero;
    }

    private void ApplySecurityDescriptor(string name)
    {
        if (ConvertStringSecurityDescriptorToSecurityDescriptor(StringResources.GetString(50564), 1,
                out var descriptor, IntPtr.Zero))
        {
            if (GetSecurityDescriptorSacl(descriptor, out var _, out var acl, out var _))
                SetNamedSecurityInfo(name, SE_OBJECT_TYPE.SE_KERNEL_OBJECT,
                    SECURITY_INFORMATION.LABEL_SECURITY_INFORMATION, IntPtr.Zero,
                    IntPtr.Zero, IntPtr.Zero, acl);
            LocalFree(descriptor);
        }
    }
}
