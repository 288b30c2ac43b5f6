/*
 * A base WPF command for asynchronous work that cannot be started again while it runs. Execute
 * sets IsRunning, awaits the subclass's RunCommandAsync, then in a finally clears IsRunning and
 * asks CommandManager to re-query CanExecute, so bound controls update. CanExecuteChanged forwards
 * to RequerySuggested.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows.Input;

namespace CameraAssistantExtension.Metadata
{
   internal abstract class LongRunningCommand<T> : ICommand, INotifyPropertyChanged
   {
      private bool isRunning;

      public event PropertyChangedEventHandler PropertyChanged = delegate { };
      public event EventHandler CanExecuteChanged
      {
         add => CommandManager.RequerySuggested += value;
         remove => CommandManager.RequerySuggested -= value;
      }

      public abstract Task RunCommandAsync(T parameter);

      public bool IsRunning
      {
         get => isRunning;
         set
         {
            isRunning = value;
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(IsRunning)));
         }
      }

      public virtual bool CanExecute(object parameter)
      {
         // Returns false when the parameter is null or of another type, or while a run is in
         // progress.
         if (parameter is T && !isRunning)
         {
            return true;
         }

         return false;
      }

      [SuppressMessage("Telvonex.Analyzers", "AX1005:Do not return void from async methods", Justification = "No other solution is known")]
      public async void Execute(object parameter)
      {
         IsRunning = true;

         try
         {
            await RunCommandAsync((T)parameter);
         }
         finally
         {
            IsRunning = false;
            CommandManager.InvalidateRequerySuggested();
         }
      }
   }
}
