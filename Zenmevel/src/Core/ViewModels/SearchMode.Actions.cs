using System.Threading.Tasks;
using Zenmevel.Core.Actions;

namespace Zenmevel.Core.ViewModels
{
    public partial class SearchMode
    {
        private ActionModeSearchProvider actionSearchProvider;

        /// <summary>Gives the action mode (Tab on a path row) of this mode's items.</summary>
        internal ActionModeSearchProvider ActionSearchProvider
        {
            get => actionSearchProvider;
            set
            {
                actionSearchProvider = value;
                actionModeFactory = value == null
                    ? null
                    : item => value.CanEnterActionMode(item) ? value.CreateActionModeAsync(item) : Task.FromResult<SearchMode>(null);
            }
        }
    }
}
