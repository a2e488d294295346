/*
 * The plug-in API that a file-app plug-in implements and the host serves. The host keeps only the
 * interfaces that stand directly in this namespace when it computes a plug-in's features.
 */
using System;
using System.Threading.Tasks;

namespace Zenmevel.FileAppPlugin {
    public enum SearchBarType {
        Address,
        Filter,
        SearchBarTypeFixedInTaskbar
    }

    public interface IFileAppPluginHost {
        Microsoft.Extensions.Logging.ILogger Logger { get; }
        nint SendCopyData(nint hWnd, nint sourceWindow, nint dwData, byte[] data, uint dataSize, uint timeout = 0);
        nint SendMessage(nint hWnd, uint msg, nint wParam, nint lParam);
        nint SendMessage(nint hWnd, uint msg, nint wParam, byte[] lParam);
        bool PostMessage(nint hWnd, uint msg, nint wParam, nint lParam);
    }

    public interface IFileAppPlugin {
        bool IsOpenedFolderProvider { get; }
        bool IsQuickSwitchTarget { get; }
        bool IsSharedAcrossApplications { get; }
        SearchBarType SearchBarType { get; }
        Task<bool> Initialize(IFileAppPluginHost host);
        IFileWindow BindFileWindow(IntPtr hWnd);
    }

    public interface IFileWindow {
        IntPtr Handle { get; }
        Task<IFileTab> GetCurrentTab();
    }

    public interface IFileTab {
    }

    public interface IGetFileTabs {
    }

    public interface IGetFolder {
        Task<string> GetCurrentFolder();
    }

    public interface IOpenFolder {
        Task<bool> OpenFolder(string path);
    }

    public interface IOpenFolderAndSelectFile {
        Task<bool> OpenFolderAndSelectFile(string path);
    }

    public interface IOpenFile {
        Task<bool> OpenFile(string path);
    }
}
