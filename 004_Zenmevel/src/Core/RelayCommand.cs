using System;
using System.Windows.Input;

namespace Zenmevel.Core
{
    /// <summary>An ICommand that runs a delegate; it can always execute.</summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;

        public RelayCommand(Action execute) : this(_ => execute())
        {
        }

        public RelayCommand(Action<object> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute(parameter);
    }
}
