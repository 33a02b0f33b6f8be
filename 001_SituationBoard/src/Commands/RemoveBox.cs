/*
 * Removes one of a column's two boxes, chosen by an integer parameter. Removing the second clears
 * it and drops the row split; removing the first moves the second into its place when it is below
 * 10, otherwise hides the column through the columns store. The layout is then flagged as changed.
 */
using SituationBoard.Data;
using SituationBoard.Stores;
using SituationBoard.ViewModels;
using System.Windows;

namespace SituationBoard.Commands
{
    public class RemoveBox : CommandBase
    {
        private readonly SituationBoardColumnViewModel _situationBoardColumnViewModel;
        private readonly ColumnsStore _columnsStore;



        public RemoveBox(SituationBoardColumnViewModel situationBoardColumnViewModel, ColumnsStore columnsStore)
        {
            _situationBoardColumnViewModel = situationBoardColumnViewModel;
            _columnsStore = columnsStore;

        }

        public override void Execute(object parameter)
        {

            // The parameter must be a boxed int: 1 is the second box, 0 the first, and other
            // values change nothing but still flag the layout.
            var inBox = (int)parameter;

            if (inBox == 1) // Remove Box2
            {
                _situationBoardColumnViewModel.Box2 = null;
                _situationBoardColumnViewModel.RowSplit = false;
            }

            if (inBox == 0) // Remove Box1
            {
                // For example, Box2 = 3 gives Box1 = 3 and an empty Box2, while a null Box2 or
                // Box2 = 12 hides the column.
                if (_situationBoardColumnViewModel.Box2 != null && _situationBoardColumnViewModel.Box2 < 10)
                {
                    // Move Box2 Data to Box1 and remove RowSplit
                    _situationBoardColumnViewModel.Box1 = (int)_situationBoardColumnViewModel.Box2;
                    _situationBoardColumnViewModel.Box2 = null;
                    _situationBoardColumnViewModel.RowSplit = false;
                }
                else
                {
                    _columnsStore.HideColumn(_situationBoardColumnViewModel);
                }
            }

            LayoutData.CurrentLayoutChanged = true;
        }

        
    }
}
