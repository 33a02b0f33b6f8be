/*
 * Window for typing into one box, bound to that box's view model. Losing focus in the text box
 * runs the view model's TextBoxLostFocus command. Closing clears HelperStore.CintTypeWindow and
 * returns focus to the main window.
 */
using SituationBoard.Stores;
using SituationBoard.ViewModels;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace SituationBoard.Views
{
    /// <summary>
    /// Interaction logic for TypeWindow.xaml
    /// </summary>
    public partial class TypeWindow : Window
    {
        private SituationBoardBoxViewModel _situationBoardBoxViewModel;

        public TypeWindow(SituationBoardBoxViewModel situationBoardBoxViewModel)
        {
            // DataContext is set before InitializeComponent so bindings resolve on load.
            _situationBoardBoxViewModel = situationBoardBoxViewModel;
            DataContext = _situationBoardBoxViewModel;
            InitializeComponent();
            Closing += OnClosing;
            HelperStore.MoveIntoView(this);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The command is executed with a null parameter.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            _situationBoardBoxViewModel.TextBoxLostFocus.Execute(null);
        }

        /// <summary>
        /// Clearing HelperStore.CintTypeWindow means HelperStore no longer holds this window after
        /// it closes.
        /// </summary>
        private void OnClosing(object? sender, CancelEventArgs c)
        {
            HelperStore.CintTypeWindow = null;
            Application.Current.MainWindow.Activate();
            Keyboard.Focus(Application.Current.MainWindow);
        }
    }
}
