/*
 * Builds the shared collection of ten default-styled Box settings, with IDs 0 through 9, when
 * constructed.
 */
using SituationBoard.Models;
using System.Collections.ObjectModel;

namespace SituationBoard.Stores
{
    public class BoxSettingsStore
    {
        public ObservableCollection<Box> BoxCollection { get; }

        public BoxSettingsStore()
        {
            BoxCollection = new ObservableCollection<Box>();
            for (int i = 0; i < 10; i++)
            {
                BoxCollection.Add(new Box(i));
            }
        }
    }
}
