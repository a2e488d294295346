/*
 * Builds the view model for a search item by matching its runtime type. The folder and file
 * openers, the dead-path reporter, the path factory and the history flag are captured once by the
 * constructor and passed to whichever view model needs them.
 */
using System;
using Zenmevel.Core.Commands;
using Zenmevel.Core.Mocks;
using Zenmevel.Core.Search;
using Zenmevel.Core.History;
using Zenmevel.FileAppPlugin;

namespace Zenmevel.Core.ViewModels
{
    internal class SearchItemViewModelFactory : ISearchItemViewModelFactory
    {
        private readonly bool _dontPersistHistoryForHomeKeyInFileDialog;
        private readonly IOpenFolder _openFolder;
        private readonly IOpenFile _openFile;
        private readonly IDeadPathReporter _deadPathReporter;
        private readonly PathSearchItemFactory _pathSearchItemFactory;

        public SearchItemViewModelFactory(IOpenFolder openFolder, IOpenFile openFile,
            PathSearchItemFactory pathSearchItemFactory, IDeadPathReporter deadPathReporter,
            bool dontPersistHistoryForHomeKeyInFileDialog)
        {
            _openFolder = openFolder;
            _openFile = openFile;
            _deadPathReporter = deadPathReporter;
            _pathSearchItemFactory = pathSearchItemFactory;
            _dontPersistHistoryForHomeKeyInFileDialog = dontPersistHistoryForHomeKeyInFileDialog;
        }

        public ISearchItemViewModel CreateViewModel(ISearchItem item)
        {
            // Cases are tested top to bottom, so an item matching more than one listed type takes
            // the first matching case, and reordering them can change the result.
            switch (item)
            {
                case FileSystemSearchItem path:
                    // Only file-system items receive the openers and the dead-path reporter, and
                    // they are built by the shared factory rather than constructed here.
                    return _pathSearchItemFactory.Create(path, _openFolder, _openFile, _deadPathReporter, null, -1);

                case CommandSearchItem command:
                    return new CommandSearchItemViewModel(command);

                case PathSearchItem list:
                    // The history flag given to the constructor reaches list view models only.
                    return new ListSearchItemViewModel(list, _dontPersistHistoryForHomeKeyInFileDialog);

                case SearchItemModel mock:
                    return new Mocks.SearchItemViewModel(mock);

                default:
                    // A null item matches no type pattern, so it lands here too and throws like
                    // any unlisted type.
                    throw new ArgumentException("Unknown search item");
            }
        }
    }
}
