using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Zenmevel.Common;
using Zenmevel.Core.Search;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.ViewModels
{
    /// <summary>One row of a search mode's results, as the search bar shows and runs it.</summary>
    public interface ISearchItemViewModel
    {
        ISearchItem SearchItem { get; }
        string Title { get; }
        string Subtitle { get; }
        string PrimaryVerb { get; }
        IReadOnlyList<ISearchItemInlineAction> InlineActions { get; }
        LazyNotifyTask<IIcon> Icon { get; }
        uint PreferredHotkey { get; }
        uint Hotkey { get; set; }
        bool IsSelectable { get; }
        bool SuggestShowExtraInfo { get; set; }

        bool CanExecute();
        Task Execute();
        object GetExtraExecutionMode();
        Task<ISearchModeCommand> Select();
        object GetPreviewViewModel();
        object GetExtraInfoViewModel();
    }

    interface ISearchItemViewModelFactory
    {
        ISearchItemViewModel CreateViewModel(Zenmevel.Core.Search.ISearchItem item);
    }

    public abstract class SearchItemViewModelBase : ISearchItemViewModel, INotifyPropertyChanged
    {
        protected static readonly IReadOnlyList<ISearchItemInlineAction> EmptyInlineActions = Array.Empty<ISearchItemInlineAction>();

        private readonly ISearchItem searchItem;
        private readonly bool loadIconNow;
        private LazyNotifyTask<IIcon> icon;

        /// <param name="loadIconNow">true starts loading the icon as soon as Icon is read; otherwise it loads when a view first reads its Result.
        /// Either way the derived row is constructed before LoadIcon runs.</param>
        protected SearchItemViewModelBase(ISearchItem searchItem, bool loadIconNow)
        {
            this.searchItem = searchItem;
            this.loadIconNow = loadIconNow;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ISearchItem SearchItem => searchItem;

        public abstract string Title { get; }

        public virtual string Subtitle => null;

        public virtual string PrimaryVerb => null;

        public virtual IReadOnlyList<ISearchItemInlineAction> InlineActions => EmptyInlineActions;

        public LazyNotifyTask<IIcon> Icon => icon ??= loadIconNow ? new LazyNotifyTask<IIcon>(LoadIcon()) : new LazyNotifyTask<IIcon>(LoadIcon);

        public uint PreferredHotkey => searchItem?.PreferredHotkey ?? 0;

        public uint Hotkey { get; set; }

        public bool IsSelectable { get; protected set; } = true;

        public bool SuggestShowExtraInfo { get; set; }

        public virtual bool CanExecute() => true;

        public abstract Task Execute();

        public virtual object GetExtraExecutionMode() => null;

        public virtual Task<ISearchModeCommand> Select() => Task.FromResult<ISearchModeCommand>(null);

        public virtual object GetPreviewViewModel() => null;

        public virtual object GetExtraInfoViewModel() => null;

        protected virtual Task<IIcon> LoadIcon() => Task.FromResult<IIcon>(null);

        protected static string ResolvePrimaryVerb(LocKey key) => Loc.Get(key);

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>A row whose icon is drawn at a size the view picks.</summary>
    public abstract class DynamicIconSizeSearchItemViewModelBase : SearchItemViewModelBase
    {
        protected DynamicIconSizeSearchItemViewModelBase(ISearchItem searchItem) : base(searchItem, false)
        {
        }

        public int IconSize { get; set; } = 32;
    }

    /// <summary>A group heading between result rows; it can't be selected or run.</summary>
    public class GroupTitleSearchItemViewModel : SearchItemViewModelBase
    {
        private readonly TitledSearchItem item;

        internal GroupTitleSearchItemViewModel(TitledSearchItem item) : base(item, false)
        {
            this.item = item;
            IsSelectable = false;
        }

        public override string Title => item.Title;

        public override bool CanExecute() => false;

        public override Task Execute() => Task.CompletedTask;
    }

    /// <summary>The preview pane of a file row.</summary>
    public class FilePreviewViewModel
    {
        /// <param name="classicPreview">true shows the program's own preview instead of the shell's preview handler.</param>
        public FilePreviewViewModel(string filePath, bool classicPreview)
        {
            FilePath = filePath;
            IsClassicPreview = classicPreview;
        }

        public string FilePath { get; }

        public bool IsClassicPreview { get; }
    }

    /// <summary>A file handed to the shell preview worker; its State is set as the handler loads.</summary>
    public class ShellPreviewItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Path { get; set; }

        public long Generation { get; set; }

        public PreviewHandlerRegistration Registration { get; set; }

        public ShellPreviewState State { get; set; }
    }
}
