/*
 * Main board window: sizes itself to fit and moves into view, then on close asks whether to save
 * unsaved layout changes.
 */
using SituationBoard.Data;
using SituationBoard.Stores;
using System.ComponentModel;
using System.Windows;

namespace SituationBoard
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            HelperStore.SizeWindowToFit(this);
            HelperStore.MoveIntoView(this);
            Closing += Closer;
        }

        /// <summary>
        /// Yes saves the layout and closes, No closes without saving, and Cancel keeps the window
        /// open. No prompt appears if the layout is unchanged.
        /// </summary>
        private void Closer(object sender, CancelEventArgs c)
        {
            if (LayoutData.CurrentLayoutChanged)
            {
                var result = MessageBox.Show(this, "Layout changes have not been saved. Do you wish to save the layout before exiting?", App.MessageBoxTitle,
                    MessageBoxButton.YesNoCancel, MessageBoxImage.Warning, MessageBoxResult.Yes);
                if (result == MessageBoxResult.Yes)
                {
                    LayoutData.SaveLayout(true, null);
                }
                if (result == MessageBoxResult.Cancel)
                {
                    c.Cancel = true;
                }
            }
        }
    }
}
