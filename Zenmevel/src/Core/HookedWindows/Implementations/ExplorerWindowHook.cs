using System;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Core.Hook;
using Zenmevel.Core.Utils;
using Zenmevel.Interop;
using NLog;

namespace Zenmevel.Core.HookedWindows.Implementations
{
    internal class ExplorerWindowHook : ShellWindowHook, DesktopWindowHook, ISelectable
    {
        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();

        public ExplorerWindowHook(WND_MAINTYPE wndMaintype) : base(wndMaintype)
        {
        }

        public virtual Task<bool> NavigateToPathAsync(string path)
        {
            Log.Debug(StringResources.GetString(60332) + path + StringResources.GetString(62590));

            return Task.Factory.StartNew(() =>
            {
                var pidl = PidlHelpers.GetPidlFromPath(path);

                if (pidl == null && path.StartsWith(StringResources.GetString(49689), StringComparison.InvariantCulture))
                    pidl = PidlHelpers.GetPidlFromPath(StringResources.GetString(49694) + path);

                if (pidl == null)
                    return false;

                return hookService.ChangeDialogFolder(WindowHandle, pidl);
            }, CancellationToken.None, TaskCreationOptions.None, TaskSchedulers.ShellScheduler);
        }

        public Task SelectItemAsync(string path)
        {
            return Task.Factory.StartNew(() =>
            {
                var absolutePathMaybe = PidlHelpers.GetPidlFromPath(path);
                if (absolutePathMaybe == null)
                    return;

                var parentPathMaybe = PidlHelpers.GetParentPidl(absolutePathMaybe);
                if (parentPathMaybe == null)
                    return;

                var fileNameItemId = Shell.ILFindLastID(absolutePathMaybe.PIDL());
                if (fileNameItemId == IntPtr.Zero)
                    return;

                var pathId = hookService.GetDialogFileFolder(WindowHandle);
                if (pathId != null && PidlHelpers.ArePidlsEqual(pathId, parentPathMaybe))
                {
                    var flags = Shell.SVSIF.SVSIF_SELECT | Shell.SVSIF.SVSIF_DESELECTOTHERS |
                                Shell.SVSIF.SVSIF_ENSUREVISIBLE | Shell.SVSIF.SVSIF_FOCUSED |
                                Shell.SVSIF.SVSIF_SELECTIONMARK | Shell.SVSIF.SVSIF_NOTAKEFOCUS;
                    hookService.SelectDialogItem(WindowHandle, fileNameItemId, (uint) flags);
                    return;
                }

                hookService.SetPendingSelection(WindowHandle, fileNameItemId);
                hookService.ChangeDialogFolder(WindowHandle, parentPathMaybe);
            }, CancellationToken.None, TaskCreationOptions.None, TaskSchedulers.ShellScheduler);
        }
    }
}
