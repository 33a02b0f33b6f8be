/*
 * Command that moves the selected subject to the next one in the AllSubjectsStore list. It caches
 * the selected subject's index, refreshes it whenever the selected subject changes, and raises
 * CanExecuteChanged then and whenever a subject is added, so bound buttons re-evaluate.
 */
using SituationBoard.Stores;

namespace SituationBoard.Commands
{
    public class NextSubject : CommandBase
    {
        private readonly AllSubjectsStore _allSubjectsStore;
        private SelectedSubjectStore _selectedSubjectStore;
        /// <summary>
        /// Position of the selected subject in AllSubjects, or -1 when it is not in the list, in
        /// which case CanExecute allows a move to index 0.
        /// </summary>
        int index;

        public override bool CanExecute(object? parameter)
        {
            
            // Disabled while HelperStore.WindowType is "C", and on the last subject: with 3
            // subjects, an index of 2 fails 2 < 2.
            if(HelperStore.WindowType!="C" && index < _allSubjectsStore.AllSubjects.Count -1)  //If 1 over max index
            {
                return true;
            }
            return false;
        }
        public NextSubject(AllSubjectsStore allSubjectsStore, 
            SelectedSubjectStore selectedSubjectStore)
        {
            _allSubjectsStore = allSubjectsStore;
            _selectedSubjectStore = selectedSubjectStore;
            _allSubjectsStore.SubjectAdded += _allSubjectsStore_SubjectAdded;
            _selectedSubjectStore.SelectedSubjectChanged += _selectedSubjectStore_SelectedSubjectChanged;
            index = _allSubjectsStore.AllSubjects.IndexOf(_selectedSubjectStore.SelectedSubject!);
        }

        private void _allSubjectsStore_SubjectAdded()
        {
            this.OnCanExecuteChanged();
        }

        private void _selectedSubjectStore_SelectedSubjectChanged()
        {
            index = _allSubjectsStore.AllSubjects.IndexOf(_selectedSubjectStore.SelectedSubject!);
            this.OnCanExecuteChanged();         
        }

        public override void Execute(object? parameter)
        {
            _selectedSubjectStore.SelectedSubject = _allSubjectsStore.AllSubjects[index + 1];
        }
    }
}
