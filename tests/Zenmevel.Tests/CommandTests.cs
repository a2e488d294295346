using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Zenmevel.Core.Commands;
using Zenmevel.Core.Commands.Implementations;
using Zenmevel.Core.Search;
using Zenmevel.Core.Services;
using Zenmevel.FileAppPlugin;

namespace Zenmevel.Tests
{
    public class CommandTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "zm-cmd-" + Guid.NewGuid().ToString("N"));
        private readonly Opener opener = new Opener();

        public CommandTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        private sealed class Opener : IOpenFolder, IOpenFolderAndSelectFile
        {
            public readonly List<string> Opened = new List<string>();

            public Task<bool> OpenFolder(string path)
            {
                Opened.Add(path);
                return Task.FromResult(true);
            }

            public Task<bool> OpenFolderAndSelectFile(string path) => OpenFolder(path);
        }

        private static IBuiltinCommandHandler[] Handlers() => new IBuiltinCommandHandler[]
        {
            new CreateFolderCommand(), new CreateFileCommand(), new UpOneLevelCommand(), new CopyFolderPathCommand(),
            new OpenCommandPromptCommand(), new OpenCommandPromptAsAdminCommand(), new OpenPowerShellCommand(),
            new OpenPowerShellAsAdminCommand(), new ToggleFileExtensionCommand(), new OpenContainingFolderCommand(),
            new CopyPathCommand(), new CopyFileNameCommand(), new CopyActionCommand(), new CutActionCommand()
        };

        private CommandContext Context(string current) => new CommandContext
        {
            Environment = () => Task.FromResult(current),
            OpenFolder = opener,
            OpenFolderAndSelectFile = opener,
            WindowSwitcher = () => Task.FromResult(Path.Combine(current, "x.txt"))
        };

        /// <summary>
        /// A command list holding the given items. Its defaults can't be made under Mono (their
        /// hotkey goes through WPF's KeyInterop, which Mono leaves unimplemented), so the section is
        /// made without its constructor and given its list.
        /// </summary>
        internal static CommandListSettings Commands(params ICommandItem[] items)
        {
            var settings = (CommandListSettings)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(CommandListSettings));
            var type = typeof(Core.Settings.ItemListSetting<ICommandItem>);
            const System.Reflection.BindingFlags Instance = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            type.GetField("<SettingSectionName>k__BackingField", Instance).SetValue(settings, "Commands");
            type.GetField("<Items>k__BackingField", Instance).SetValue(settings, new Core.Settings.DefaultItemsList<ICommandItem, Guid>(items.ToList, i => i.Id, new[] { typeof(BuiltinCommand), typeof(CustomCommand) }, false));
            return settings;
        }

        private static List<ISearchItem> Search(CommandListSettings settings, CommandViewModelDispatcher dispatcher, string text)
        {
            return new CommandSearchProvider(settings, dispatcher).Search(new SearchQuery(text), CancellationToken.None, null).Result;
        }

        [Fact]
        public async Task Keyword_FindsItsCommand_AndTheTypedNameMakesTheFolder()
        {
            var dispatcher = new CommandViewModelFactory(Handlers()).CreateViewModelDispatcher(Context(folder));

            var item = Assert.IsType<Core.Commands.CommandSearchItem>(Assert.Single(Search(Commands(new BuiltinCommand { Type = BuiltinCommandType.CreateFolder, Keyword = "mkdir" }, new BuiltinCommand { Type = BuiltinCommandType.CreateFile, Keyword = "mkfile" }), dispatcher, "mkdir Reports")));
            Assert.Equal("mkdir", item.HistoryKeyword);
            Assert.Equal(BuiltinCommandType.CreateFolder.ToString(), item.GetHistoryKey().Id);
            await item.ViewModel.Execute();

            var made = Path.Combine(folder, "Reports");
            Assert.True(Directory.Exists(made));
            Assert.Equal(new[] { made }, opener.Opened);
        }

        [Fact]
        public async Task CustomCommand_RunsItsProgram_WithTheTypedTextInItsParameters()
        {
            var output = Path.Combine(folder, "out.txt");
            var settings = Commands(new CustomCommand
            {
                Title = "Say",
                Keyword = "say",
                Path = "/bin/sh",
                Parameter = "-c \"echo " + Core.PlaceholderTokens.Query + " in " + Core.PlaceholderTokens.CurrentFolder + " > " + output + "\""
            });
            var dispatcher = new CommandViewModelFactory(Handlers()).CreateViewModelDispatcher(Context(folder));

            var item = (Core.Commands.CommandSearchItem)Assert.Single(Search(settings, dispatcher, "say hello"));
            Assert.Equal("say-", item.Key);
            Assert.Equal("Say", item.ViewModel.Title);
            await item.ViewModel.Execute();

            for (var i = 0; i < 100 && !File.Exists(output); i++)
                Thread.Sleep(50);
            Thread.Sleep(100);
            Assert.Equal("hello in " + folder, File.ReadAllText(output).Trim());
        }

        [Fact]
        public void Dispatcher_CreatesTheViewModelOfEachBuiltinType_FromASearchResult()
        {
            var handlers = Handlers();
            var dispatcher = new CommandViewModelFactory(handlers).CreateViewModelDispatcher(Context(folder));
            foreach (var handler in handlers)
            {
                var viewModel = dispatcher.Create(new BuiltinCommand { Type = handler.Type }, null);
                Assert.NotNull(viewModel);
                if (viewModel is DelegateCommandViewModel)
                    Assert.Equal(handler.DisplayName, viewModel.Title);
            }

            Assert.Null(dispatcher.Create(new BuiltinCommand { Type = BuiltinCommandType.RebuildIndex }, null));
        }

        [Fact]
        public void Handlers_RefuseAContextTheyCannotRun()
        {
            var dispatcher = new CommandViewModelFactory(Handlers()).CreateViewModelDispatcher(new CommandContext());
            // Each handler's own predicate decides, not the base class's "always".
            Assert.Null(dispatcher.CreateBuiltin(BuiltinCommandType.UpOneLevel, null));
            Assert.Null(dispatcher.CreateBuiltin(BuiltinCommandType.OpenContainingFolderAction, null));
            Assert.Null(dispatcher.CreateBuiltin(BuiltinCommandType.CreateFolder, "x"));
            Assert.Null(dispatcher.CreateBuiltin(BuiltinCommandType.CopyPathAction, null));

            var withFolder = new CommandViewModelFactory(Handlers()).CreateViewModelDispatcher(Context(folder));
            Assert.Null(withFolder.CreateBuiltin(BuiltinCommandType.UpOneLevel, "extra"));
        }

        [Fact]
        public async Task UpOneLevel_OpensTheParentFolder()
        {
            var child = Path.Combine(folder, "a", "b");
            var viewModel = new CommandViewModelFactory(Handlers()).CreateViewModelDispatcher(Context(child))
                .CreateBuiltin(BuiltinCommandType.UpOneLevel, null);

            await viewModel.Execute();

            Assert.Equal(new[] { Path.Combine(folder, "a") }, opener.Opened);
        }

        [Fact]
        public async Task NewFile_ReplacesCharactersANameCannotHold_AndNeedsAName()
        {
            var viewModel = new CreateFileCommand().CreateViewModel(Context(folder), "a/b.txt");
            await viewModel.Execute();
            Assert.True(File.Exists(Path.Combine(folder, "a_b.txt")));

            Assert.False(new CreateFolderCommand().CreateViewModel(Context(folder), null).CanExecute());
        }

        [Fact]
        public void PathPartition_SkipsBlanksAndRepeats_AndSplitsMissingPaths()
        {
            var file = Path.Combine(folder, "here.txt");
            File.WriteAllText(file, "");
            var missing = Path.Combine(folder, "gone.txt");

            var result = PathPartitioner.PartitionPaths(new[] { file, " ", missing, file, folder });

            Assert.Equal(new[] { file, folder }, result.Valid);
            Assert.Equal(new[] { missing }, result.Invalid);
            Assert.Empty(PathPartitioner.PartitionPaths(null).Valid);
        }
    }
}
