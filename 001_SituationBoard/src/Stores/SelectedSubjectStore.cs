/*
 * Shares the currently selected subject. Assigning it or calling RefreshSelectedSubject raises
 * SelectedSubjectChanged, while UpdateSelectedSubject edits the selected subject's Name and DOB in
 * place and raises SelectedSubjectUpdated.
 */
using SituationBoard.Commands;
using SituationBoard.Models;
using System;
using System.Windows;

namespace SituationBoard.Stores
{
    public class SelectedSubjectStore
    {
        private Subject _selectedSubject;

        public Subject SelectedSubject { get
            {
                return _selectedSubject;
            }
            set
            {
                _selectedSubject = value;
                SelectedSubjectChanged?.Invoke();
            }
        }

        public event Action SelectedSubjectChanged;

        public event Action SelectedSubjectUpdated;

        public SelectedSubjectStore()
        {
        }

        public void RefreshSelectedSubject()
        {
            SelectedSubjectChanged?.Invoke();
        }

        public void UpdateSelectedSubject(string name, string dob)
        {
            // A subject must be selected first; with none, this throws before any event is raised.
            _selectedSubject.Name = name;
            _selectedSubject.DOB = dob;
            SelectedSubjectUpdated?.Invoke();
        }
    }
}
