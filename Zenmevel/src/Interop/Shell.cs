using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Zenmevel.Interop
{
    /// <summary>Shell namespace declarations (IShellFolder, IShellItem, known folders, PIDL helpers) provided by Windows.</summary>
    public static class Shell
    {
        public const int S_OK = 0;

        public static readonly Guid FOLDERID_Downloads = new Guid("374DE290-123F-4565-9164-39C4925E467B");
        public static readonly Guid FOLDERID_AppsFolder = new Guid("1e87508d-89c2-42f0-8a7e-645a0f50ca58");
        public static readonly Guid BHID_EnumItems = new Guid("94f60519-2850-4924-aa5a-d15e84868039");
        public static readonly Guid BHID_PropertyStore = new Guid("0384e1a4-1523-439c-a4c8-ab911052f586");

        [Flags]
        public enum SFGAO : uint
        {
            FOLDER = 0x20000000,
            SFGAO_FOLDER = FOLDER,
            FILESYSTEM = 0x40000000,
            SFGAO_FILESYSTEM = FILESYSTEM
        }

        [Flags]
        public enum SHCONT : uint
        {
            SHCONTF_FOLDERS = 0x20,
            SHCONTF_NONFOLDERS = 0x40
        }

        [Flags]
        public enum SVSIF : uint
        {
            SVSIF_SELECT = 0x1,
            SVSI_SELECT = SVSIF_SELECT,
            SVSIF_DESELECTOTHERS = 0x4,
            SVSI_DESELECTOTHERS = SVSIF_DESELECTOTHERS,
            SVSIF_ENSUREVISIBLE = 0x8,
            SVSI_ENSUREVISIBLE = SVSIF_ENSUREVISIBLE,
            SVSIF_FOCUSED = 0x10,
            SVSI_FOCUSED = SVSIF_FOCUSED,
            SVSIF_TRANSLATEPT = 0x20,
            SVSI_TRANSLATEPT = SVSIF_TRANSLATEPT,
            SVSIF_SELECTIONMARK = 0x40,
            SVSI_SELECTIONMARK = SVSIF_SELECTIONMARK,
            SVSIF_NOTAKEFOCUS = 0x40000000,
            SVSI_NOTAKEFOCUS = SVSIF_NOTAKEFOCUS
        }

        public enum SIGDN : uint
        {
            NORMALDISPLAY = 0,
            SIGDN_NORMALDISPLAY = NORMALDISPLAY,
            SIGDN_FILESYSPATH = 0x80058000
        }

        [StructLayout(LayoutKind.Explicit, Size = 264)]
        public struct STRRET
        {
            [FieldOffset(0)] public uint uType;
            [FieldOffset(4)] public IntPtr pOleStr;
            [FieldOffset(4)] public uint uOffset;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct PROPERTYKEY
        {
            public Guid fmtid;
            public uint pid;

            public PROPERTYKEY(Guid fmtid, uint pid)
            {
                this.fmtid = fmtid;
                this.pid = pid;
            }

            public static PROPERTYKEY AppUserModel_ID => new PROPERTYKEY(new Guid("9F4C2855-9F79-4B39-A8D0-E1D42DE1D5F3"), 5);
            public static PROPERTYKEY AppUserModel_PackageFamilyName => new PROPERTYKEY(new Guid("9F4C2855-9F79-4B39-A8D0-E1D42DE1D5F3"), 17);
        }

        /// <summary>A PROPVARIANT read from a property store; GetValue converts it, Dispose clears it.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PROPVARIANT : IDisposable
        {
            public ushort vt;
            public ushort wReserved1;
            public ushort wReserved2;
            public ushort wReserved3;
            public IntPtr p;
            public int p2;

            public object GetValue()
            {
                var handle = GCHandle.Alloc(this, GCHandleType.Pinned);
                try
                {
                    return Marshal.GetObjectForNativeVariant(handle.AddrOfPinnedObject());
                }
                catch (ArgumentException)
                {
                    return null;
                }
                finally
                {
                    handle.Free();
                }
            }

            public void Dispose()
            {
                PropVariantClear(ref this);
            }
        }

        [ComImport, Guid("000214E6-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IShellFolder
        {
            [PreserveSig]
            int ParseDisplayName(IntPtr hwnd, [MarshalAs(UnmanagedType.Interface)] object bindContext, [MarshalAs(UnmanagedType.LPWStr)] string displayName, out uint eaten, out IntPtr pidl, ref uint attributes);

            [PreserveSig]
            int EnumObjects(IntPtr hwnd, SHCONT flags, out IEnumIDList enumIDList);

            [PreserveSig]
            int BindToObject(IntPtr pidl, [MarshalAs(UnmanagedType.Interface)] object bindContext, ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object result);

            [PreserveSig]
            int BindToStorage(IntPtr pidl, IntPtr bindContext, ref Guid riid, out IntPtr result);

            [PreserveSig]
            int CompareIDs(IntPtr lParam, IntPtr pidl1, IntPtr pidl2);

            [PreserveSig]
            int CreateViewObject(IntPtr hwndOwner, ref Guid riid, out IntPtr result);

            [PreserveSig]
            int GetAttributesOf(uint count, [MarshalAs(UnmanagedType.LPArray)] IntPtr[] pidls, ref SFGAO attributes);

            [PreserveSig]
            int GetUIObjectOf(IntPtr hwndOwner, uint count, [MarshalAs(UnmanagedType.LPArray)] IntPtr[] pidls, in Guid riid, IntPtr reserved, [MarshalAs(UnmanagedType.Interface)] out object result);

            [PreserveSig]
            int GetDisplayNameOf(IntPtr pidl, uint flags, out STRRET name);

            [PreserveSig]
            int SetNameOf(IntPtr hwnd, IntPtr pidl, [MarshalAs(UnmanagedType.LPWStr)] string name, uint flags, out IntPtr pidlOut);
        }

        [ComImport, Guid("000214F2-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IEnumIDList
        {
            [PreserveSig]
            int Next(uint count, out IntPtr pidl, out uint fetched);

            [PreserveSig]
            int Skip(uint count);

            [PreserveSig]
            int Reset();

            [PreserveSig]
            int Clone(out IEnumIDList clone);
        }

        [ComImport, Guid("43826d1e-e718-42ee-bc55-a1e261c37bfe"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IShellItem
        {
            [PreserveSig]
            int BindToHandler(IntPtr bindContext, [MarshalAs(UnmanagedType.LPStruct)] Guid handler, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, [MarshalAs(UnmanagedType.Interface)] out object result);

            [PreserveSig]
            int GetParent(out IShellItem parent);

            [PreserveSig]
            int GetDisplayName(SIGDN sigdn, out IntPtr name);

            [PreserveSig]
            int GetAttributes(SFGAO mask, out SFGAO attributes);

            [PreserveSig]
            int Compare(IShellItem other, uint hint, out int order);
        }

        [ComImport, Guid("70629033-e363-4a28-a567-0db78006e6d7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IEnumShellItems
        {
            [PreserveSig]
            int Next(uint count, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IShellItem[] items, out int fetched);

            [PreserveSig]
            int Skip(uint count);

            [PreserveSig]
            int Reset();

            [PreserveSig]
            int Clone(out IEnumShellItems clone);
        }

        [ComImport, Guid("886d8eeb-8cf2-4446-8d02-cdba1dbdcf99"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IPropertyStore
        {
            [PreserveSig]
            int GetCount(out uint count);

            [PreserveSig]
            int GetAt(uint index, out PROPERTYKEY key);

            [PreserveSig]
            int GetValue(ref PROPERTYKEY key, out PROPVARIANT value);

            [PreserveSig]
            int SetValue(ref PROPERTYKEY key, ref PROPVARIANT value);

            [PreserveSig]
            int Commit();
        }

        [DllImport("shell32.dll")]
        public static extern int SHGetDesktopFolder(out IShellFolder folder);

        [DllImport("shell32.dll")]
        public static extern int SHBindToParent(IntPtr pidl, in Guid riid, out IShellFolder folder, out IntPtr pidlLast);

        [DllImport("shell32.dll")]
        public static extern int SHGetKnownFolderItem(in Guid folderId, uint flags, IntPtr token, in Guid riid, out IShellItem item);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHGetKnownFolderPath(in Guid folderId, uint flags, IntPtr token, out IntPtr path);

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int StrRetToBSTR(ref STRRET strret, IntPtr pidl, [MarshalAs(UnmanagedType.BStr)] out string name);

        [DllImport("shell32.dll")]
        public static extern IntPtr ILClone(IntPtr pidl);

        [DllImport("shell32.dll")]
        public static extern bool ILRemoveLastID(IntPtr pidl);

        [DllImport("shell32.dll")]
        public static extern IntPtr ILFindLastID(IntPtr pidl);

        [DllImport("ole32.dll")]
        private static extern int PropVariantClear(ref PROPVARIANT value);

        /// <summary>The path of a known folder, or null when Windows does not return one.</summary>
        public static string GetKnownFolderPath(Guid folderId)
        {
            if (SHGetKnownFolderPath(folderId, 0, IntPtr.Zero, out var pointer) != S_OK)
                return null;
            try
            {
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.FreeCoTaskMem(pointer);
            }
        }
    }
}
