using System;
using Zenmevel.Core.Utils;
using Zenmevel.Interop;
using Zenmevel.Localization;

namespace Zenmevel.Core.HookedWindows.Implementations
{
    internal class FolderDialogProvider : IHookedWindowInfo
    {
        public string DisplayName => Loc.Get(LocKey.folder_dialog_title);

        public string ProviderId => StringResources.GetString(53087);

        public bool IsHidden => false;

        public bool IsEnabledByDefault => true;

        public bool SupportsNavigation => true;

        public bool SupportsSelection => false;

        public bool RequiresForeground => false;

        public bool IsExperimental => false;

        public bool IsVisibleInMenu => true;

        string IHookedWindowInfo.ProcessName => ProviderId;
        bool IHookedWindowInfo.IsVisible => Kind == HookedWindowState.Window;
        bool IHookedWindowInfo.IsMinimized => Kind == HookedWindowState.Dialog;
        bool IHookedWindowInfo.IsTopmost => Kind == HookedWindowState.Dialog;
        bool IHookedWindowInfo.IsElevated => SupportsSelection;
        bool IHookedWindowInfo.IsCloaked => IsVisibleInMenu;
        bool IHookedWindowInfo.IsFullScreen => SupportsNavigation;
        bool IHookedWindowInfo.IsPinned => RequiresForeground;
        HookedWindowState IHookedWindowInfo.State => Kind;

        public HookedWindowState Kind => HookedWindowState.Dialog;

        public WindowHostBase ComputeLayout(LayoutRequest request)
        {
            if (request.ClassName != StringResources.GetString(51364))
                return null;

            var br = Win32.GetDlgItem(request.Handle, 0);
            if (br != IntPtr.Zero && WindowUtils.GetWindowClass(br) == StringResources.GetString(51451))
                return new FolderDialogWindow();

            return null;
        }
    }
}
