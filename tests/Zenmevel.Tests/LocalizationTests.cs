using System;
using System.Globalization;
using System.Linq;
using Xunit;
using Zenmevel.Localization;

namespace Zenmevel.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void Get_ReturnsResourceText_AndLabelAddsColon()
        {
            Assert.Equal("Name", Loc.Get(LocKey.CommonName));
            Assert.Equal("Name:", Loc.Get(LocKey.CommonName, LocStringType.Label));
            Assert.Equal("Name:", TranslationSource.Instance["CommonName:"]);
            Assert.Equal("Copy of {0}", Loc.Get(LocKey.CopyOfSearchFilter, LocStringType.Default));
        }

        [Fact]
        public void Get_Title_GivesTitleCase()
        {
            Assert.Equal("No files are selected.", Loc.Get(LocKey.KnownCommand_DeleteAction_NoFilesSelected));
            Assert.Equal("No Files Are Selected.", Loc.Get(LocKey.KnownCommand_DeleteAction_NoFilesSelected, LocStringType.Title));
        }

        [Fact]
        public void EveryKeyHasAText()
        {
            var missing = Enum.GetValues(typeof(LocKey)).Cast<LocKey>().Where(k => string.IsNullOrEmpty(Loc.Get(k))).ToList();
            Assert.Empty(missing);
            Assert.All(new[] { "Disabled", "Starting", "Running", "Stopping", "FailedPrefix" },
                k => Assert.False(string.IsNullOrEmpty(Zenmevel.Core.I18n.Get("ExternalApi.StatusText." + k))));
        }

        [Fact]
        public void SupportedCultures_ListTheEnglishResources()
        {
            Assert.Contains(TranslationSource.Instance.GetSupportedCultures(), c => c.Name == "en");
        }
    }
}
