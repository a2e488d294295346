namespace Zenmevel.Core.HookedWindows.Implementations
{
    internal class TempFolderProvider : IHookedWindowInfo
    {
        public string DisplayName => StringResources.GetString(50174);

        public string ProviderId => StringResources.GetString(50152);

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
            if (request.ClassName == StringResources.GetString(50127))
                return new FolderFromTempFileWindow();

            return null;
        }
    }
}
