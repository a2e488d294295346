using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Zenmevel.Core.Hotkey;
using Zenmevel.Core.Services;
using Zenmevel.Core.Settings;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Commands
{
    /// <summary>
    /// A command ready to run against one context: what the launcher, the menus and the hotkeys show and execute.
    /// </summary>
    public interface ICommandViewModel
    {
        string Title { get; }

        Task<IIcon> LoadIcon(int size);

        Task Execute();

        bool CanExecute();
    }

    /// <summary>
    /// Makes the view model of one built-in command for a context; null when the context can't run it.
    /// </summary>
    internal interface IBuiltinCommandHandler
    {
        BuiltinCommandType Type { get; }

        string DisplayName { get; }

        PackIconKind Icon { get; }

        ICommandViewModel CreateViewModel(CommandContext context, string arg);
    }

    public enum BuiltinCommandType
    {
        CreateFolder,
        CreateFile,
        UpOneLevel,
        CopyFolderPath,
        OpenCommandPrompt,
        OpenCommandPromptAsAdmin,
        OpenPowerShell,
        OpenPowerShellAsAdmin,
        ToggleShowFileExtension,
        QuickSwitch,
        ConfigureZenmevelForApp,
        Options,
        RebuildIndex,
        OpenContainingFolderAction,
        CopyPathAction,
        CopyFileNameAction,
        CopyAction,
        CutAction,
        DeleteAction
    }

    /// <summary>
    /// Reads the folder the command runs in (the folder open in the active window).
    /// </summary>
    internal delegate Task<string> CommandEnvironment();

    /// <summary>
    /// Makes the dispatcher that turns command items into view models for one context.
    /// </summary>
    internal abstract class CommandCatalog
    {
        public abstract CommandViewModelDispatcher CreateViewModelDispatcher(CommandContext context);

        /// <summary>The title and icon of a command item for the options pages; <paramref name="copy"/> wraps a copy of the item.</summary>
        public abstract CommandItemOptionViewModel CreateOptionViewModel(ICommandItem item, bool copy);
    }

    /// <summary>
    /// A command the user reaches by keyword or hotkey.
    /// </summary>
    public interface ICommandItem : IKeywordItem
    {
        Guid Id { get; }

        new bool Enabled { get; set; }

        new string Keyword { get; set; }

        uint Hotkey { get; set; }

        HotkeyScope HotkeyScope { get; set; }
    }

    [ExtraJsonInfo(TypeName = "BuiltinCommand")]
    public class BuiltinCommand : ICommandItem
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public BuiltinCommandType Type { get; set; }

        public bool Enabled { get; set; } = true;

        public string Keyword { get; set; }

        public uint Hotkey { get; set; }

        public HotkeyScope HotkeyScope { get; set; }

        public BuiltinCommand Copy()
        {
            return (BuiltinCommand)MemberwiseClone();
        }
    }

    /// <summary>
    /// A user-defined command: runs Path with Parameter, the placeholders of <see cref="PlaceholderTokens"/> filled in.
    /// </summary>
    [ExtraJsonInfo(TypeName = "CustomCommand")]
    public class CustomCommand : ICommandItem, INotifyPropertyChanged
    {
        private string title;

        public event PropertyChangedEventHandler PropertyChanged;

        public Guid Id { get; set; } = Guid.NewGuid();

        public bool Enabled { get; set; } = true;

        public string Keyword { get; set; }

        public uint Hotkey { get; set; }

        public HotkeyScope HotkeyScope { get; set; }

        /// <summary>The user's title; a default command without one shows its DefaultTitle.</summary>
        public string Title
        {
            get => title ?? (DefaultTitle.HasValue ? Loc.Get(DefaultTitle.Value) : null);
            set => title = value;
        }

        [JsonIgnore]
        public LocKey? DefaultTitle { get; set; }

        public string Path { get; set; }

        public string Parameter { get; set; }

        public string WorkingDirectory { get; set; }

        public bool RunAsAdmin { get; set; }

        public bool Silent { get; set; }

        public CustomCommand Copy()
        {
            var copy = (CustomCommand)MemberwiseClone();
            copy.PropertyChanged = null;
            return copy;
        }
    }

    /// <summary>
    /// Shows a short message from the notification area.
    /// </summary>
    internal interface IShowNotification
    {
        void ShowNotification(string title, string message, NotificationIconType icon);
    }

    /// <summary>The icon beside a notification; the values are those of WinForms' ToolTipIcon.</summary>
    internal enum NotificationIconType
    {
        None,
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// A command item as the options pages list it.
    /// </summary>
    public class CommandItemOptionViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Title { get; set; }

        public IIcon Icon { get; set; }

        public ICommandItem Item { get; set; }
    }
}

namespace Zenmevel.Core.Commands.Builtin
{
}
