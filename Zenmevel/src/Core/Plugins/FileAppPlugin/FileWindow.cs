/*
 * Wraps a hooked window host as a file window that reports the host's handle and builds a new tab
 * object over that same host on every request.
 */
using Zenmevel.Core.HookedWindows;
using Zenmevel.FileAppPlugin;
using System;
using System.Threading.Tasks;

namespace Zenmevel.Core.Plugins.FileAppPlugin
{
    internal class FileWindow : IFileWindow
    {
        public IntPtr Handle => window.WindowHandle;

        internal WindowHostBase window;

        public FileWindow(WindowHostBase window)
        {
            this.window = window;
        }

        public async Task<IFileTab> GetCurrentTab()
        {
            return new FileTab(window);
        }
    }
}
