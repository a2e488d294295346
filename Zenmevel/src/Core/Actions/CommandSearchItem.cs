/*
 * Wraps a command view model as a search result item. It stores the string matcher and an enabled
 * flag set by its user, and exposes the matcher through IMatcherHolder.
 */
using System.Collections.Generic;
using Zenmevel.Common.StringMatcher;
using Zenmevel.Core.Commands;
using Zenmevel.Core.Search;

namespace Zenmevel.Core.Actions
{
    class CommandSearchItem : SearchItemBase, IMatcherHolder
    {
        private ICommandViewModel _cmdVm;
        private IStringMatcher _matcher;
        private bool _isEnabled;

        public CommandSearchItem(ICommandViewModel cmdVm)
        {
            CommandViewModel = cmdVm;
        }

        public ICommandViewModel CommandViewModel { get => _cmdVm; set => _cmdVm = value; }
        public IStringMatcher StringMatcher { get => _matcher; set => _matcher = value; }
        /// <summary>
        /// Returns the same matcher as StringMatcher, so setting that property also changes what
        /// matcher consumers see.
        /// </summary>
        IStringMatcher IMatcherHolder.Matcher => StringMatcher;
        public bool IsEnabled { get => _isEnabled; set => _isEnabled = value; }

        /// <summary>
        /// Reads CommandViewModel.Title, so a view model must be set before analytics are gathered.
        /// </summary>
        protected override IDictionary<string, object> GetDefaultAnalyticsInfo()
        {
            return new Dictionary<string, object> {
                { "item_type", "command" },
                { "command_key", CommandViewModel.Title }
            };
        }
    }
}
