using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Zenmevel.Core.Commands;
using Zenmevel.Core.Services;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.OptionsWindow
{
    /// <summary>The "Commands" section (<see cref="CommandListSettings"/>): commands reached by keyword or hotkey.</summary>
    public class CommandOptionsViewModel : CommandItemsOptionsPageViewModel
    {
        internal CommandOptionsViewModel(CommandListSettings settings, CommandCatalog catalog)
            : base(Loc.Get(LocKey.CommonCommands), new PackIcon(PackIconKind.CommandLine), settings.Commands, catalog)
        {
        }
    }

    /// <summary>
    /// A page that edits a list of command items as copies, each shown with the title and icon the
    /// command catalog gives it; added and removed items are staged until Apply.
    /// </summary>
    public abstract class CommandItemsOptionsPageViewModel : TopLevelOptionsPageViewModel, IStagedOptionsItemRemover
    {
        private readonly List<ICommandItem> _items;
        private readonly CommandCatalog _catalog;
        private ObservableCollection<CommandItemOptionViewModel> _commands;

        internal CommandItemsOptionsPageViewModel(string title, IIcon icon, List<ICommandItem> items, CommandCatalog catalog)
            : base(title, icon)
        {
            _items = items;
            _catalog = catalog;
            AddCommandCommand = new RelayCommand(AddCommand);
        }

        /// <summary>The staged items, made when the view first shows them.</summary>
        public ObservableCollection<CommandItemOptionViewModel> Commands =>
            _commands ??= new ObservableCollection<CommandItemOptionViewModel>(_items.Select(item => _catalog.CreateOptionViewModel(item, true)));

        public CommandItemOptionViewModel SelectedCommand { get; set; }

        public ICommand AddCommandCommand { get; }

        private void AddCommand()
        {
            var command = _catalog.CreateOptionViewModel(new CustomCommand(), false);
            Commands.Add(command);
            SelectedCommand = command;
        }

        public void RemoveSelectedItem()
        {
            if (SelectedCommand == null) return;
            Commands.Remove(SelectedCommand);
            SelectedCommand = null;
        }

        /// <summary>Writes the staged items back; a page whose list was never shown has nothing to write.</summary>
        public override void Apply(bool closeOptionsWindow)
        {
            if (_commands == null) return;
            _items.Clear();
            _items.AddRange(_commands.Select(command => Copy(command.Item)));
        }

        private static ICommandItem Copy(ICommandItem item) => item switch
        {
            BuiltinCommand builtin => builtin.Copy(),
            CustomCommand custom => custom.Copy(),
            _ => item,
        };
    }
}
