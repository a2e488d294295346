using System;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Core.Hook;
using Zenmevel.Core.Utils;
using NLog;

namespace Zenmevel.Core.HookedWindows.Implementations
{
    internal class ShellWindowHook : WindowHostBase, IHookedWindow, FolderWindowHook, IAsyncInitializer
    {
        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();
        private bool _cabProgressOpen;

        public ShellWindowHook(WND_MAINTYPE wndMaintype) : base(wndMaintype)
        {
        }

        public event EventHandler Activated;

        public override bool AttachToWindow(nint wnd, HookClient client)
        {
            var ret = base.AttachToWindow(wnd, client);
            if (ret) RegisterForMessages();
            return ret;
        }

        protected override nint DispatchMessage(uint msg, nint iMsgSender)
        {
            switch ((int) msg)
            {
                case 33181:
                    if (!_cabProgressOpen)
                    {
                        _cabProgressOpen = true;
                        Log.Debug(() => StringResources.GetString(49985) + GetPathAsync().Result + StringResources.GetString(52398));
                    }

                    break;
                case 33175:
                    Activated?.Invoke(this, null);
                    break;
                case 33275:
                    RegisterForMessages();
                    Activated?.Invoke(this, null);
                    break;
            }

            return base.DispatchMessage(msg, iMsgSender);
        }

        public virtual nint GetWindowHandle()
        {
            var container = WindowUtils.FindChildWindow(WindowHandle, StringResources.GetString(49939));
            if (container != IntPtr.Zero)
                return WindowUtils.FindChildWindow(container, StringResources.GetString(50036));

            return IntPtr.Zero;
        }

        public virtual HookedLists.HookedListBase GetHookedList(HookedLists.WindowInfo info)
        {
            if (info.ClassName == StringResources.GetString(50023) && info.ParentClassName == StringResources.GetString(50002))
                return new HookedLists.ShellFolderList(info.Handle, windowHandle, hookService, WindowHandle);

            return null;
        }

        public virtual Task<string> GetPathAsync()
        {
            return Task.Factory.StartNew(() =>
            {
                var folder = hookService.GetDialogFileFolder(WindowHandle);
                if (folder == null) return null;
                return PidlHelpers.GetFileSystemPath(folder.PIDL());
            }, CancellationToken.None, TaskCreationOptions.None, TaskSchedulers.ShellScheduler);
        }

        public Task InitializeAsync()
        {
            return Task.Run(() => hookService.RequestClose(WindowHandle));
        }

        private void RegisterForMessages()
        {
            hookService.TrySendMessage(WindowHandle, HookConstants.WindowMessageId, (IntPtr) 33174, IntPtr.Zero);
        }
    }
}
