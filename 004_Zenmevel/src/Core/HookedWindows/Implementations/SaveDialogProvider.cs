namespace Zenmevel.Core.HookedWindows.Implementations
{
    internal class SaveDialogProvider : IHookedWindowInfo
    {
        private TotalCommanderBridge bridge;

        public SaveDialogProvider(TotalCommanderBridge bridge)
        {
            this.bridge = bridge;
        }

        public string DisplayName => StringResources.GetString(52388);

        public string ProviderId => StringResources.GetString(52360);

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
            if (request.ClassName == StringResources.GetString(52473) ||
                request.ClassName == StringResources.GetString(52462) ||
                request.ClassName == StringResources.GetString(52282))
                return new SaveDialogWindow(bridge);

            return null;
        }
    }
}
