using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using Zenmevel.Common;
using Zenmevel.Common.StringMatcher;
using Zenmevel.Core.ContextMenu.Interop;
using Zenmevel.Core.Extension;
using Zenmevel.Core.Search;
using Zenmevel.Core.StringMatcher;
using Zenmevel.Core.Utils;

namespace Zenmevel.Core.Actions.ContextMenu
{
    /// <summary>The shell context menu of one path (Windows): its enabled top-level commands.</summary>
    internal class PathContextMenuItem
    {
        private const uint FirstCommandId = 1;
        private const uint LastCommandId = 0x7FFF;

        public PathContextMenuItem(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>The titles of the menu's commands with their ids; none where the shell gives no menu.</summary>
        public List<(string Title, uint Id)> GetCommands()
        {
            var commands = new List<(string, uint)>();
            WithMenu((menu, hmenu) =>
            {
                var text = new StringBuilder(256);
                for (var i = 0; i < MenuNativeMethods.GetMenuItemCount(hmenu); i++)
                {
                    var id = MenuNativeMethods.GetMenuItemID(hmenu, i);
                    var state = MenuNativeMethods.GetMenuState(hmenu, (uint)i, MenuNativeMethods.MF_BYPOSITION);
                    text.Clear();
                    // Separators and submenus have no command id.
                    if (id == uint.MaxValue || id < FirstCommandId || (state & (MenuNativeMethods.MF_GRAYED | MenuNativeMethods.MF_DISABLED)) != 0
                        || MenuNativeMethods.GetMenuString(hmenu, (uint)i, text, text.Capacity, MenuNativeMethods.MF_BYPOSITION) <= 0)
                        continue;
                    commands.Add((text.ToString().Replace("&", string.Empty), id));
                }
            });
            return commands;
        }

        /// <summary>Runs a command of the menu, asking the shell for the menu again.</summary>
        public void Invoke(uint id)
        {
            WithMenu((menu, hmenu) =>
            {
                var info = new CMINVOKECOMMANDINFO
                {
                    cbSize = Marshal.SizeOf<CMINVOKECOMMANDINFO>(),
                    lpVerb = (IntPtr)(id - FirstCommandId),
                    nShow = MenuNativeMethods.SW_SHOWNORMAL
                };
                menu.InvokeCommand(ref info);
            });
        }

        private void WithMenu(Action<IContextMenu, IntPtr> use)
        {
            PidlHelpers.GetUiObjectForPath(Path, typeof(IContextMenu).GUID, out var obj);
            if (!(obj is IContextMenu menu))
                return;
            var hmenu = MenuNativeMethods.CreatePopupMenu();
            try
            {
                menu.QueryContextMenu(hmenu, 0, FirstCommandId, LastCommandId, ContextMenuFlags.Normal);
                use(menu, hmenu);
            }
            finally
            {
                MenuNativeMethods.DestroyMenu(hmenu);
                Marshal.ReleaseComObject(menu);
            }
        }
    }

    /// <summary>Offers the shell context menu's commands of a path in action mode, matched against the query.</summary>
    internal class ContextMenuSearchProvider : ISearchProvider
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly PathContextMenuItem menu;
        private Task<List<(string Title, uint Id)>> commands;

        public ContextMenuSearchProvider(PathContextMenuItem menu)
        {
            this.menu = menu;
        }

        public async Task<List<ISearchItem>> Search(SearchQuery query, CancellationToken cancellationToken, ISearchSession session)
        {
            commands ??= Task.Factory.StartNew(ReadCommands, CancellationToken.None, TaskCreationOptions.None, TaskSchedulers.ShellScheduler);
            var matcher = string.IsNullOrEmpty(query.Query) ? null : new PinyinStringMatcher(query.Query);
            return (await commands)
                .Where(command => matcher == null || matcher.GetMatchScore(new StringStringPiece(command.Title)) > 0)
                .Select(command => (ISearchItem)new ActionSearchItem
                {
                    Title = command.Title,
                    Action = () => Task.Factory.StartNew(() => menu.Invoke(command.Id), CancellationToken.None,
                        TaskCreationOptions.None, TaskSchedulers.ShellScheduler)
                })
                .ToList();
        }

        private List<(string Title, uint Id)> ReadCommands()
        {
            try
            {
                return menu.GetCommands();
            }
            catch (Exception e)
            {
                Logger.Warn(e, "No context menu for {0}", menu.Path);
                return new List<(string, uint)>();
            }
        }
    }
}
