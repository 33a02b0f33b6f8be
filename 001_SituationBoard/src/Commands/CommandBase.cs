/*
 * Base for the app's commands: CanExecute defaults to true, subclasses supply Execute, and
 * OnCanExecuteChanged raises CanExecuteChanged so bound controls query CanExecute again.
 */
using System;
using System.Windows.Input;

namespace SituationBoard.Commands
{
    public abstract class CommandBase : ICommand
    {
        public event EventHandler? CanExecuteChanged;

        public virtual bool CanExecute(object? parameter)
        {
            return true;
        }

        public abstract void Execute(object? parameter);

        protected virtual void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, new EventArgs());
        }
    }
}
