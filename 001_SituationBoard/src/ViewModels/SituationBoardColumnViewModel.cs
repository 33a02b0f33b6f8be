/*
 * Wraps one stored layout column for binding: it reads the column from ColumnsStore by index and
 * writes geometry, visibility and box choices straight back into that shared Column object. It
 * always builds exactly two box view models, one for the top slot and one for the bottom slot. The
 * Box1 and Box2 setters push the new box id into those two view models. RowSplit tracks whether
 * the bottom slot is shown. Commands for changing, removing and adding a box are built last, once
 * the stores and box view models exist.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using SituationBoard.Commands;
using SituationBoard.Models;
using SituationBoard.Stores;
using RelayCommand = SituationBoard.Commands.RelayCommand;

namespace SituationBoard.ViewModels;

public class SituationBoardColumnViewModel : ViewModelBase
{
    /// <summary>
    /// Always holds exactly two entries once the constructor finishes, so the Box1, Box2 and AddBox
    /// code can index 0 and 1 without checks.
    /// </summary>
    public ObservableCollection<SituationBoardBoxViewModel> SituationBoardBoxViewModels { get; } = new();

    private SituationBoard.Stores.ColumnsStore _columnsStore;
    private SituationBoard.Stores.BoxStore _boxStore;
    private SituationBoard.Stores.SelectedSubjectStore _selectedSubjectStore;
    private Column _column;

    private bool _rowSplit;

    public ICommand ChangeBoxSourceCommand { get; }
    public ICommand AddBoxCommand { get; }

    public RemoveBox RemoveBoxCommand { get; }

    /// <summary>
    /// ColWidth, ColTop and ColBottom raise no change notice themselves; UpdateColumn raises them
    /// by hand afterwards.
    /// </summary>
    public GridLength ColWidth
    {
        get { return _column.Width; }
        set { _column.Width = value; }
    }

    public GridLength ColTop
    {
        get { return _column.Top; }
        set { _column.Top = value; }
    }

    public GridLength ColBottom
    {
        get { return _column.Bottom; }
        set { _column.Bottom = value; }
    }

    public int ColVisible
    {
        get { return _column.Visible; }
        set
        {
            _column.Visible = value;
            OnPropertyChanged(nameof(ColVisible));
        }
    }

    public bool RowSplit
    {
        get { return _rowSplit; }
        set
        {
            _rowSplit = value;
            OnPropertyChanged(nameof(RowSplit));
        }
    }

    public int Box1
    {
        get { return _column.Box1; }
        set
        {
            _column.Box1 = value;
            // Writes to the shared Column first, then retargets the top box view model.
            SituationBoardBoxViewModels[0].SelectedBoxID = value;
        }
    }

    public int? Box2
    {
        get { return _column.Box2; }
        set
        {
            // Clearing Box2 only hides the bottom row; the bottom box view model keeps its current
            // id.
            if (value == null)
            {
                _column.Box2 = null;
                RowSplit = false;
                return;
            }

            _column.Box2 = value;
            RowSplit = true;
            SituationBoardBoxViewModels[1].SelectedBoxID = value.Value;
        }
    }

    public SituationBoardColumnViewModel(int colID, ColumnsStore colStore, BoxStore boxStore,
        SelectedSubjectStore selectedSubjectStore)
    {
        _columnsStore = colStore;
        _boxStore = boxStore;
        _selectedSubjectStore = selectedSubjectStore;

        // Holds a reference into the store's collection, so every setter below edits the stored
        // layout directly.
        _column = colStore.ColumnCollection[colID];

        SituationBoardBoxViewModels.Add(new(_column.Box1, 0, boxStore, selectedSubjectStore));
        // A stored Box2 above 9 is dropped to null, so the column opens unsplit.
        if (_column.Box2 != null && _column.Box2 > 9)
        {
            _column.Box2 = null;
        }

        if (_column.Box2 != null)
        {
            SituationBoardBoxViewModels.Add(new(_column.Box2.Value, 1, boxStore, selectedSubjectStore));
            RowSplit = true;
        }
        else
        {
            // With no second box, the bottom slot still gets a view model, showing Box1's id. This
            // keeps index 1 valid for a later AddBox.
            SituationBoardBoxViewModels.Add(new(_column.Box1, 1, boxStore, selectedSubjectStore));
        }

        ChangeBoxSourceCommand = new ChangeBox(this, _boxStore);
        RemoveBoxCommand = new RemoveBox(this, _columnsStore);
        AddBoxCommand = new RelayCommand(_ => AddBox());
    }


    public void UpdateColumn(Column newCol)
    {
        ColWidth = newCol.Width;
        ColTop = newCol.Top;
        ColBottom = newCol.Bottom;
        Box1 = newCol.Box1;
        Box2 = newCol.Box2;
        ColVisible = newCol.Visible;
        // Box1 and Box2 send no notices of their own; Box2 only triggers one through RowSplit.
        OnPropertyChanged("ColWidth");
        OnPropertyChanged("ColTop");
        OnPropertyChanged("ColBottom");
    }

    private void AddBox()
    {
        // Adding is a no-op when the bottom row already shows.
        if (RowSplit) return;
        // If a valid Box2 (0 to 9) is still stored, only the row is shown again.
        if (Box2 != null && Box2 < 10)
        {
            RowSplit = true;
            return;
        }

        // Otherwise the bottom slot's current id becomes Box2. For example, with Box2 null and the
        // bottom view model showing Box1's id 3, Box2 becomes 3 before ChangeBoxSourceCommand runs
        // for slot 1.
        _column.Box2 = SituationBoardBoxViewModels[1].SelectedBoxID;
        ChangeBoxSourceCommand.Execute(1);
        RowSplit = true;
    }
}
