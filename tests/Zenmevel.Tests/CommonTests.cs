using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zenmevel.Common;
using Xunit;

namespace Zenmevel.Tests
{
    public class FacetSearchFiltersTests
    {
        [Fact]
        public void EqualFiltersCompareAndHashAlike_AndDefaultsAreNoop()
        {
            var a = new FacetSearchFilters { TimeBucket = FacetTimeBucket.LastWeek, Extensions = new List<string> { "txt" } };
            var b = new FacetSearchFilters { TimeBucket = FacetTimeBucket.LastWeek, Extensions = new List<string> { "txt" } };
            Assert.True(a.Equals(b));
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.False(a.IsNoop);
            Assert.True(new FacetSearchFilters().IsNoop);
            Assert.False(a.Equals(new FacetSearchFilters { TimeBucket = FacetTimeBucket.LastMonth, Extensions = new List<string> { "txt" } }));
        }
    }

    public class StringPieceTests
    {
        [Fact]
        public void ExtensionAndBaseName_OfSlicesAndNestedSlices()
        {
            IStringPiece name = new SubstringStringPiece(@"C:\docs\report.tar.gz|", 8, 13);
            Assert.Equal("report.tar.gz", name.GetString());
            Assert.Equal(".gz", name.GetFileExtension());
            IStringPiece baseName = name.GetBaseFileName();
            Assert.Equal("report.tar", baseName.GetString());
            Assert.Equal("report.tar", baseName.ToString());
            Assert.Equal(".tar", baseName.GetFileExtension());
            Assert.Equal("report", baseName.GetBaseFileName().GetString());
        }

        [Fact]
        public void NameWithoutDot_HasNoExtension_AndKeepsItsBaseName()
        {
            IStringPiece name = new StringStringPiece("Makefile");
            Assert.Null(name.GetFileExtension());
            Assert.Equal("Makefile", name.GetBaseFileName().GetString());
            Assert.Equal("", new StringStringPiece(".gitignore").GetBaseFileName().GetString());
        }
    }

    public class LazyNotifyTaskTests
    {
        private static Task<bool> WaitFor(LazyNotifyTask<int> lazy, string property)
        {
            var raised = new TaskCompletionSource<bool>();
            lazy.PropertyChanged += (s, e) => { if (e.PropertyName == property) raised.TrySetResult(true); };
            return raised.Task;
        }

        [Fact]
        public async Task LazyForm_StartsOnFirstRead_AndNotifiesResult()
        {
            var source = new TaskCompletionSource<int>();
            int created = 0;
            var lazy = new LazyNotifyTask<int>(() => { created++; return source.Task; }, -1);
            Task<bool> resultRaised = WaitFor(lazy, nameof(lazy.Result));
            Assert.Equal(0, created);

            Assert.Equal(-1, lazy.Result);
            Assert.Equal(-1, lazy.Result);
            Assert.Equal(1, created);

            source.SetResult(42);
            Assert.Same(resultRaised, await Task.WhenAny(resultRaised, Task.Delay(5000)));
            Assert.Equal(42, lazy.Result);
            Assert.True(lazy.IsSuccessfullyCompleted);
        }

        [Fact]
        public async Task FaultedTask_GivesDefault_AndNotifiesError()
        {
            var source = new TaskCompletionSource<int>();
            var lazy = new LazyNotifyTask<int>(source.Task, 7);
            Task<bool> errorRaised = WaitFor(lazy, nameof(lazy.ErrorMessage));

            source.SetException(new InvalidOperationException("boom"));
            Assert.Same(errorRaised, await Task.WhenAny(errorRaised, Task.Delay(5000)));
            Assert.Equal(7, lazy.Result);
            Assert.True(lazy.IsFaulted);
            Assert.Equal("boom", lazy.ErrorMessage);
        }
    }
}
