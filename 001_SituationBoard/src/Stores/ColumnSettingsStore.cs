/*
 * Holds a replaceable, initially empty observable collection of Column settings.
 */
using SituationBoard.Models;
using System.Collections.ObjectModel;

namespace SituationBoard.Stores
{
    public class ColumnSettingsStore
    {
        public ObservableCollection<Column> ColumnCollection { get; set; }

        public ColumnSettingsStore()
        {
            ColumnCollection = new ObservableCollection<Column>();
        }
    }
}
