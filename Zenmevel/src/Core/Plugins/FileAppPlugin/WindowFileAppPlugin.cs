/*
 * Presents one hooked window description as a file-app plugin. Each property reads a flag or state
 * straight from the description. The host must be supplied through Initialize before
 * BindFileWindow is called. The first bind that resolves a window builds a feature list from that
 * window's type and initializes the host again with it, exactly once per instance.
 */
using Zenmevel.Core.HookedWindows;
using Zenmevel.FileAppPlugin;
using Zenmevel.FileAppPlugin.Host;
using System.Threading.Tasks;

namespace Zenmevel.Core.Plugins.FileAppPlugin
{
    /// <summary>
    /// 包装一个 HookedWindows 插件。
    /// </summary>
    internal class WindowFileAppPlugin : IFileAppPlugin
    {
        public bool IsOpenedFolderProvider => provider.IsVisible;
        public bool IsQuickSwitchTarget => provider.IsMinimized;
        public bool IsSharedAcrossApplications => provider.IsTopmost;

        /// <summary>
        /// Only the OpenSaveDialog state gives an address bar; every other state gives a filter
        /// bar.
        /// </summary>
        public SearchBarType SearchBarType => provider.State switch
        {
            HookedWindowState.OpenSaveDialog => SearchBarType.Address,
            _ => SearchBarType.Filter,
        };

        public bool AllowsTabs => provider.IsElevated;
        public bool AllowsWindows => provider.IsCloaked;
        public bool AllowsFolderOpen => provider.IsFullScreen;
        public bool AllowsFileOpen => provider.IsPinned;

        private IHookedWindowInfo provider;
        private IFileAppPluginHost host;
        /// <summary>
        /// Stays false until a bind succeeds, so failed binds never send capabilities.
        /// </summary>
        private bool isCapabilitiesInfoTransfered = false;

        public WindowFileAppPlugin(IHookedWindowInfo provider)
        {
            this.provider = provider;
            isCapabilitiesInfoTransfered = false;
        }

        /// <summary>
        /// BindFileWindow casts this stored host, so calling it before Initialize fails there.
        /// </summary>
        public async Task<bool> Initialize(IFileAppPluginHost host)
        {
            this.host = host;
            return true;
        }

        public void Dispose()
        {
        }

        public IFileWindow BindFileWindow(nint handle)
        {
            // A null layout means the handle was not recognized. In that case null is returned and
            // nothing is sent to the host.
            var window = provider.ComputeLayout(new LayoutRequest(handle));
            if (window != null)
            {
                if (!isCapabilitiesInfoTransfered)
                {
                    var functions = new System.Collections.Generic.List<string>();
                    // The type checks are independent, so a window matching several types adds
                    // several entries. For example, a folder hook that is also ISelectable adds
                    // two.
                    if (window is FolderWindowHook)
                    {
                        functions.Add(StringResources.GetString(8881));
                    }
                    if (window is DesktopWindowHook)
                    {
                        functions.Add(StringResources.GetString(8847));
                    }
                    if (window is ISelectable)
                    {
                        functions.Add(StringResources.GetString(8930));
                    }
                    if (window is DialogWindowHook)
                    {
                        functions.Add(StringResources.GetString(9020));
                    }
                    // The first two keys always carry empty arrays; only the third holds the
                    // collected entries.
                    var features = new FileAppPluginFeatures(new System.Collections.Generic.Dictionary<string, string[]>
                    {
                        { StringResources.GetString(9047), new string[0] },
                        { StringResources.GetString(11490), new string[0] },
                        { StringResources.GetString(11299), functions.ToArray() }
                    });
                    // The cast requires the host passed to Initialize to be a
                    // HookFileAppPluginHost. Its existing manifest is reused, so only the features
                    // change.
                    var pluginHost = (HookFileAppPluginHost)host;
                    pluginHost.Initialize(pluginHost.Manifest, features, this);
                    isCapabilitiesInfoTransfered = true;
                }
                // Every successful bind returns a new wrapper, even when the capabilities were
                // already sent.
                return new FileWindow(window);
            }
            else
            {
                return null;
            }
        }
    }
}
