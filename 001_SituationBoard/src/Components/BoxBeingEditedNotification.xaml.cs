/*
 * Code-behind for a user control that adds no logic beyond loading its XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace SituationBoard.Components
{
    /// <summary>
    /// Interaction logic for BoxBeingEditedNotification.xaml
    /// </summary>
    public partial class BoxBeingEditedNotification : UserControl
    {
        public BoxBeingEditedNotification()
        {
            InitializeComponent();
        }
    }
}
