/*
 * Dialog that hosts ChangeSourceViewModel for one column slot. Its list gets keyboard focus on
 * open, and the dialog closes on a double-click.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using SituationBoard.Stores;
using SituationBoard.ViewModels;

namespace SituationBoard.Views
{
    /// <summary>
    /// Interaction logic for ChangeSourceWindow.xaml
    /// </summary>
    public partial class ChangeSourceWindow : Window
    {
        private ChangeSourceViewModel _changeSourceViewModel;

        public ChangeSourceWindow(BoxStore boxstore, int selectedBox, int columnBox, SituationBoardColumnViewModel stuationBoardColumnViewModel)
        {
            InitializeComponent();
            _changeSourceViewModel = new ChangeSourceViewModel(boxstore, selectedBox, columnBox, stuationBoardColumnViewModel);
            DataContext = _changeSourceViewModel;
            LV.Focus();
            Closing += Closer;
        }
        /// <summary>
        /// Closing is the only thing a double-click does here; the window does nothing else with
        /// the choice.
        /// </summary>
        private void ListView_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e) 
        {
            Close();
        }

        /// <summary>
        /// Hands activation and keyboard focus back to the main window as the dialog closes.
        /// </summary>
        private void Closer(object sender, CancelEventArgs c)
        {
            Application.Current.MainWindow.Activate();
            Keyboard.Focus(Application.Current.MainWindow);
        }
    }
}
