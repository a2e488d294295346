using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.CSharp;
using NLog;
using Xunit;
using Zenmevel.FileAppPlugin;
using Zenmevel.FileAppPlugin.Host;

namespace Zenmevel.Tests
{
    public class PluginLoaderTests
    {
        private sealed class TestHost : FileAppPluginHostBase
        {
            public override nint SendCopyData(nint hWnd, nint sourceWindow, nint dwData, byte[] data, uint dataSize, uint timeout = 0) => 0;
            public override nint SendMessage(nint hWnd, uint msg, nint wParam, nint lParam) => 0;
            public override nint SendMessage(nint hWnd, uint msg, nint wParam, byte[] lParam) => 0;
            public override bool PostMessage(nint hWnd, uint msg, nint wParam, nint lParam) => false;
        }

        // A plug-in with IOpenFolder on the plug-in and IGetFolder on the tab; Initialize keeps the host.
        internal const string PluginSource = @"
using System; using System.Threading.Tasks; using Zenmevel.FileAppPlugin;
namespace TestPlugin {
    public class Plugin : IFileAppPlugin, IOpenFolder {
        public IFileAppPluginHost Host;
        public bool IsOpenedFolderProvider => true;
        public bool IsQuickSwitchTarget => false;
        public bool IsSharedAcrossApplications => false;
        public SearchBarType SearchBarType => SearchBarType.Address;
        public Task<bool> Initialize(IFileAppPluginHost host) { Host = host; return Task.FromResult(true); }
        public IFileWindow BindFileWindow(IntPtr hWnd) => new Window();
        public Task<bool> OpenFolder(string path) => Task.FromResult(true);
    }
    public class Window : IFileWindow {
        public IntPtr Handle => IntPtr.Zero;
        public Task<IFileTab> GetCurrentTab() => Task.FromResult<IFileTab>(new Tab());
    }
    public class Tab : IFileTab, IGetFolder {
        public Task<string> GetCurrentFolder() => Task.FromResult(""C:\\"");
    }
}";

        /// <summary>Compiles a plug-in (this file's one unless another source is given) into a new folder under parent (the temp folder by default).</summary>
        internal static string BuildPluginDirectory(string parent = null, string source = PluginSource)
        {
            string dir = Path.Combine(parent ?? Path.GetTempPath(), "zenmevel-plugin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // A new assembly name each time: the runtime hands back an assembly already loaded under the same name.
            string entry = "TestPlugin" + Guid.NewGuid().ToString("N") + ".dll";
            var options = new CompilerParameters { OutputAssembly = Path.Combine(dir, entry) };
            options.ReferencedAssemblies.Add("System.dll");
            options.ReferencedAssemblies.Add(typeof(IFileAppPlugin).Assembly.Location);
            options.ReferencedAssemblies.Add(typeof(Microsoft.Extensions.Logging.ILogger).Assembly.Location);
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(options, source);
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Output.Cast<string>()));
            File.WriteAllText(Path.Combine(dir, "ZenmevelPluginManifest.json"),
                @"{ ""Id"": ""test.plugin"", ""Authors"": [""A"", ""B""], ""Icon"": ""icon.png"", ""Api"": ""NetFramework"", ""Entry"": """ + entry + @""" }");
            return dir;
        }

        [Fact]
        public async Task LoadPluginFrom_ReadsManifest_FindsTypes_ComputesFeatures_AndInitializes()
        {
            string dir = BuildPluginDirectory();
            Assert.True(FileAppPluginHostBase.IsPluginDirectory(dir));

            TestHost host = await FileAppPluginHostBase.LoadPluginFrom(dir, () => new TestHost());

            Assert.NotNull(host);
            Assert.Equal("test.plugin", host.Manifest.Id);
            Assert.Equal("A, B", host.Manifest.FormattedAuthors);
            Assert.Equal(Path.Combine(dir, "icon.png"), host.Manifest.IconAbsolutePath);
            Assert.Same(host, host.Plugin.GetType().GetField("Host").GetValue(host.Plugin));
            Assert.NotNull(host.Logger);
            Assert.True(host.Features.CanOpenFolder);
            Assert.True(host.Features.CanTabGetFolder);
            Assert.False(host.Features.CanOpenFolderAndSelectFile);
            Assert.False(host.Features.CanWindowOpenFolder);
            Assert.False(host.Features.CanTabOpenFolder);
            Assert.False(host.Features.CanWindowGetTabs);
        }

        [Fact]
        public async Task LoadPluginFrom_WithoutManifestFile_ReturnsNull_AndLogsTheError()
        {
            var log = new NLog.Targets.MemoryTarget { Layout = "${message}|${exception:format=Type}" };
            NLog.LogManager.Setup().LoadConfiguration(c => c.ForLogger().FilterMinLevel(NLog.LogLevel.Error).WriteTo(log));
            string dir = Path.Combine(Path.GetTempPath(), "zenmevel-plugin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Assert.False(FileAppPluginHostBase.IsPluginDirectory(dir));
            Assert.Null(await FileAppPluginHostBase.LoadPluginFrom(dir, () => new TestHost()));
            Assert.Contains(log.Logs, l => l.Contains(nameof(FileNotFoundException)));

            // A manifest holding JSON null is refused the same way.
            File.WriteAllText(Path.Combine(dir, "ZenmevelPluginManifest.json"), "null");
            Assert.Null(await FileAppPluginHostBase.LoadPluginFrom(dir, () => new TestHost()));
        }

        [Fact]
        public async Task LoadPluginFrom_ManifestWithoutIcon_LoadsThePlugin()
        {
            string dir = BuildPluginDirectory();
            string manifest = Path.Combine(dir, "ZenmevelPluginManifest.json");
            File.WriteAllText(manifest, File.ReadAllText(manifest).Replace(@"""Icon"": ""icon.png"", ", ""));

            TestHost host = await FileAppPluginHostBase.LoadPluginFrom(dir, () => new TestHost());

            Assert.Null(host.Manifest.IconAbsolutePath);
        }
    }
}
