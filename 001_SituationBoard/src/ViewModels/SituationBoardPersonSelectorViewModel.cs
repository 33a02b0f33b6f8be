/*
 * Shows the selected subject's id, name and DOB, and offers next and previous commands that step
 * through AllSubjectsStore. The SelectedSubjectChanged and SelectedSubjectUpdated events both lead
 * to one handler, which refreshes all three display properties. Dispose detaches both handlers.
 */
using System.Windows;
using System.Windows.Input;
using SituationBoard.Commands;
using SituationBoard.Stores;

namespace SituationBoard.ViewModels;

public class SituationBoardPersonSelectorViewModel : ViewModelBase
{
    private readonly AllSubjectsStore _allSubjectsStore = null!;
    private readonly SelectedSubjectStore _selectedSubjectStore = null!;
    public ICommand NextSubject { get; }
    public ICommand PrevSubject { get; }

    /// <summary>
    /// Unlike Name and DOB, this reads Id without a null check on SelectedSubject.
    /// </summary>
    public int SubjectId => _selectedSubjectStore.SelectedSubject.Id;
    /// <summary>
    /// Falls back to "Unknown" when no subject is selected or its name is null.
    /// </summary>
    public string Name => _selectedSubjectStore.SelectedSubject?.Name ?? "Unknown";
    /// <summary>
    /// A null subject or DOB still gives the prefix "DOB: ", because concatenating null adds
    /// nothing.
    /// </summary>
    public string DOB => "DOB: " + _selectedSubjectStore.SelectedSubject?.DOB;

    public SituationBoardPersonSelectorViewModel(SelectedSubjectStore selectedSubjectStore,
        AllSubjectsStore allSubjectsStore)
    {
        _allSubjectsStore = allSubjectsStore;
        _selectedSubjectStore = selectedSubjectStore;

        NextSubject = new NextSubject(allSubjectsStore, selectedSubjectStore);
        PrevSubject = new PrevSubject(allSubjectsStore, selectedSubjectStore);
        _selectedSubjectStore.SelectedSubjectChanged += _selectedSubjectStore_SelectedSubjectChanged;
        _selectedSubjectStore.SelectedSubjectUpdated += _selectedSubjectStore_SelectedSubjectChanged;
    }

    protected override void Dispose()
    {
        _selectedSubjectStore.SelectedSubjectChanged -= _selectedSubjectStore_SelectedSubjectChanged;
        _selectedSubjectStore.SelectedSubjectUpdated -= _selectedSubjectStore_SelectedSubjectChanged;
        base.Dispose();
    }

    /// <summary>
    /// Raises all three properties, because a change and an in-place update of the subject can each
    /// alter any of them.
    /// </summary>
    private void _selectedSubjectStore_SelectedSubjectChanged()
    {
        OnPropertyChanged(nameof(SubjectId));
        OnPropertyChanged(nameof(Name));
        OnPropertyChanged(nameof(DOB));
    }
}
