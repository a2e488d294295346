/*
 * Supplies the "Commands" setting, whose items are seeded from a fixed set of built-in and custom
 * default commands. The base class gets a DefaultItemsList built from three parts: a factory
 * delegate, an expression that picks each item's Guid Id as its key, and the two concrete command
 * types allowed. FindCustomCommand then searches whatever list the setting currently holds.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Zenmevel.Core.Commands;
using Zenmevel.Core.Settings;
using Zenmevel.Localization;

namespace Zenmevel.Core.Services {
	internal class CommandListSettings : ItemListSetting<ICommandItem> {
		private const string SettingName = "Commands";

		public CommandListSettings() : base("Commands", CreateDefaultItems()) {
		}

		public List<ICommandItem> Commands => Items.Items;

		/// <summary>
		/// Scans the current list in order and returns the first custom command whose Id matches.
		/// Built-in commands fail the type test and are skipped. Null comes back for an empty list
		/// or when no custom command has the id.
		/// </summary>
		public CustomCommand FindCustomCommand(Guid id) {
			foreach (ICommandItem item in Commands) {
				CustomCommand command = item as CustomCommand;
				if (command != null && command.Id == id)
					return command;
			}

			return null;
		}

		private static DefaultItemsList<ICommandItem, Guid> CreateDefaultItems() {
			// Passing the method as a delegate lets the defaults be built on demand; each call
			// returns a new list of new command instances.
			Func<List<ICommandItem>> defaults = GetDefaultCommands;
			// Builds the key selector i => i.Id as an expression tree. The reflected get_Id getter
			// is accepted by Expression.Property as the property accessor.
			var parameter = Expression.Parameter(typeof (ICommandItem), "i");
			return new DefaultItemsList<ICommandItem, Guid>(defaults, Expression.Lambda<Func<ICommandItem, Guid>>(Expression.Property(parameter, typeof (ICommandItem).GetMethod("get_Id", new Type[0])), new[] {parameter}), new[] {typeof (BuiltinCommand), typeof (CustomCommand)}, false);
		}

		private static List<ICommandItem> GetDefaultCommands() {
			return new List<ICommandItem> {
				new BuiltinCommand {
					// The Guids mix bare, braced and Guid.Parse forms with mixed case. All of them
					// parse to Guid values, so the written form has no effect on Id comparison. Of
					// the defaults, only the pwsh command has a hotkey, Ctrl+Shift+R scoped to
					// FileManager. The last custom command uses the query itself as its Path, with
					// an empty Parameter.
					Id = new Guid("67A07D8A-D5BB-48b3-94E3-E6D04756AADC"),
					Type = BuiltinCommandType.Options,
					Keyword = "settings"
				},
				new BuiltinCommand {
					Id = new Guid("96ef642a-285d-4b4b-a240-3946bd188ade"),
					Type = BuiltinCommandType.RebuildIndex,
					Keyword = "rebuild"
				},
				new BuiltinCommand {
					Id = System.Guid.Parse("{e1244c85-76fd-4b3a-a58f-44aa66fd0a05}"),
					Type = BuiltinCommandType.UpOneLevel,
					Keyword = "back"
				},
				new BuiltinCommand {
					Id = new Guid("{e35e1005-7f1a-4d68-809e-27adf674deb1}"),
					Type = BuiltinCommandType.CreateFolder,
					Keyword = "mkdir"
				},
				new BuiltinCommand {
					Id = new Guid("{E930ECAA-9EC9-400c-9F91-9897459DBB92}"),
					Type = BuiltinCommandType.OpenCommandPrompt,
					Keyword = "cmd"
				},
				new BuiltinCommand {
					Id = new Guid("{E6E0F608-0CBF-4aa4-8B50-F8B59F559B2B}"),
					Type = BuiltinCommandType.OpenCommandPromptAsAdmin,
					Keyword = "cmda"
				},
				new BuiltinCommand {
					Id = new Guid("{6955CD12-5877-466D-A10D-A5F52C4F1CAB}"),
					Type = BuiltinCommandType.OpenPowerShell,
					Keyword = "pwsh",
					Hotkey = Zenmevel.Common.HotkeyUtils.MakeHotkey(System.Windows.Input.Key.R, System.Windows.Input.ModifierKeys.Control | System.Windows.Input.ModifierKeys.Shift),
					HotkeyScope = Zenmevel.Core.Hotkey.HotkeyScope.FileManager
				},
				new BuiltinCommand {
					Id = new Guid("{01BBD5F5-C925-4F16-B419-7DD203A978E0}"),
					Type = BuiltinCommandType.OpenPowerShellAsAdmin,
					Keyword = "pwsha"
				},
				new BuiltinCommand {
					Id = new Guid("{886828AD-52B5-4CEA-8F11-08F8FE350B1C}"),
					Type = BuiltinCommandType.CreateFile,
					Keyword = "mkfile"
				},
				new CustomCommand {
					Id = new Guid("{35CC7DF0-F53A-46F9-8B81-581D2BA7B2E9}"),
					DefaultTitle = LocKey.NotepadCommand,
					Keyword = "notepad",
					Path = "notepad",
					Parameter = PlaceholderTokens.Query
				},
				new CustomCommand {
					Id = new Guid("A7F04E84-DAC2-41D2-9E30-FD937B725E5E"),
					DefaultTitle = LocKey.GoogleMapsCommand,
					Keyword = "mgoo",
					Path = "https://www.google.com/maps/search/",
					Parameter = PlaceholderTokens.Query
				},
				new CustomCommand {
					Id = new Guid("F495BAD2-6E8F-4242-96CE-0B8B27CC70D1"),
					DefaultTitle = LocKey.BaiduMapsCommand,
					Keyword = "mbd",
					Path = "http://map.baidu.com/m?word=",
					Parameter = PlaceholderTokens.Query
				},
				new CustomCommand {
					Id = new Guid("70C3C50F-115F-4F10-84CC-0A6BC72E17CE"),
					DefaultTitle = LocKey.GaodeMapsCommand,
					Keyword = "mgd",
					Path = "https://www.amap.com/search?query=",
					Parameter = PlaceholderTokens.Query
				},
				new CustomCommand {
					Id = new Guid("E89CFFDD-DFDD-4E5F-8F08-38E1109C5C34"),
					DefaultTitle = LocKey.OpenWithDefaultBrowserCommand,
					Keyword = "as",
					Path = PlaceholderTokens.Query,
					Parameter = ""
				},
			};
		}
	}
}
