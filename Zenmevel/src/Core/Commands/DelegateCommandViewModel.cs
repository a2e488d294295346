/*
 * Command view model whose title and action are fixed at construction, so a command can be built
 * from a lambda without writing a subclass.
 */
namespace Zenmevel.Core.Commands
{
    using System;
    using System.Threading.Tasks;
    using Zenmevel.Views.Icons;

    internal class DelegateCommandViewModel : CommandViewModelBase
    {
        private readonly Func<Task> onExecute;

        private readonly string title;

        public DelegateCommandViewModel(
            string text,
            PackIconKind icon,
            Func<Task> onExecute)
            : base(icon)
        {
            this.title = text;
            this.onExecute = onExecute;
        }

        public override string Title => this.title;

        /// <summary>
        /// Returns the delegate's own task, so callers await the action itself and see any
        /// exception it raises.
        /// </summary>
        public override Task Execute()
        {
            return this.onExecute();
        }
    }
}
