/*
 * Base for command view models: subclasses give the title and the action, the base holds the icon,
 * and CanExecute returns true unless a subclass overrides it.
 */
namespace Zenmevel.Core.Commands
{
    using System.Threading.Tasks;
    using Zenmevel.Views.Icons;

    internal abstract class CommandViewModelBase : ICommandViewModel
    {
        private readonly PackIconKind icon;

        protected CommandViewModelBase(PackIconKind icon)
        {
            this.icon = icon;
        }

        public abstract string Title { get; }

        /// <summary>
        /// The size argument is ignored; the result is an already completed task wrapping a new
        /// PackIcon for the stored kind.
        /// </summary>
        public Task<IIcon> LoadIcon(int size)
        {
            return Task.FromResult<IIcon>(new PackIcon(this.icon));
        }

        public abstract Task Execute();

        public virtual bool CanExecute()
        {
            return true;
        }
    }
}
