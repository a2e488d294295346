using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NLog;
using Sentry;
using Zenmevel.Core;
using Zenmevel.Core.Pro;
using Zenmevel.Main;
using Zenmevel.Views.ViewModels;
using Xunit;

namespace Zenmevel.Tests
{
    public class ServicesTests
    {
        [Fact]
        public void Logging_SentryTargetTurnsLogEventsIntoBreadcrumbs()
        {
            var logFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            // The program's own configuration in a factory of the test's, so that tests setting
            // NLog's global configuration at the same time don't interfere.
            var factory = new LogFactory { Configuration = LoggingSetup.CreateConfiguration(logFile) };
            var sentry = SentrySdk.Init(options => options.Dsn = "http://key@localhost:9/1");
            try
            {
                var logger = factory.GetLogger("Svc");
                logger.Trace("not kept");
                logger.Debug("dbg");
                logger.Warn("careful");
                logger.Fatal("down");
                List<Breadcrumb> crumbs = null;
                SentrySdk.ConfigureScope(scope => crumbs = scope.Breadcrumbs.ToList());

                Assert.Equal(new[] { "Svc: dbg", "Svc: careful", "Svc: down" }, crumbs.Select(c => c.Message));
                Assert.Equal(new[] { BreadcrumbLevel.Debug, BreadcrumbLevel.Warning, BreadcrumbLevel.Fatal }, crumbs.Select(c => c.Level).ToArray());
                Assert.All(crumbs, c => Assert.Equal(StringResources.GetString(18088), c.Category));
            }
            finally
            {
                factory.Dispose();
                sentry.Dispose();
                File.Delete(logFile);
            }
        }

        [Fact]
        public void LicenseChecker_RefusesMadeUpKey()
        {
            Assert.False(LicenseChecker.CheckLicense("ZMVL-1234-5678-9ABC", "someone@example.com"));
        }

        private class Badge : IProBadgeViewModel
        {
            public readonly List<(string Source, bool Force)> Shown = new List<(string, bool)>();
            public bool IsPro => false;
            public void ShowUpgradeDialog(string source, bool force) => Shown.Add((source, force));
        }

        [Fact]
        public void ProUpgradeOpener_OpensUpgradeDialogInsteadOfThePath()
        {
            var badge = new Badge();
            var opener = new ProUpgradeOpener(badge);
            Assert.True(opener.OpenFile(@"C:\a.txt").Result);
            Assert.True(opener.OpenFolder(@"C:\").Result);
            Assert.Equal(new[] { (StringResources.GetString(59003), false), (StringResources.GetString(58972), false) }, badge.Shown);
        }
    }
}
