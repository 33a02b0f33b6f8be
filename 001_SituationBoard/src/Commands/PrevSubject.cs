/*
 * Command that moves the selected subject to the previous one in AllSubjects. It keeps the
 * selected subject's index current through SelectedSubjectChanged and raises CanExecuteChanged
 * each time, so bound buttons refresh.
 */
using SituationBoard.Stores;

namespace SituationBoard.Commands
{
    public class PrevSubject : CommandBase
    {
        private readonly AllSubjectsStore _allSubjectsStore;
        private SelectedSubjectStore _selectedSubjectStore;
        int index;
        public PrevSubject(AllSubjectsStore allSubjectsStore,
            SelectedSubjectStore selectedSubjectStore)
        {
            _allSubjectsStore = allSubjectsStore;
            _selectedSubjectStore = selectedSubjectStore;
            index = _allSubjectsStore.AllSubjects.IndexOf(_selectedSubjectStore.SelectedSubject!);
            _selectedSubjectStore.SelectedSubjectChanged += _selectedSubjectStore_SelectedSubjectChanged;
        }

        public override bool CanExecute(object? parameter)
        {
            // Disabled while HelperStore.WindowType is "C" and on the first subject; an index of
            // -1, for a subject not in the list, is disabled too.
            if(HelperStore.WindowType != "C" && index > 0)
            {
                return true;
            }
            return false;
        }

        private void _selectedSubjectStore_SelectedSubjectChanged()
        {
            index = _allSubjectsStore.AllSubjects.IndexOf(_selectedSubjectStore.SelectedSubject!);
            this.OnCanExecuteChanged();
        }

        public override void Execute(object? parameter)
        {
            _selectedSubjectStore.SelectedSubject = _allSubjectsStore.AllSubjects[index - 1];
        }
    }
}
