using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using Zenmevel.Common.Service;
using Zenmevel.Diagnostics;
using Xunit;

namespace Zenmevel.Tests
{
    public class DiagnosticsTests
    {
        private class Service : IZenmevelService
        {
            public string Version;
            public IntPtr CreateFile(int targetProcessId, string path, uint access, uint flags) => IntPtr.Zero;
            public long RunHookHost(int mainProcessId, string path) => 0;
            public bool ShutdownService() => true;
            public string GetVersion() => Version;
            public int Hello() => 0;
            public string Hello2() => "";
        }

        [Fact]
        public void NoHelperServiceHere_StatusIsNotConnected()
        {
            var status = HelperServiceStatus.Query();
            Assert.False(status.Connected);
            Assert.False(status.VersionMatches);
            Assert.NotNull(status.Error);
            Assert.NotNull(status.ServiceState);
        }

        [Fact]
        public void MainWindowPage_LiesWhereAppStartupUriPoints()
        {
            // App.xaml's StartupUri "MainWindow.xaml" resolves to this resource of the application's root.
            var names = new List<string>();
            using (var reader = new ResourceReader(typeof(HelperServiceStatus).Assembly.GetManifestResourceStream("Zenmevel.Diagnostics.g.resources")))
                for (var entry = reader.GetEnumerator(); entry.MoveNext();)
                    names.Add((string)entry.Key);
            Assert.Contains("mainwindow.baml", names);
        }

        [Fact]
        public void ConnectedService_VersionComparedWithDefines()
        {
            var same = HelperServiceStatus.Query(() => "Running", () => new Service { Version = ZenmevelServiceDefines.Version });
            Assert.True(same.Connected);
            Assert.True(same.VersionMatches);
            var older = HelperServiceStatus.Query(() => "Running", () => new Service { Version = "1.01" });
            Assert.True(older.Connected);
            Assert.Equal("1.01", older.Version);
            Assert.False(older.VersionMatches);
        }
    }
}
