/*
 * Code-behind for the column list user control, which does nothing beyond calling
 * InitializeComponent to load its XAML.
 */
using SituationBoard.ViewModels;
using System.Windows.Controls;

namespace SituationBoard.Components
{
    /// <summary>
    /// Interaction logic for SituationBoardColumnList.xaml
    /// </summary>
    public partial class SituationBoardColumnList : UserControl
    {
        public SituationBoardColumnList()
        {
            InitializeComponent();
        }
    }
}
