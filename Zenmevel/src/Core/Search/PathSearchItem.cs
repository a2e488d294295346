/*
 * Wraps a hooked list item as a search result whose path is read from the wrapped item on each
 * call. It also carries a pinned flag and a string matcher, which the IMatcherHolder interface
 * exposes as Matcher. All state sits in plain settable fields, and analytics report the source as
 * ProcessList.
 */
using Zenmevel.Common.StringMatcher;
using Zenmevel.Core.HookedLists;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zenmevel.Core.Search
{
    internal class PathSearchItem : SearchItemBase, IPathItem, IMatcherHolder
    {
        private IHookedListItem hookedItem;
        private bool isPinned;
        private IStringMatcher matcher;

        public PathSearchItem(IHookedListItem hookedItem)
        {
            this.hookedItem = hookedItem;
        }

        public IHookedListItem HookedItem { get => hookedItem; set => hookedItem = value; }
        public bool IsPinned { get => isPinned; set => isPinned = value; }
        public IStringMatcher StringMatcher { get => matcher; set => matcher = value; }
        IStringMatcher IMatcherHolder.Matcher => StringMatcher;

        public Task<string> GetPath()
        {
            return HookedItem.GetPath();
        }

        protected override IDictionary<string, object> GetDefaultAnalyticsInfo()
        {
            return new Dictionary<string, object>
            {
                { "Source", "ProcessList" }
            };
        }
    }
}
