using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Zenmevel.Interop.PreviewHandler
{
    /// <summary>Shell preview-handler COM declarations provided by Windows.</summary>
    public static class PreviewHandlerNativeMethods
    {
        public static readonly Guid IID_IPreviewHandler = new Guid("8895b1c6-b41f-4c1c-a562-0d564250836f");

        [Flags]
        public enum CLSCTX : uint
        {
            CLSCTX_INPROC_SERVER = 0x1,
            CLSCTX_LOCAL_SERVER = 0x4,
            CLSCTX_NO_CODE_DOWNLOAD = 0x400
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [ComImport, Guid("8895b1c6-b41f-4c1c-a562-0d564250836f"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IPreviewHandler
        {
            [PreserveSig]
            int SetWindow(IntPtr hwnd, in RECT rect);

            [PreserveSig]
            int SetRect(in RECT rect);

            [PreserveSig]
            int DoPreview();

            [PreserveSig]
            int Unload();

            [PreserveSig]
            int SetFocus();

            [PreserveSig]
            int QueryFocus(out IntPtr hwnd);

            [PreserveSig]
            int TranslateAccelerator(IntPtr msg);
        }

        [ComImport, Guid("b7d14566-0509-4cce-a71f-0a554233bd9b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IInitializeWithFile
        {
            [PreserveSig]
            int Initialize([MarshalAs(UnmanagedType.LPWStr)] string path, uint mode);
        }

        [ComImport, Guid("b824b49d-22ac-4161-ac8a-9916e8fa3f7f"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IInitializeWithStream
        {
            [PreserveSig]
            int Initialize(IStream stream, uint mode);
        }

        [ComImport, Guid("7f73be3f-fb79-493c-a6c7-7ee14e245841"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IInitializeWithItem
        {
            [PreserveSig]
            int Initialize(Shell.IShellItem item, uint mode);
        }

        [DllImport("ole32.dll")]
        public static extern int CoCreateInstance(in Guid clsid, IntPtr outer, CLSCTX context, in Guid iid, [MarshalAs(UnmanagedType.Interface)] out object instance);

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int SHCreateStreamOnFileEx(string pszFile, uint grfMode, uint dwAttributes, bool fCreate, IntPtr pStatTemplate, out IStream ppstm);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int SHCreateItemFromParsingName(string path, IntPtr bindContext, in Guid riid, out Shell.IShellItem item);
    }
}
