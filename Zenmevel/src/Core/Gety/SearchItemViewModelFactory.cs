/*
 * Turns each search item into a view model according to its runtime type. Path items become
 * content view models that carry their hit and query, and annotated items become handoff view
 * models that carry their display fields plus the integration service and gate. Both kinds share
 * the tracking hub and launch delegate set once in the constructor.
 */
using System;
using System.Diagnostics;
using Zenmevel.Core.Analytics;
using Zenmevel.Core.History;
using Zenmevel.Core.Search;
using Zenmevel.Core.Utils;
using Zenmevel.Core.ViewModels;
using Zenmevel.FileAppPlugin;
using Zenmevel.Localization;

namespace Zenmevel.Core.Gety
{
    internal sealed class SearchItemViewModelFactory : ISearchItemViewModelFactory
    {
        private readonly IOpenFolder _openFolder;

        private readonly IOpenFile _openFile;

        private readonly IDeadPathReporter _deadPathReporter;

        private readonly GetyIntegrationService _integrationService;

        private readonly GetyHandoffGate _gate;

        private readonly ITrackingEventHub _trackingEventHub;

        /// <summary>
        /// Launch delegate that both view model kinds receive, so the way a string target is
        /// started is chosen in one place.
        /// </summary>
        private readonly Action<string> _startProcess;

        public SearchItemViewModelFactory(
            IOpenFolder openFolder,
            IOpenFile openFile,
            IDeadPathReporter deadPathReporter,
            GetyIntegrationService integrationService,
            GetyHandoffGate gate,
            ITrackingEventHub trackingEventHub,
            Action<string>? startProcess = null)
        {
            _openFolder = openFolder;
            _openFile = openFile;
            _deadPathReporter = deadPathReporter;
            _integrationService = integrationService;
            _gate = gate;
            _trackingEventHub = trackingEventHub;
            // With no delegate given, the string is passed to Process.Start; a caller can pass its
            // own delegate to replace that launch.
            _startProcess = startProcess ?? (url => Process.Start(url));
        }

        public ISearchItemViewModel CreateViewModel(ISearchItem item)
        {
            // The checks run in order, so an item matching both types would take this branch.
            if (item is GetyPathSearchItem pathItem)
            {
                return new GetyContentSearchItemViewModel(
                    pathItem,
                    pathItem.Hit,
                    pathItem.Query,
                    _openFolder,
                    _openFile,
                    _deadPathReporter,
                    _trackingEventHub,
                    _startProcess);
            }

            if (item is GetyAnnotatedSearchItem annotatedItem)
            {
                return new GetyHandoffSearchItemViewModel(
                    annotatedItem.Query,
                    annotatedItem.Title,
                    annotatedItem.Subtitle,
                    annotatedItem.IsHighlighted,
                    _integrationService,
                    _gate,
                    _trackingEventHub,
                    _startProcess,
                    annotatedItem.IconKey,
                    annotatedItem.Tooltip);
            }

            // Any other type ends here, and so does null: the null-conditional yields null and the
            // message then ends after the colon.
            throw new ArgumentException("incorrect type: " + item?.GetType().Name);
        }
    }
}
