/*
 * Registers the options window, its presenter and the view models of its top-level pages with
 * Autofac. Each page is added under TopLevelOptionsPageViewModel, so resolving that service as a
 * collection yields every registered page, one instance per lifetime scope.
 */
using Autofac;
using Zenmevel.Core.OptionsWindow;

namespace Zenmevel.Core.Modules
{
    class OptionsPagesModule : Module
    {
        /// <summary>
        /// Autofac keeps registration order when resolving a collection, so the pages come back in
        /// the order listed here, with General first and About last.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            // NonPublicConstructorFinder decides which constructors Autofac may use here; the
            // Appearance and About registrations omit it and so use Autofac's default constructor
            // finder.
            builder.RegisterType<GeneralOptionsViewModel>()
                .As<TopLevelOptionsPageViewModel>()
                .FindConstructorsWith(new NonPublicConstructorFinder())
                .InstancePerLifetimeScope();
            builder.RegisterType<AppearanceOptionsViewModel>()
                .As<TopLevelOptionsPageViewModel>()
                .InstancePerLifetimeScope();
            builder.RegisterType<HotkeyOptionsViewModel>()
                .As<TopLevelOptionsPageViewModel>()
                .FindConstructorsWith(new NonPublicConstructorFinder())
                .InstancePerLifetimeScope();
            builder.RegisterType<FileSearchOptionsViewModel>()
                .As<TopLevelOptionsPageViewModel>()
                .FindConstructorsWith(new NonPublicConstructorFinder())
                .InstancePerLifetimeScope();
            builder.RegisterType<RecommendationOptionsViewModel>()
                .As<TopLevelOptionsPageViewModel>()
                .FindConstructorsWith(new NonPublicConstructorFinder())
                .InstancePerLifetimeScope();
            // AsSelf lets code ask for this page by its concrete type, and within one lifetime
            // scope that returns the same instance that appears in the page collection.
            builder.RegisterType<ActionsOptionsViewModel>()
                .AsSelf()
                .As<TopLevelOptionsPageViewModel>()
                .FindConstructorsWith(new NonPublicConstructorFinder())
                .InstancePerLifetimeScope();
            builder.RegisterType<CommandOptionsViewModel>()
                .AsSelf()
                .As<TopLevelOptionsPageViewModel>()
                .FindConstructorsWith(new NonPublicConstructorFinder())
                .InstancePerLifetimeScope();
            builder.RegisterType<WebSearchOptionsViewModel>()
                .AsSelf()
                .As<TopLevelOptionsPageViewModel>()
                .FindConstructorsWith(new NonPublicConstructorFinder())
                .InstancePerLifetimeScope();
            builder.RegisterType<FavoritesOptionsViewModel>()
                .As<TopLevelOptionsPageViewModel>()
                .FindConstructorsWith(new NonPublicConstructorFinder())
                .InstancePerLifetimeScope();
            builder.RegisterType<IntegrationOptionsViewModel>()
                .As<TopLevelOptionsPageViewModel>()
                .FindConstructorsWith(new NonPublicConstructorFinder())
                .InstancePerLifetimeScope();
            builder.RegisterType<FullTextSearchOptionsViewModel>()
                .As<TopLevelOptionsPageViewModel>()
                .FindConstructorsWith(new NonPublicConstructorFinder())
                .InstancePerLifetimeScope();
            // No lifetime is set, so every resolve builds a new options window view model.
            builder.RegisterType<OptionsWindowViewModel>()
                .FindConstructorsWith(new NonPublicConstructorFinder())
                .AsSelf();
            builder.RegisterType<AboutOptionsViewModel>()
                .As<TopLevelOptionsPageViewModel>()
                .InstancePerLifetimeScope();
            // The presenter is one object for the whole container, unlike the page view models,
            // which get one instance per lifetime scope.
            builder.RegisterType<OptionsWindowPresenter>()
                .As<IOptionsWindowPresenter>()
                .SingleInstance();
        }
    }
}
