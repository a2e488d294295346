using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Zenmevel.Core.Utils;
using Zenmevel.Interop;

namespace Zenmevel.Core;

/// <summary>Loads the shell's icon of an item on the shell thread, as a frozen image.</summary>
internal class ImageLoader
{
    public enum ImageKind
    {
        Icon,
        pwu,
        FilesystemImage,
        Executable
    }

    public static ImageLoader Default { get; } = new ImageLoader();

    public Task<ImageSource> GetIcon(ShellItem item, int width, int height, ImageKind kind)
    {
        return Task.Factory.StartNew<ImageSource>(() =>
        {
            var flags = Win32.SHGFI.Pidl | Win32.SHGFI.Icon | (width <= 16 ? Win32.SHGFI.SmallIcon : 0);
            var info = default(Win32.SHFILEINFO);
            Win32.SHGetFileInfo(item.PIDL(), 0u, ref info, (uint)Marshal.SizeOf(info), (uint)flags);
            return ToImage(info, width, height);
        }, CancellationToken.None, TaskCreationOptions.None, TaskSchedulers.ShellScheduler);
    }

    /// <summary>The shell's icon of a file or folder given by its path.</summary>
    public Task<ImageSource> GetIconByPath(string path, int width, int height, ImageKind kind)
    {
        return Task.Factory.StartNew<ImageSource>(() =>
        {
            var flags = Win32.SHGFI.Icon | (width <= 16 ? Win32.SHGFI.SmallIcon : 0);
            var info = default(Win32.SHFILEINFO);
            Win32.SHGetFileInfo(path, 0u, ref info, (uint)Marshal.SizeOf(info), (uint)flags);
            return ToImage(info, width, height);
        }, CancellationToken.None, TaskCreationOptions.None, TaskSchedulers.ShellScheduler);
    }

    private static ImageSource ToImage(Win32.SHFILEINFO info, int width, int height)
    {
        if (info.hIcon == IntPtr.Zero)
            return null;
        var image = Imaging.CreateBitmapSourceFromHIcon(info.hIcon, Int32Rect.Empty,
            BitmapSizeOptions.FromWidthAndHeight(width, height));
        Win32.DestroyIcon(info.hIcon);
        image.Freeze();
        return image;
    }
}
