using Zenmevel.Core.HookedWindows;
using Zenmevel.FileAppPlugin;

namespace Zenmevel.Core.Plugins.FileAppPlugin
{
    internal static class FileAppExtensions
    {
        /// <summary>
        /// Creates an <see cref="IGetFolder"/> from the file window. May return null if the window doesn't support it.
        /// </summary>
        public static IGetFolder GetFolderProvider(this HookedWindowBase context)
        {
            if (!context.FilePlugin.Features.CanTabGetFolder)
            {
                return null;
            }

            return new FileWindowAdapter(context.FileWindow);
        }

        /// <summary>
        /// Creates an <see cref="IOpenFolder"/> from the file window. May return null if the window doesn't support it.
        /// </summary>
        public static IOpenFolder GetOpenFolderProvider(this HookedWindowBase context)
        {
            if (context.FilePlugin.Features.CanTabOpenFolder)
            {
                return new FileWindowAdapter(context.FileWindow);
            }
            else if (context.FilePlugin.Features.CanWindowOpenFolder)
            {
                return (IOpenFolder)context.FileWindow;
            }
            else if (context.FilePlugin.Features.CanOpenFolder)
            {
                return (IOpenFolder)context.FilePlugin.Plugin;
            }

            return null;
        }

        /// <summary>
        /// Creates an <see cref="IOpenFolderAndSelectFile"/> from the file window. May return null if the window doesn't support it.
        /// </summary>
        public static IOpenFolderAndSelectFile GetOpenFolderAndSelectProvider(this HookedWindowBase context)
        {
            if (context.FilePlugin.Features.CanTabOpenFolderAndSelectFile)
            {
                return new FileWindowAdapter(context.FileWindow);
            }
            else if (context.FilePlugin.Features.CanWindowOpenFolderAndSelectFile)
            {
                return (IOpenFolderAndSelectFile)context.FileWindow;
            }
            else if (context.FilePlugin.Features.CanOpenFolderAndSelectFile)
            {
                return (IOpenFolderAndSelectFile)context.FilePlugin.Plugin;
            }

            return null;
        }

        /// <summary>
        /// Creates an <see cref="IOpenFile"/> from the file window. May return null if the window doesn't support it.
        /// </summary>
        public static IOpenFile GetOpenFileProvider(this HookedWindowBase context)
        {
            if (!context.FilePlugin.Features.CanTabOpenFile)
            {
                return null;
            }

            return new FileWindowAdapter(context.FileWindow);
        }
    }
}
