using System.Threading.Tasks;

namespace Zenmevel.Core.HookedWindows
{
    /// <summary>A hooked window that tells the folder it shows.</summary>
    internal interface FolderWindowHook
    {
        Task<string> GetPathAsync();
    }

    /// <summary>A hooked window that can be sent to a folder.</summary>
    internal interface DesktopWindowHook
    {
        Task<bool> NavigateToPathAsync(string path);
    }

    /// <summary>A hooked window that can select an item by its path.</summary>
    internal interface ISelectable
    {
        Task SelectItemAsync(string path);
    }

    /// <summary>A file dialog whose file name can be filled in.</summary>
    internal interface DialogWindowHook
    {
        Task SetFileNameAsync(string fileName);
    }
}
