/*
 * Presents a file-system search result as an item with no subtitle whose primary action opens its
 * path through the shell.
 */
using System.Threading.Tasks;
using Zenmevel.Localization;
using Zenmevel.Core.Search;
using Zenmevel.Core.Utils;

namespace Zenmevel.Core.ViewModels
{
    public class AppPathSearchItemViewModel : PathSearchItemViewModel
    {
        internal AppPathSearchItemViewModel(FileSystemSearchItem item)
            : base(item, null, null, null)
        {
        }

        public override string Subtitle => null;

        public override string PrimaryVerb => ResolvePrimaryVerb(LocKey.SearchResultsButton_Open);

        /// <summary>
        /// Task.Run keeps the shell launch off the calling thread.
        /// </summary>
        public override Task Execute() => Task.Run(delegate { ShellLauncher.OpenPath(Path); });
    }
}
