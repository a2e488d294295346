/*
 * Create-file and create-folder commands share NewItemCommand, using the typed argument as the new
 * item's name. Both return no command when the context has no Environment delegate to supply the
 * folder. NewItemCommand cleans the name at construction and builds its title there. Execute
 * resolves the folder, creates the item off the calling thread, then asks the optional
 * IOpenFolderAndSelectFile to reveal it.
 */
using System.IO;
using System.Threading.Tasks;
using Zenmevel.Core.Commands.Builtin;
using Zenmevel.FileAppPlugin;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Commands.Implementations
{
    internal class CreateFileCommand : IBuiltinCommandHandler
    {
        public BuiltinCommandType Type => BuiltinCommandType.CreateFile;
        public string DisplayName => Loc.Get(LocKey.Cmd_CreateFile);

        public PackIconKind Icon => PackIconKind.File;

        public ICommandViewModel CreateViewModel(CommandContext activeAppInfo, string arg)
        {
            if (activeAppInfo.Environment == null)
                return null;

            // The first argument selects file (false) or folder (true); arg is the name typed
            // after the command.
            return new NewItemCommand(false, activeAppInfo.Environment, arg, activeAppInfo.OpenFolderAndSelectFile);
        }
    }

    internal class CreateFolderCommand : IBuiltinCommandHandler
    {
        public BuiltinCommandType Type => BuiltinCommandType.CreateFolder;
        public string DisplayName => Loc.Get(LocKey.Cmd_CreateFolder);

        public PackIconKind Icon => PackIconKind.Open;

        public ICommandViewModel CreateViewModel(CommandContext activeAppInfo, string arg)
        {
            if (activeAppInfo.Environment == null)
                return null;
            
            return new NewItemCommand(true, activeAppInfo.Environment, arg, activeAppInfo.OpenFolderAndSelectFile);
        }
    }

    internal class NewItemCommand : CommandViewModelBase
    {
        private readonly CommandEnvironment _getFolder;
        private readonly string _newFileName;
        private readonly IOpenFolderAndSelectFile _openFolderAndSelectFile;
        private readonly bool _isFolder;
        private readonly string _title;

        public NewItemCommand(bool isFolder, CommandEnvironment getFolder, string newFileName, IOpenFolderAndSelectFile openFolderAndSelectFile) : base(
            isFolder ? PackIconKind.FolderStarLines : PackIconKind.FileStar)
        {
            // Null becomes empty and each invalid character becomes an underscore. For example,
            // "a:b?.txt" becomes "a_b_.txt", and "sub\new.txt" becomes "sub_new.txt", so no
            // subfolder can be named.
            _newFileName = RemoveInvalidPathChars(newFileName ?? "");
            _openFolderAndSelectFile = openFolderAndSelectFile;
            _isFolder = isFolder;
            _getFolder = getFolder;

            // An empty name only affects the title text; CanExecute keeps such a command from
            // running.
            var fileName = _newFileName.Length == 0 ? StringResources.GetString(63708) : _newFileName;
            var titleFormatString = _isFolder ? Loc.Get(LocKey.Cmd_CreateFolder_WithName) : Loc.Get(LocKey.Cmd_CreateFile_WithName);
            _title = string.Format(titleFormatString, fileName);
        }

        public override string Title => _title;

        public override async Task Execute()
        {
            var folder = await _getFolder();
            if (!string.IsNullOrEmpty(folder))
            {
                // File system work runs on the thread pool; the result is the created item's full
                // path, or null on failure.
                var fileFullName = await Task.Run(() =>
                {
                    try
                    {
                        var itemFullName = Path.Combine(folder, _newFileName);
                        if (_isFolder)
                        {
                            // CreateDirectory does not fail when the folder already exists, so the
                            // Exists check confirms the result either way.
                            Directory.CreateDirectory(itemFullName);
                            return Directory.Exists(itemFullName) ? itemFullName : null;
                        }

                        // An existing file is not recreated, because File.Create would truncate
                        // it; it is just revealed.
                        if (!File.Exists(itemFullName))
                        {
                            // Disposing the returned stream at once leaves an empty file with no
                            // open handle.
                            using (File.Create(itemFullName))
                            {
                            }
                        }

                        return File.Exists(itemFullName) ? itemFullName : null;
                    }
                    catch (System.Exception)
                    {
                        // ignored
                    }

                    return null;
                });
                // Revealing happens only for an item that now exists and only when a callback was
                // supplied.
                if (fileFullName != null && _openFolderAndSelectFile != null)
                {
                    await _openFolderAndSelectFile.OpenFolderAndSelectFile(fileFullName);
                }
            }
        }

        public override bool CanExecute()
        {
            return !string.IsNullOrEmpty(_newFileName);
        }

        /// <summary>
        /// Replaces characters rather than removing them, so the name keeps its length.
        /// </summary>
        private string RemoveInvalidPathChars(string str)
        {
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                str = str.Replace(c, '_');
            }
            return str;
        }
    }
}
