/*
 * User control for the board; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using SituationBoard.Data;

namespace SituationBoard.Views
{
    public partial class SituationBoardView : UserControl
    {
        public SituationBoardView()
        {
            InitializeComponent();
        }
    }
}
