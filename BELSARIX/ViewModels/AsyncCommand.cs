/*
 * Adapts an async delegate to ICommand: always executable, never signals changes, and the
 * non-generic form drops the command parameter.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace BELSARIX.ViewModels
{
    public class AsyncCommand : AsyncCommand<object>
    {
        public AsyncCommand(Func<Task> execute) : base(_ => execute()) { }
    }

    public class AsyncCommand<T> : ICommand
    {
        readonly Func<T, Task> _execute;

        public AsyncCommand(Func<T, Task> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        /// <summary>
        /// A parameter that isn't a T makes the cast throw before the delegate starts.
        /// </summary>
        public async void Execute(object parameter) => await _execute((T)parameter);
    }
}
