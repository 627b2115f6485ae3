/*
 * Wraps delegates as WPF commands. RelayCommand<T> casts the command parameter to T and hands it
 * to the execute delegate and to the optional predicate, and RelayCommand fixes T to object.
 */
using System;
using System.Windows.Input;

namespace Intel.SBA.Common.UI
{
    /// <summary>A command that runs a delegate, enabled as the optional predicate says.</summary>
    public class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action<object> execute)
            : base(execute)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
            : base(execute, canExecute)
        {
        }
    }

    /// <summary>A command whose parameter is of type T.</summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        public RelayCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// The enabled state is requeried whenever WPF's CommandManager suggests it, not on a
        /// signal from this object, because handlers attach to that static event.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate the command is always enabled. Otherwise the parameter is cast to
            // T here and in Execute, and a parameter that cannot be cast makes that cast throw.
            return _canExecute == null || _canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }
}
