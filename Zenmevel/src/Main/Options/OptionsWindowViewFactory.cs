/*
 * Opens a new non-modal options window bound to the given view model on each call.
 */
using Zenmevel.Core.OptionsWindow;

namespace Zenmevel.Main.Options
{
    public class OptionsWindowViewFactory : IOptionsWindowViewFactory
    {
        public void ShowWindowFor(OptionsWindowViewModel viewModel)
        {
            new OptionsWindow {DataContext = viewModel}.Show();
        }
    }
}
