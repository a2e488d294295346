using System;
using System.Threading.Tasks;
using Zenmevel.Common;
using Zenmevel.Core.Commands;
using Zenmevel.FileAppPlugin;
using Zenmevel.Views.Icons;
using Zenmevel.Views.Utils;
using Zenmevel.Views.ViewModels;

namespace Zenmevel.Core.Menus.ViewModels
{
    /// <summary>
    /// A menu entry whose icon is loaded at the size the menu asks for: the icon is loaded when the view
    /// first reads it, and again when the menu changes <see cref="IconSize"/>.
    /// </summary>
    internal abstract class DynamicIconSizeMenuItemViewModelBase : PopupMenuItemViewModel
    {
        private static readonly System.ComponentModel.PropertyChangedEventArgs IconChanged = new(nameof(Icon));
        private int iconSize = 16;

        protected DynamicIconSizeMenuItemViewModelBase()
        {
            Icon = new LazyNotifyTask<IIcon>(LoadIcon);
        }

        public int IconSize
        {
            get => iconSize;
            set
            {
                if (iconSize == value)
                {
                    return;
                }

                iconSize = value;
                Icon = new LazyNotifyTask<IIcon>(LoadIcon);
                RaisePropertyChanged(IconChanged);
            }
        }

        protected virtual Task<IIcon> LoadIcon()
        {
            return Task.FromResult<IIcon>(null);
        }
    }

    /// <summary>A folder: opens it when chosen; its submenu lists its folders, then its files when files can be opened.</summary>
    internal class ExpandableFolderMenuItemViewModel : DynamicIconSizeMenuItemViewModelBase
    {
        private readonly IOpenFolder openFolder;

        public ExpandableFolderMenuItemViewModel(string title, string path, IOpenFolder openFolder, IOpenFile openFile)
        {
            Path = Environment.ExpandEnvironmentVariables(path ?? "");
            Title = MenuUtils.Escape(string.IsNullOrEmpty(title) ? Path : title);
            this.openFolder = openFolder;
            Children.Add(new FolderLoadingItemViewModel(this, openFolder, openFile));
        }

        public string Path { get; }

        public override Task Execute()
        {
            return openFolder.OpenFolder(Path);
        }

        protected override async Task<IIcon> LoadIcon()
        {
            var icon = await ImageLoader.Default.GetIconByPath(Path, IconSize, IconSize, ImageLoader.ImageKind.FilesystemImage);
            return new ImageIcon(icon);
        }
    }

    /// <summary>A command in a menu: shows its title and icon and runs it when it can run.</summary>
    internal class CommandMenuItemViewModel : DynamicIconSizeMenuItemViewModelBase
    {
        private readonly ICommandViewModel command;

        public CommandMenuItemViewModel(ICommandViewModel command)
        {
            this.command = command;
            Title = MenuUtils.Escape(command.Title ?? "");
        }

        public override Task Execute()
        {
            return command.CanExecute() ? command.Execute() : Task.CompletedTask;
        }

        protected override Task<IIcon> LoadIcon()
        {
            return command.LoadIcon(IconSize);
        }
    }
}
