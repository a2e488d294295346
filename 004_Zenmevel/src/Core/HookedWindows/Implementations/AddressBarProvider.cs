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

        public HookedWindowState Kind => HookedWindowState.Window;

        public WindowHostBase ComputeLayout(LayoutRequest request)
        {
            if (request.ClassName == StringResources.GetString(52337))
                return new AddressBarWindow();

            return null;
        }
    }
}
