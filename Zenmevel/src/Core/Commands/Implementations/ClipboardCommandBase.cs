/*
 * Shared base for the clipboard commands: a subclass supplies type, title and icon.
 * CreateViewModel applies the selection-count and CanHandle filters and returns null if either
 * fails. Otherwise it wraps ExecuteAsync in a DelegateCommandViewModel that runs later.
 */
using System.Threading.Tasks;
using Zenmevel.Core.Commands.Builtin;

namespace Zenmevel.Core.Commands.Implementations
{
    internal abstract class ClipboardCommandBase : IBuiltinCommandHandler
    {
        private readonly BuiltinCommandType _type;
        private readonly string _title;
        private readonly Zenmevel.Views.Icons.PackIconKind _icon;
        protected ClipboardCommandBase(BuiltinCommandType type, string title, Zenmevel.Views.Icons.PackIconKind icon)
        {
            _type = type;
            _title = title;
            _icon = icon;
        }

        public BuiltinCommandType Type => _type;
        public string DisplayName => _title;
        public Zenmevel.Views.Icons.PackIconKind Icon => _icon;

        public ICommandViewModel CreateViewModel(CommandContext activeAppInfo, string arg)
        {
            // The multi-selection check runs before CanHandle; zero or one selected file always
            // passes it. For example, three selected files with SupportsMultipleItems left false
            // gives no command.
            if (activeAppInfo.SelectedFiles != null && activeAppInfo.SelectedFiles.Count > 1 && !SupportsMultipleItems)
                return null;

            if (!CanHandle(activeAppInfo, arg))
                return null;

            // The lambda captures the context and argument, so the clipboard work happens only
            // when the view model is executed, not when it is created.
            return new DelegateCommandViewModel(DisplayName, Icon, () => ExecuteAsync(activeAppInfo, arg));
        }

        protected abstract Task ExecuteAsync(CommandContext activeAppInfo, string arg);
        /// <summary>
        /// Defaults accept every context and only single selections; subclasses override these to
        /// narrow or widen them.
        /// </summary>
        protected virtual bool CanHandle(CommandContext activeAppInfo, string arg) => true;
        protected virtual bool SupportsMultipleItems => false;
    }
}
