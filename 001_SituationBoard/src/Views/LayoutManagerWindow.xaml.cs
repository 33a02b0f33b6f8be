/*
 * Window for managing saved layouts over the columns store. Enter commits a rename, and closing
 * returns focus to the main window.
 */
using SituationBoard.Data;
using SituationBoard.ViewModels;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using SituationBoard.Stores;
#nullable enable
namespace SituationBoard.Views
{
    /// <summary>
    /// Interaction logic for LayoutManagerWindow.xaml
    /// </summary>
    public partial class LayoutManagerWindow : Window
    {
        private readonly LayoutManagerViewModel _layoutManagerViewModel;

        public LayoutManagerWindow(ColumnsStore columnsStore)
        {
            // The view model is assigned as DataContext before InitializeComponent, so bindings
            // find it as soon as the XAML loads.
            _layoutManagerViewModel = new LayoutManagerViewModel(this, columnsStore);
            DataContext = _layoutManagerViewModel;
            InitializeComponent();
            HelperStore.MoveIntoView(this);
            Closing += Closer;
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Enter renames only while rename mode is toggled on; at other times the key is ignored
        /// here.
        /// </summary>
        public void RenameLayoutKeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && _layoutManagerViewModel.RenameToggled)
            {
                _layoutManagerViewModel.RenameLayout();
            }
        }

        /// <summary>
        /// Hands activation and keyboard focus back to the main window as this window closes.
        /// </summary>
        private void Closer(object? sender, CancelEventArgs c)
        {
            Application.Current.MainWindow.Activate();
            Keyboard.Focus(Application.Current.MainWindow);
        }
    }
}
