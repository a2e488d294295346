/*
 * Maps each search result model to the view model that displays it, testing the item's runtime
 * type against a fixed sequence of types and building the matching view model. Only extension-node
 * items and file-system items use the injected services. File-system items are delegated to the
 * injected path factory together with the shell opener and dead-path reporter, while the other
 * types are wrapped directly.
 */
using Zenmevel.Core.Commands;
using Zenmevel.Core.Extension;
using Zenmevel.Core.History;
using Zenmevel.Core.Mocks;
using Zenmevel.Core.Search;
using System;

namespace Zenmevel.Core.ViewModels
{
    class LauncherSearchItemViewModelFactory : ISearchItemViewModelFactory
    {
        private readonly ExtensionHost _extensionHost;
        private readonly ShellOpener _shellOpener;
        private readonly PathSearchItemFactory _pathSearchItemFactory;
        private readonly IDeadPathReporter _deadPathReporter;

        public LauncherSearchItemViewModelFactory(ExtensionHost extensionHost, ShellOpener shellOpener, PathSearchItemFactory pathSearchItemFactory, IDeadPathReporter deadPathReporter)
        {
            _extensionHost = extensionHost;
            _shellOpener = shellOpener;
            _pathSearchItemFactory = pathSearchItemFactory;
            _deadPathReporter = deadPathReporter;
        }

        /// <summary>
        /// The type tests run in the order written and the first match wins, so if one listed type
        /// derived from another, the earlier test would claim it. A null item matches no pattern
        /// and ends in the ArgumentException, as does any type not listed.
        /// </summary>
        public ISearchItemViewModel CreateViewModel(ISearchItem item)
        {
            if (item is NodeExtensionSearchItem extensionSearchItem)
            {
                return new NodeExtensionSearchItemViewModel(_extensionHost, extensionSearchItem);
            }

            if (item is ActionSearchItem actionSearchItem)
            {
                return new ExtensionDelegateSearchItemViewModel(
                    actionSearchItem);
            }

            if (item is KeywordSearchItem keywordSearchItem)
            {
                return new AppPathSearchItemViewModel(
                    keywordSearchItem);
            }

            if (item is FileSystemSearchItem pathSearchItem)
            {
                // The same shell opener is passed for two separate parameters, followed by null
                // and -1 for the last two.
                return _pathSearchItemFactory.Create(
                    pathSearchItem,
                    _shellOpener,
                    _shellOpener,
                    _deadPathReporter,
                    null,
                    -1);
            }

            if (item is CommandSearchItem commandItem)
            {
                return new CommandSearchItemViewModel(commandItem);
            }

            if (item is WebSearchItem webItem)
            {
                return new UrlSearchItemViewModel(webItem);
            }

            if (item is LauncherSearchItem launcherItem)
            {
                return new SearchItemViewModel(launcherItem);
            }

            if (item is TitledSearchItem groupTitleItem)
            {
                return new GroupTitleSearchItemViewModel(groupTitleItem);
            }

            if (item is SearchItemModel sampleSearchItem)
            {
                // The type is qualified with Mocks so that it is not confused with the
                // SearchItemViewModel built for launcher items just above.
                return new Mocks.SearchItemViewModel(sampleSearchItem);
            }

            throw new ArgumentException("Unknown search item type.");
        }
    }
}
