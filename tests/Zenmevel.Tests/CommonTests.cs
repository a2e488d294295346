using System.Collections.Generic;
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
}
