/*
 * A named layout holding an observable list of columns; LayoutData numbers LayoutID by 1-based
 * position in its Layouts list, and it defaults to 99.
 */
using System.Collections.ObjectModel;


namespace SituationBoard.Models
{
    public class ColumnLayout
    {
        public ObservableCollection<Column> Columns { get; set; }
        public string LayoutName { get; set; } = "New Layout";

        public int LayoutID { get; set; } = 99;
        public ColumnLayout()
        {
            Columns = new ObservableCollection<Column>();
            
        }
        public ColumnLayout(int id)
        {
            LayoutID = id;
            Columns = new ObservableCollection<Column>();

        }
    }
}
