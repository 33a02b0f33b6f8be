using SituationBoard.Data;
using SituationBoard.Stores;
using SituationBoard.Views;
using System.Windows;

namespace SituationBoard.Commands
{
    public class ChangeBox : CommandBase
    {
        private readonly ViewModels.SituationBoardColumnViewModel owningColumn;
        private readonly BoxStore boxStore;

        public ChangeBox(ViewModels.SituationBoardColumnViewModel situationBoardColumnViewModel, BoxStore boxstore)
        {
            owningColumn = situationBoardColumnViewModel;
            boxStore = boxstore;
            
        }
        /// <summary>
        /// The parameter must be a boxed int: 1 edits Box2, the bottom box, and any other value
        /// edits Box1. Null or a non-int throws.
        /// </summary>
        public override void Execute(object? parameter)
        {
            int whichBox;
            int passingIndex = owningColumn.Box1;

            whichBox = (int)parameter!;  
            // eh, in retrospect 9 on a column with 20 boxes is pretty terrible setup, ok for 3-10 but prepaer to iterate.
            if (whichBox == 1)  // 1 for bottom, 0 for top
            {
               
                // Box2 at 10 or above is refused, matching the ten boxes a Subject creates.
                // Returning here skips the dialog and leaves the layout unmarked.
                if(owningColumn.Box2 is not null and <10)  //can pass null column 2 bottom value.  we already checked visibility in binding, but just to verify double nullability carry through in tedious writing
                {
                    passingIndex = (int)owningColumn.Box2;               
                }
                else { return; }  //out of bounds check and exit. 
            }

            ChangeSourceWindow changeSource = new(boxStore, passingIndex, whichBox, owningColumn) {
                ShowInTaskbar = false, Owner = Application.Current.MainWindow };
            changeSource.ShowDialog();

            // Set after the modal dialog closes, whatever the user did in it.
            LayoutData.CurrentLayoutChanged = true;  //to trigger a save prompt on app exit
        }

    }
}
