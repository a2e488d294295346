using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Core.Utils;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Zenmevel.Interop;

namespace Zenmevel.Core;

internal sealed class ShellIconLoader
{
	private static readonly ShellIconLoader instance = new ShellIconLoader();

	private readonly TaskScheduler scheduler = TaskSchedulers.ShellScheduler;

	public static ShellIconLoader Instance => instance;

	private ShellIconLoader()
	{
	}

	public Task<ImageSource> GetIconForItemAsync(ShellItem item, bool largeIcon)
	{
		return LoadIconAsync(() =>
		{
			Win32.SHGFI flags = Win32.SHGFI.Pidl | Win32.SHGFI.Icon;
			if (!largeIcon)
			{
				flags |= Win32.SHGFI.SmallIcon;
			}
			Win32.SHFILEINFO psfi = default(Win32.SHFILEINFO);
			Win32.SHGetFileInfo(item.PIDL(), 0u, ref psfi, (uint)Marshal.SizeOf(psfi), (uint)flags);
			return psfi;
		});
	}

	public Task<ImageSource> GetIconForPathAsync(string path, bool largeIcon)
	{
		return LoadIconAsync(() =>
		{
			Win32.SHGFI flags = Win32.SHGFI.Icon;
			if (!largeIcon)
			{
				flags |= Win32.SHGFI.SmallIcon;
			}
			Win32.SHFILEINFO psfi = default(Win32.SHFILEINFO);
			Win32.SHGetFileInfo(path, 0u, ref psfi, (uint)Marshal.SizeOf(psfi), (uint)flags);
			return psfi;
		});
	}

	private Task<ImageSource> LoadIconAsync(Func<Win32.SHFILEINFO> getFileInfo)
	{
		return Task.Factory.StartNew<ImageSource>(delegate
		{
			Win32.SHFILEINFO fileInfo = getFileInfo();
			if (fileInfo.hIcon == IntPtr.Zero)
			{
				return null;
			}
			BitmapSource bitmapSource = Imaging.CreateBitmapSourceFromHIcon(fileInfo.hIcon, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
			Win32.DestroyIcon(fileInfo.hIcon);
			bitmapSource.Freeze();
			return bitmapSource;
		}, CancellationToken.None, TaskCreationOptions.None, scheduler);
	}
}
