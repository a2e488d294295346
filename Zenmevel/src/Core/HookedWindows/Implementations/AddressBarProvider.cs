namespace Zenmevel.Core.HookedWindows.Implementations
{
    internal class AddressBarProvider : IHookedWindowInfo
    {
        public string DisplayName => StringResources.GetString(52269);

        public string ProviderId => StringResources.GetString(52246);

        public bool IsEnabledByDefault => true;

        public bool IsHidden => false;

        public bool IsExperimental => false;

        public bool RequiresForeground => false;

        public bool SupportsNavigation => true;

        public bool SupportsSelection => false;

        public bool IsVisibleInMenu => false;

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
            if (request.ClassName == StringResources.GetString(52337))
                return new AddressBarWindow();

            return null;
        }
    }
}
