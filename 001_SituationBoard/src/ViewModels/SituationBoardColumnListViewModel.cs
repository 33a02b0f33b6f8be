/*
 * Exposes ColumnsStore's column view models to the column list and decides whether the add-column
 * button shows. The button's visibility is re-raised when the store reports a layout change, when
 * the column collection changes and when SituationBoardViewModel toggles layout editing.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using SituationBoard.Commands;
using SituationBoard.Stores;

namespace SituationBoard.ViewModels
{
    public class SituationBoardColumnListViewModel : ViewModelBase
    {
        private ColumnsStore _columnsStore;
        private SituationBoardViewModel _situationBoardViewModel;

        public ICommand AddColumnButtonCommand { get; }
        /// <summary>
        /// Shown only while editing is enabled and fewer than 5 columns are visible, so a fifth
        /// visible column hides it.
        /// </summary>
        public bool AddColumnButtonVisible
        {
            get
            {
                if (
                    _situationBoardViewModel.IsEditEnabled &&
                    _columnsStore.CheckVisibleColumns() < 5
                    )
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the store's own collection instance, so columns changed through the store appear
        /// here without any copying.
        /// </summary>
        public ObservableCollection<SituationBoardColumnViewModel> SituationBoardColumnViewModels => _columnsStore.ColumnViewModels;

        public SituationBoardColumnListViewModel(ColumnsStore columnsStore, SituationBoardViewModel situationBoardViewModel)
        {
            _columnsStore = columnsStore;
            _situationBoardViewModel = situationBoardViewModel;
            _situationBoardViewModel.LayoutEditToggled += LayoutEditToggled;

            AddColumnButtonCommand = new RelayCommand(o => AddColumn(), null);
            _columnsStore.ColumnLayoutChanged += _columnsStore_ColumnLayoutChanged;
            SituationBoardColumnViewModels.CollectionChanged += SituationBoardColumnViewModels_CollectionChanged;
        }

        private void _columnsStore_ColumnLayoutChanged()
        {
            OnPropertyChanged(nameof(SituationBoardColumnViewModels));
            OnPropertyChanged(nameof(AddColumnButtonVisible));
        }

        private void SituationBoardColumnViewModels_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("AddColumnButtonVisible");
        }

        private void LayoutEditToggled()
        {
            OnPropertyChanged(nameof(AddColumnButtonVisible));
        }

        /// <summary>
        /// After sorting, the count of visible columns is used as the index of the column to show.
        /// When the sort puts visible columns first, that is the first hidden column; with 3
        /// visible, column 3 becomes visible. The layout is then flagged as changed in LayoutData.
        /// </summary>
        private void AddColumn()
        {
            _columnsStore.SortColumnsByVisible();
            int index = _columnsStore.CheckVisibleColumns();
            SituationBoardColumnViewModels[index].ColVisible = 1;
            OnPropertyChanged(nameof(AddColumnButtonVisible));
            Data.LayoutData.CurrentLayoutChanged = true;
        }
    }
}
