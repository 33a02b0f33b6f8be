/*
 * Code-behind for the person selector user control; the code here adds nothing beyond loading the
 * control's XAML through InitializeComponent.
 */
using SituationBoard.Stores;
using SituationBoard.ViewModels;
using System.Windows.Controls;

namespace SituationBoard.Components
{
    /// <summary>
    /// Interaction logic for SituationBoardPersonSelector.xaml
    /// </summary>
    public partial class SituationBoardPersonSelector : UserControl
    {
        public SituationBoardPersonSelector()
        {
            InitializeComponent();
        }
    }
}
