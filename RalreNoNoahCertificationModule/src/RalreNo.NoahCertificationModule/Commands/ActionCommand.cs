/*
 * Wraps a delegate as an ICommand for WPF bindings. With no canExecute the command is always
 * enabled, and re-evaluation is driven by CommandManager.RequerySuggested instead of being raised
 * by the command itself.
 */
using System;
using System.Windows.Input;

namespace RalreNo.NoahCertificationModule.Commands
{
    public class ActionCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public ActionCommand(Action execute)
            : this(execute, null)
        {
        }

        public ActionCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            // CommandManager holds RequerySuggested handlers by weak reference, so a subscriber
            // has to keep its own reference to its handler.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute?.Invoke() ?? true;
        }

        /// <summary>
        /// Both Execute and CanExecute ignore the command parameter.
        /// </summary>
        public void Execute(object parameter)
        {
            _execute();
        }
    }
}
