using Autofac;

namespace Zenmevel.Core.OptionsWindow
{
    public interface IOptionsWindowPresenter
    {
        /// <summary>Opens the options window, or brings the open one to the front, and returns its view model.</summary>
        OptionsWindowViewModel ShowOptionsWindow(bool showAboutPage, bool showFirstPage);
    }

    /// <summary>Makes the options window's view (Main/Options/OptionsWindowViewFactory).</summary>
    public interface IOptionsWindowViewFactory
    {
        void ShowWindowFor(OptionsWindowViewModel viewModel);
    }

    /// <summary>
    /// Keeps one options window at a time. Each window gets its own lifetime scope, so its pages
    /// are made afresh from the current settings and dropped when the window closes.
    /// </summary>
    internal class OptionsWindowPresenter : IOptionsWindowPresenter
    {
        private readonly ILifetimeScope _scope;
        private readonly IOptionsWindowViewFactory _viewFactory;
        private OptionsWindowViewModel _current;

        public OptionsWindowPresenter(ILifetimeScope scope, IOptionsWindowViewFactory viewFactory)
        {
            _scope = scope;
            _viewFactory = viewFactory;
        }

        public OptionsWindowViewModel ShowOptionsWindow(bool showAboutPage, bool showFirstPage)
        {
            if (_current != null)
            {
                if (showFirstPage && _current.Pages.Count > 0)
                    _current.SelectedPage = _current.Pages[0];
                _current.Activate();
            }
            else
            {
                var windowScope = _scope.BeginLifetimeScope();
                var viewModel = windowScope.Resolve<OptionsWindowViewModel>();
                viewModel.Closed += () =>
                {
                    if (_current == viewModel) _current = null;
                    windowScope.Dispose();
                };
                _current = viewModel;
                _viewFactory.ShowWindowFor(viewModel);
            }

            if (showAboutPage)
                _current.Navigate(typeof(AboutOptionsViewModel), null);
            return _current;
        }
    }
}
