/*
 * View model for picking which box a board column shows. It lists every box in the store and
 * writes the chosen box's ID into the column's first or second slot.
 */
using SituationBoard.Models;
using SituationBoard.Stores;
using System.Collections.ObjectModel;

namespace SituationBoard.ViewModels
{
    public class ChangeSourceViewModel: ViewModelBase
    {
        private BoxStore BoxStore;
        private Box _selectedBox;
        private SituationBoardColumnViewModel _situationBoardColumnViewModel;
        private int _columnBox;

        /// <summary>
        /// Setting a box writes its BoxID to Box1 when _columnBox is 0, and to Box2 for any other
        /// value. The constructor sets the backing field directly, so opening the picker never
        /// changes the column.
        /// </summary>
        public Box SelectedBox
        {
            get { return _selectedBox; }
            set
            {
                _selectedBox = value;
                if (_columnBox == 0)
                {
                    _situationBoardColumnViewModel.Box1 = value.BoxID;
                }
                else
                {
                    _situationBoardColumnViewModel.Box2 = value.BoxID;
                }
            }
        }
        
        public ObservableCollection<Box> Boxes { get; }
        public ChangeSourceViewModel(BoxStore boxStore, int selectedBox, int columnBox, SituationBoardColumnViewModel stuationBoardColumnViewModel)
        {
            BoxStore = boxStore;
            // selectedBox is an index into BoxCollection and must be in range.
            _selectedBox = BoxStore.BoxCollection[selectedBox];
            Boxes = BoxStore.BoxCollection;
            _situationBoardColumnViewModel = stuationBoardColumnViewModel;
            _columnBox = columnBox;
        }
    }
}
