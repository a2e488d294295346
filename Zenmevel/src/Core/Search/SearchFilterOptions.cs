/*
 * Holds a prior-folder list and an extensions string as plain settable properties, with no
 * defaults or checks.
 */
using System.Collections.Generic;

namespace Zenmevel.Core.Search
{
    internal class SearchFilterOptions
    {
        private List<string> priorFolders;
        private string extensions;

        public List<string> PriorFolders
        {
            get => priorFolders;
            set => priorFolders = value;
        }

        public string Extensions
        {
            get => extensions;
            set => extensions = value;
        }
    }
}
