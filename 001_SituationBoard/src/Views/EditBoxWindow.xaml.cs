/*
 * Dialog for editing one box through EditBoxViewModel. On close it confirms discarding unsaved
 * changes, ends editing, and notifies box listeners when a save happened.
 */
using SituationBoard.Models;
using SituationBoard.Stores;
using SituationBoard.ViewModels;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
#nullable enable

namespace SituationBoard.Views
{
    /// <summary>
    /// Interaction logic for EditBoxWindow.xaml
    /// </summary>
    public partial class EditBoxWindow : Window
    {
        private readonly EditBoxViewModel _editBoxViewModel;
        private readonly BoxStore _boxstore;

        public EditBoxWindow(Box box, BoxStore boxstore, bool isManager)        
        {
            InitializeComponent();
            _boxstore = boxstore;
            _editBoxViewModel = new EditBoxViewModel(box, this, boxstore, isManager);
            Closing += Closer;
            DataContext = _editBoxViewModel;
        }

        /// <summary>
        /// If changes are unsaved, answering No cancels the close. Otherwise DoneEditing always
        /// runs, and box listeners are notified only when IsSaved is true. Owner must have been set
        /// by the caller, since it is activated here.
        /// </summary>
        private void Closer(object? sender, CancelEventArgs c)
        {
            if (!_editBoxViewModel.IsSaved)
            {
                c.Cancel= MessageBox.Show(this, "Changes have not been saved. Continue without saving?", App.MessageBoxTitle, 
                    MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.Yes) == MessageBoxResult.No ? true : false;
            }
            if (!c.Cancel)
            {
                _editBoxViewModel.DoneEditing();
                if (_editBoxViewModel.IsSaved)
                {
                    _boxstore.NotifyBoxesUpdated();
                }
                Owner.Activate();
                Keyboard.Focus(Application.Current.MainWindow);
            }
        }
    }
}
