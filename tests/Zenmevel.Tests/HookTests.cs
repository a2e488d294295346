using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;
using Zenmevel.Core;
using Zenmevel.Core.Hook;
using Zenmevel.Core.HookedWindows;
using Zenmevel.Core.HookedWindows.Implementations;
using Zenmevel.Core.Plugins.FileAppPlugin;
using Zenmevel.FileAppPlugin;

namespace Zenmevel.Tests
{
    public class HookTests
    {
        // The plug-in remembers the folder it was sent to; its tab reports it back.
        private const string RoutingPlugin = @"
using System; using System.Threading.Tasks; using Zenmevel.FileAppPlugin;
namespace RoutingPlugin {
    public class Plugin : IFileAppPlugin, IOpenFolder {
        public static string Folder;
        public bool IsOpenedFolderProvider => true;
        public bool IsQuickSwitchTarget => false;
        public bool IsSharedAcrossApplications => false;
        public SearchBarType SearchBarType => SearchBarType.Filter;
        public Task<bool> Initialize(IFileAppPluginHost host) => Task.FromResult(true);
        public IFileWindow BindFileWindow(IntPtr hWnd) => hWnd == (IntPtr)42 ? new Window() : null;
        public Task<bool> OpenFolder(string path) { Folder = path; return Task.FromResult(true); }
    }
    public class Window : IFileWindow {
        public IntPtr Handle => (IntPtr)42;
        public Task<IFileTab> GetCurrentTab() => Task.FromResult<IFileTab>(new Tab());
    }
    public class Tab : IFileTab, IGetFolder {
        public Task<string> GetCurrentFolder() => Task.FromResult(Plugin.Folder);
    }
}";

        // No IFileTab type: the loader must refuse it.
        private const string PluginWithoutTab = @"
using System; using System.Threading.Tasks; using Zenmevel.FileAppPlugin;
namespace NoTabPlugin {
    public class Plugin : IFileAppPlugin {
        public bool IsOpenedFolderProvider => true;
        public bool IsQuickSwitchTarget => false;
        public bool IsSharedAcrossApplications => false;
        public SearchBarType SearchBarType => SearchBarType.Filter;
        public Task<bool> Initialize(IFileAppPluginHost host) => Task.FromResult(true);
        public IFileWindow BindFileWindow(IntPtr hWnd) => new Window();
    }
    public class Window : IFileWindow {
        public IntPtr Handle => IntPtr.Zero;
        public Task<IFileTab> GetCurrentTab() => Task.FromResult<IFileTab>(null);
    }
}";

        private static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "zenmevel-plugins-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A file-manager window session over window 42 of the routing plug-in, loaded through PluginLoader.</summary>
        internal static async Task<HookedWindowBase> RoutingPluginWindow()
        {
            string plugins = NewFolder();
            PluginLoaderTests.BuildPluginDirectory(plugins, RoutingPlugin);
            var loader = new PluginLoader(null, new IHookedWindowInfo[0], plugins);
            await loader.LoadPluginsAsync();
            var host = Assert.Single(loader.Plugins);
            Assert.Equal("test.plugin", host.Manifest.Id);
            Assert.Null(host.Plugin.BindFileWindow((IntPtr)7));
            return new FileManagerSearchBarHost(new WindowHostBase(), host.Plugin.BindFileWindow((IntPtr)42), "files.exe", host,
                new AppConfig(), owner => null, null, new ForegroundWindowMonitor(), null);
        }

        [Fact]
        public async Task PluginLoader_LoadsExternalPlugin_AndFileAppExtensionsRouteOpenAndGetFolderToIt()
        {
            var window = await RoutingPluginWindow();

            // Open-folder goes to the plug-in itself, get-folder to the window's current tab; it has no open-file.
            Assert.True(await FileAppExtensions.GetOpenFolderProvider(window).OpenFolder(@"C:\Routed"));
            Assert.Equal(@"C:\Routed", await FileAppExtensions.GetFolderProvider(window).GetCurrentFolder());
            Assert.Null(FileAppExtensions.GetOpenFileProvider(window));
            Assert.Null(FileAppExtensions.GetOpenFolderAndSelectProvider(window));
        }

        [Fact]
        public async Task PluginLoader_RefusesPluginWithoutTabType_AndKeepsBuiltInsFirst()
        {
            string plugins = NewFolder();
            PluginLoaderTests.BuildPluginDirectory(plugins, PluginWithoutTab);
            var loader = new PluginLoader(null, new IHookedWindowInfo[] { new TempFolderProvider(), new SaveDialogHookFactory() }, plugins);

            await loader.LoadPluginsAsync();

            Assert.Equal(new[] { "s50152", "s49245" }, loader.Plugins.Select(p => p.Manifest.Id));
            Assert.IsType<WindowFileAppPlugin>(loader.Plugins.First().Plugin);
        }

        [Fact]
        public async Task PluginLoader_WithoutPluginFolder_KeepsOnlyBuiltIns()
        {
            var loader = new PluginLoader(null, new IHookedWindowInfo[] { new AddressBarProvider() },
                Path.Combine(Path.GetTempPath(), "zenmevel-missing-" + Guid.NewGuid().ToString("N")));

            await loader.LoadPluginsAsync();

            Assert.Single(loader.Plugins);
        }

        [Fact]
        public void BuiltInPlugins_TakeTheirFlagsFromTheProviderKind()
        {
            var explorer = new WindowFileAppPlugin(new ExplorerHookProvider());
            var dialog = new WindowFileAppPlugin(new CommonDialogProvider());
            var saveDialog = new WindowFileAppPlugin(new SaveDialogHookFactory());

            Assert.True(explorer.IsOpenedFolderProvider);
            Assert.False(explorer.IsSharedAcrossApplications);
            Assert.False(dialog.IsOpenedFolderProvider);
            Assert.True(dialog.IsSharedAcrossApplications);
            Assert.Equal(SearchBarType.Filter, dialog.SearchBarType);
            Assert.Equal(SearchBarType.Address, saveDialog.SearchBarType);
        }

        [Fact]
        public void AppConfigSettings_KeepPerAppOptionsThroughSaveAndLoad()
        {
            var saved = new AppConfigSettings();
            saved.TypeConfigs.Data["explorer"] = new AppConfig { EnableMouseMiddleClick = false };
            saved.PathConfigs.Data[@"c:\tools\app.exe"] = new AppConfig { Enabled = false };
            saved.TypeConfigs.Data.Remove(SearchBoxHookFactory.DefaultClassName);

            var loaded = new AppConfigSettings();
            loaded.LoadSetting(JToken.Parse(saved.SaveSetting().ToString()));

            Assert.False(loaded.GetConfig("explorer", null).EnableMouseMiddleClick);
            Assert.True(loaded.GetConfig("explorer", null).Enabled);
            Assert.False(loaded.GetConfig("explorer", @"C:\Tools\App.exe").Enabled);
            Assert.True(loaded.GetConfig(SearchBoxHookFactory.DefaultClassName, null).EnableInstantTypeSearch);
        }

        [Fact]
        public void AppConfigSettings_GetConfig_FallsBackToDefaults_AndHandsOutCopies()
        {
            var settings = new AppConfigSettings();

            Assert.False(settings.GetConfig(SearchBoxHookFactory.DefaultClassName, null).EnableInstantTypeSearch);
            Assert.True(settings.GetConfig("unknown", @"C:\unknown.exe").EnableInstantTypeSearch);
            settings.GetConfig(SearchBoxHookFactory.DefaultClassName, null).EnableInstantTypeSearch = true;
            Assert.False(settings.GetConfig(SearchBoxHookFactory.DefaultClassName, null).EnableInstantTypeSearch);
        }

        private sealed class HostWindow
        {
            public readonly List<(nint wParam, nint lParam)> Sent = new List<(nint, nint)>();
            public nint Reply = 500;

            public nint Send(nint target, nint wParam, nint lParam)
            {
                Sent.Add((wParam, lParam));
                return Reply;
            }
        }

        [Fact]
        public void WindowHookRegistry_SetsOneHookPerThreadAndType_AndReleasesItWithTheLastWindow()
        {
            var threads = new Dictionary<nint, uint> { [1] = 10, [2] = 10, [3] = 20 };
            var host = new HostWindow();
            var registry = new WindowHookRegistry(w => threads[w], host.Send);

            Assert.True(registry.TryRegisterWindow(1, 7, 99));
            Assert.True(registry.TryRegisterWindow(2, 7, 99));
            Assert.True(registry.TryRegisterWindow(3, 7, 99));
            Assert.True(registry.TryRegisterWindow(1, 2, 99));
            Assert.Equal(new[] { ((nint)HookConstants.PackWords(33571, 7), (nint)10), ((nint)HookConstants.PackWords(33571, 7), (nint)20), ((nint)HookConstants.PackWords(33571, 2), (nint)10) },
                host.Sent);

            host.Sent.Clear();
            registry.UnregisterWindow(1, 7);
            Assert.Empty(host.Sent);
            registry.UnregisterWindow(2, 7);
            Assert.Equal(new[] { ((nint)33572, (nint)500) }, host.Sent);
            registry.UnregisterWindow(2, 7);
            Assert.Single(host.Sent);
        }

        [Fact]
        public void WindowHookRegistry_WhenTheHostRefuses_RecordsNothing()
        {
            var host = new HostWindow { Reply = 0 };
            var registry = new WindowHookRegistry(w => 10, host.Send);

            Assert.False(registry.TryRegisterWindow(1, 4, 99));
            registry.UnregisterWindow(1, 4);
            host.Reply = 600;
            Assert.True(registry.TryRegisterWindow(1, 4, 99));

            Assert.Equal(2, host.Sent.Count);
        }
    }
}
