using Zenmevel.Core.Hook;
using Zenmevel.Core.Utils;
using Zenmevel.Interop;

namespace Zenmevel.Core.HookedWindows.Implementations
{
    internal class ExplorerHookProvider : IHookedWindowInfo
    {
        public string DisplayName => SystemNames.WindowsFileDescription;

        public string ProviderId => StringResources.GetString(49687);

        public bool IsEnabledByDefault => true;

        public bool IsHidden => false;

        public bool IsExperimental => false;

        public bool SupportsNavigation => true;

        public bool SupportsSelection => true;

        public bool RequiresForeground => true;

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

        public HookedWindowState Kind => HookedWindowState.Window;

        public WindowHostBase ComputeLayout(LayoutRequest request)
        {
            if (request.ClassName != StringResources.GetString(49671))
                return null;

            var parentClass = WindowUtils.GetWindowClass(Win32.GetParent(request.Handle));
            if (parentClass == StringResources.GetString(49771) || parentClass == StringResources.GetString(49765))
                return new ExplorerWindowHook(WND_MAINTYPE.WND_EXPLORER);

            return null;
        }
    }
}
