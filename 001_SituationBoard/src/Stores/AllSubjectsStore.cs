/*
 * Keeps the list of all subjects and raises SubjectAdded after any change to that list, including
 * removals and clears, not just AddSubject calls.
 */
using System.Collections.ObjectModel;
using System;

namespace SituationBoard.Stores
{
    public class AllSubjectsStore
    {
        public ObservableCollection<Models.Subject> AllSubjects { get; }

        public event Action? SubjectAdded;

        public AllSubjectsStore()
        {
            AllSubjects =  new ObservableCollection<Models.Subject>();
            AllSubjects.CollectionChanged += (sender, args) => { SubjectAdded?.Invoke(); };
        }

        public void AddSubject(Models.Subject subject)
        {
            AllSubjects.Add(subject);
        }
    }
}
