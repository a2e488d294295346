/*
 * Turns configured command items into runnable view models and search results.
 * CommandViewModelFactory holds the built-in handlers keyed by type. Its CreateViewModelDispatcher
 * method binds a CommandContext into a CommandViewModelDispatcher, which sends built-in items to
 * those handlers and custom items to CustomCommandViewModel. CommandSearchProvider asks that
 * dispatcher for one view model per matched keyword item. It wraps each result in a
 * CommandSearchItem with a history key and an auto-completion keyword.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmevel.Core.FileSearchWindow;
using Zenmevel.Core.History;
using Zenmevel.Core.HookedWindows;
using Zenmevel.Core.OptionsWindow;
using Zenmevel.Core.Search;
using Zenmevel.Core.Services;
using Zenmevel.FileAppPlugin;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Commands
{
    /// <summary>
    /// Holds the state handed to command handlers and custom command view models. Every member is a
    /// settable property, so callers fill in what applies and leave the rest null.
    /// </summary>
    internal sealed class CommandContext
    {
        public CommandEnvironment Environment { get; set; }

        public IOpenFolder OpenFolder { get; set; }

        public IOpenFolderAndSelectFile OpenFolderAndSelectFile { get; set; }

        public IAsyncInitializer ForegroundWindow { get; set; }

        public WindowTitleProvider WindowSwitcher { get; set; }

        public ISelectedFileSet SelectedFiles { get; set; }

        /// <summary>A command takes the selected files when there are several, or when no window switcher names one.</summary>
        public bool UsesSelectedFiles => SelectedFiles != null && (SelectedFiles.Count > 1 || WindowSwitcher == null);

        public Action<IReadOnlyCollection<string>> FileSelectionCallback { get; set; }

        public IOpenFile OpenFile { get; set; }

        public string Keyword { get; set; }

        public string Parameters { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy: the clone can take its own property values, but
        /// the objects those properties point to, such as SelectedFiles or the callback, stay
        /// shared with the original.
        /// </summary>
        public CommandContext Clone()
        {
            return (CommandContext)MemberwiseClone();
        }
    }

    internal class CommandViewModelFactory : CommandCatalog
    {
        private readonly Dictionary<BuiltinCommandType, IBuiltinCommandHandler> handlers;

        public CommandViewModelFactory(IEnumerable<IBuiltinCommandHandler> commandHandlers)
        {
            handlers = commandHandlers.ToDictionary(_ => _.Type, _ => _);
        }

        public ICommandViewModel CreateViewModel(CommandContext context, BuiltinCommandType type, string parameters)
        {
            // A type with no registered handler gives null instead of an exception, and
            // CommandSearchProvider then leaves that item out of its results.
            if (!handlers.TryGetValue(type, out IBuiltinCommandHandler handler))
            {
                return null;
            }

            return handler.CreateViewModel(context, parameters);
        }

        /// <summary>
        /// Builds the row shown in the options list. When copy is set, the row edits a copy and
        /// leaves the original item unchanged. A built-in command without a handler, or an item of
        /// any other type, ends at the ArgumentException at the bottom.
        /// </summary>
        public override CommandItemOptionViewModel CreateOptionViewModel(ICommandItem item, bool copy)
        {
            switch (item)
            {
                case BuiltinCommand builtinCommand:
                    {
                        if (handlers.TryGetValue(builtinCommand.Type, out var handler))
                        {
                            return new CommandItemOptionViewModel
                            {
                                Title = handler.DisplayName,
                                Icon = new PackIcon(handler.Icon),
                                Item = copy ? builtinCommand.Copy() : builtinCommand
                            };
                        }
                        break;
                    }
                case CustomCommand customCommand:
                    {
                        var customCommandCopy = (CustomCommand)(copy ? customCommand.Copy() : customCommand);
                        var viewModel = new CommandItemOptionViewModel
                        {
                            Title = customCommandCopy.Title,
                            Icon = new PackIcon(PackIconKind.RunCommand),
                            Item = customCommandCopy
                        };
                        // Keeps the row title in step with later renames of the custom command.
                        // The handler is not removed here, so the copy keeps the view model
                        // reachable for as long as the copy lives.
                        customCommandCopy.PropertyChanged += (_, e) =>
                        {
                            if (e.PropertyName == nameof(CustomCommand.Title))
                            {
                                viewModel.Title = customCommandCopy.Title;
                            }
                        };

                        return viewModel;
                    }
                default:
                    break;
            }

            throw new ArgumentException();
        }

        /// <summary>
        /// The lambdas capture the context object itself, not a snapshot, so later changes to its
        /// properties are seen by every later call. The second argument, named keyword, is passed
        /// on as the command's parameters.
        /// </summary>
        public override CommandViewModelDispatcher CreateViewModelDispatcher(CommandContext context)
        {
            return new CommandViewModelDispatcher(
                (type, keyword) => CreateViewModel(context, type, keyword),
                (command, keyword) => new CustomCommandViewModel(command, keyword, context.Environment, context.WindowSwitcher));
        }
    }

    /// <summary>
    /// Search result for a command. It carries the view model to run, the history key returned by
    /// GetHistoryKey, and the keyword offered for auto-completion, which also serves as Key.
    /// </summary>
    internal class CommandSearchItem : SearchItemBase, IKeyedSearchItem, IKeywordAutoCompletion
    {
        private HistoryKey historyKey;
        private readonly string autoCompletionKeyword;

        public ICommandViewModel ViewModel { get; set; }

        public CommandSearchItem(ICommandViewModel viewModel, HistoryKey key, string keyword)
        {
            ViewModel = viewModel;
            historyKey = key;
            autoCompletionKeyword = keyword;
        }

        public string HistoryKeyword
        {
            get
            {
                return historyKey.UsedKeyword;
            }
        }

        public string AutoCompletionKeyword
        {
            get
            {
                return autoCompletionKeyword;
            }
        }

        public string Key => autoCompletionKeyword;

        public override HistoryKey GetHistoryKey()
        {
            return historyKey;
        }
    }

    internal class CommandSearchProvider : KeywordSearchProvider
    {
        private CommandViewModelDispatcher dispatcher;

        /// <summary>
        /// ToList copies the command list once at construction, so this instance does not search
        /// commands added to the settings afterwards.
        /// </summary>
        public CommandSearchProvider(CommandListSettings settings, CommandViewModelDispatcher commandDispatcher) : base(settings.Commands.Cast<IKeywordItem>().ToList())
        {
            dispatcher = commandDispatcher;
        }
        
        protected override ISearchItem CreateKeywordItem(IKeywordItem keywordItem, string usedKeyword, string parameters)
        {
            var item = (ICommandItem)keywordItem;
            // A null view model, as with a built-in type that has no handler, means the item
            // yields no search result.
            ICommandViewModel viewModel = dispatcher.Create(item, parameters);
            if (viewModel == null)
            {
                return null;
            }

            var historyKey = new HistoryKey
            {
                UsedKeyword = usedKeyword,
                UsedParameters = parameters
            };

            // When a custom command's parameter contains the query placeholder, a non-empty
            // keyword gets a trailing hyphen, so keyword "g" becomes "g-" for auto-completion and
            // Key. Built-in commands keep their keyword as it is.
            string comparableKeyword = item.Keyword;

            switch (keywordItem)
            {
                case BuiltinCommand builtinCommand:
                    historyKey.Type = "builtin_command";
                    historyKey.Id = builtinCommand.Type.ToString();
                    break;
                case CustomCommand customCommand:
                    historyKey.Type = "custom_command";
                    // The id joins path and parameter with a hyphen: path "app.exe" and parameter
                    // "/x" give "app.exe-/x".
                    historyKey.Id = $"{customCommand.Path}-{customCommand.Parameter}";
                    if (!string.IsNullOrEmpty(comparableKeyword) && customCommand.Parameter.Contains(PlaceholderTokens.Query))
                    {
                        comparableKeyword += "-";
                    }
                    
                    break;
            }

            return new CommandSearchItem(viewModel, historyKey, comparableKeyword);
        }
    }

    /// <summary>
    /// Holds the two factories supplied by CommandViewModelFactory. Create picks a factory by the
    /// item's runtime type, and an item that is neither built-in nor custom gives null.
    /// </summary>
    internal class CommandViewModelDispatcher
    {
        private Func<BuiltinCommandType, string, ICommandViewModel> builtinFactory;
        private Func<CustomCommand, string, ICommandViewModel> customFactory;

        public CommandViewModelDispatcher(Func<BuiltinCommandType, string, ICommandViewModel> builtin, Func<CustomCommand, string, ICommandViewModel> custom)
        {
            builtinFactory = builtin;
            customFactory = custom;
        }

        public ICommandViewModel CreateBuiltin(BuiltinCommandType type, string parameters)
        {
            return builtinFactory(type, parameters);
        }

        public ICommandViewModel Create(ICommandItem item, string parameters)
        {
            switch (item)
            {
                case BuiltinCommand builtinCommand:
                    return CreateBuiltin(builtinCommand.Type, parameters);
                case CustomCommand customCommand:
                    return customFactory(customCommand, parameters);
                default:
                    return null;
            }
        }
    }
}
