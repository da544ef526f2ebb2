using System;
using System.Windows.Input;

namespace Agilent.Aria.SQLServerInstallWrapper
{
    /// <summary>
    /// Represents a command that relays its work to delegates.
    /// </summary>
    public class RelayCommand : ICommand
    {
        /// <summary>
        /// m_execute
        /// </summary>
        private readonly Action<object> m_execute;

        /// <summary>
        /// m_canExecute
        /// </summary>
        private readonly Predicate<object> m_canExecute;

        /// <summary>
        /// RelayCommand
        /// </summary>
        /// <param name="execute">execute</param>
        /// <param name="canExecute">canExecute</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this.m_execute = execute;
            this.m_canExecute = canExecute;
        }

        /// <summary>
        /// CanExecuteChanged
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// CanExecute
        /// </summary>
        /// <param name="parameter">parameter</param>
        /// <returns>whether the command may run</returns>
        public bool CanExecute(object parameter)
        {
            return this.m_canExecute(parameter);
        }

        /// <summary>
        /// Execute
        /// </summary>
        /// <param name="parameter">parameter</param>
        public void Execute(object parameter)
        {
            this.m_execute(parameter);
        }
    }
}
