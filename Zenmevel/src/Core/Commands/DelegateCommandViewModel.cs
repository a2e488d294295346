namespace Zenmevel.Core.Commands
{
    using System;
    using System.Threading.Tasks;
    using Zenmevel.Views.Icons;

    internal class DelegateCommandViewModel : CommandViewModelBase
    {
        private readonly Func<Task> nex;

        private readonly string ney;

        public DelegateCommandViewModel(
            string text,
            PackIconKind icon,
            Func<Task> onExecute)
            : base(icon)
        {
            this.ney = text;
            this.nex = onExecute;
        }

        public override string Title => this.ney;

        public override Task Execute()
        {
            return this.nex();
        }
    }
}
