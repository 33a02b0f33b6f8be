/*
 * Code-behind for a box control whose text box, on losing focus, runs the TextBoxLostFocus command
 * of its SituationBoardBoxViewModel data context with a null parameter.
 */
using SituationBoard.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace SituationBoard.Components
{
    /// <summary>
    /// Interaction logic for SituationBoardBox.xaml
    /// </summary>
    public partial class SituationBoardBox : UserControl
    {
        public SituationBoardBox()
        {
            InitializeComponent();
           
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ((SituationBoardBoxViewModel)DataContext).TextBoxLostFocus.Execute(null);
        }

    }
}
