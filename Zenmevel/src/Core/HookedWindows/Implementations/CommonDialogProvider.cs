using System;
using Zenmevel.Core.Utils;
using Zenmevel.Interop;
using Zenmevel.Localization;

namespace Zenmevel.Core.HookedWindows.Implementations
{
    internal class CommonDialogProvider : IHookedWindowInfo
    {
        private const int BR_ID = 1120;
        private const int CHECK_ID = 1091;

        public string DisplayName => Loc.Get(LocKey.common_dialog_title);

        public string ProviderName => StringResources.GetString(49751);

        public bool IsHidden => false;

        public bool IsEnabledByDefault => true;

        public bool SupportsNavigation => true;

        public bool SupportsSelection => true;

        public bool RequiresForeground => true;

        public bool IsVisibleInMenu => true;

        public bool IsExperimental => true;

        string IHookedWindowInfo.ProcessName => ProviderName;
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
            if (request.ClassName != StringResources.GetString(49740)) return null;

            var br = Win32.GetDlgItem(request.Handle, BR_ID);
            if (br == IntPtr.Zero)
                return null;

            if (WindowUtils.GetWindowClass(br) != StringResources.GetString(49733))
                return null;

            if (WindowUtils.GetWindowClass(Win32.GetDlgItem(request.Handle, CHECK_ID)) != StringResources.GetString(50076))
                return null;

            return new CommonFileDialogWindow();
        }
    }
}
