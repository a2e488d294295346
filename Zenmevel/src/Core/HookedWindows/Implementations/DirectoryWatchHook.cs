using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Zenmevel.Core.Hook;
using Zenmevel.Interop;

using NLog;

namespace Zenmevel.Core.HookedWindows.Implementations;

internal class DirectoryWatchHook : ExplorerWindowHook, ITextChangeNotifier
{
    private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
    private string _currentDirectory;
    private Task _directoryTask;

    public event Action<string> TitleChanged;

    public event Action<string> PathChanged;

    public DirectoryWatchHook(WND_MAINTYPE type)
        : base(type)
    { }

    protected override nint HandleCopyData(in Win32.COPYDATASTRUCT data)
    {
        if (data.dwData == (IntPtr)3)
        {
            var path = Marshal.PtrToStringUni(data.lpData);
            _logger.Debug("NewActiveDialogPath: " + path);

            _directoryTask = ValidateDirectoryAsync(path);
            return IntPtr.Zero;
        }
        else if (data.dwData == (IntPtr)4)
        {
            var arg = Marshal.PtrToStringUni(data.lpData);
            _logger.Debug("OpenFileRequested: " + arg);

            ScanFileAsync(arg);
            return IntPtr.Zero;
        }

        return base.HandleCopyData(in data);
    }

    private async Task ValidateDirectoryAsync(string path)
    {
        bool exists = await Task.Run(() => Directory.Exists(path));
        if (!exists)
            return;

        path = path.TrimEnd('\\');
        _currentDirectory = path;
        TitleChanged?.Invoke(path);
    }

    private async Task ScanFileAsync(string fileStringOrPath)
    {
        if (_directoryTask == null)
            return;

        await _directoryTask;

        if (string.IsNullOrEmpty(_currentDirectory))
            return;

        await Task.Delay(5000);

        try
        {
            var filePath = fileStringOrPath.Contains(":\\") ? fileStringOrPath : Path.Combine(_currentDirectory, fileStringOrPath);
            if (File.Exists(filePath))
            {
                _logger.Debug("OpenFileRequested. " + filePath);
                PathChanged?.Invoke(filePath);
            }
        }
        catch (Exception e)
        {
            _logger.Debug(e);
        }
    }
}
