using Dapper;
using SituationBoard.Models;
using SituationBoard.TCP;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Transactions;

namespace SituationBoard.Data
{
    /// <summary>
    /// All members are static. Layouts is kept in id order with no gaps, so the layout at list
    /// position i has LayoutID i + 1. AddLayout, SaveLayout and DeleteLayout all rely on that.
    /// </summary>
    public class LayoutData
    {
        /// <summary>
        /// Populate with available Layouts.  Called during startup.
        /// </summary>
        public static List<ColumnLayout> Layouts { get; private set; } = new();
        /// <summary>
        /// Which layout is currently on display
        /// </summary>
        public static int CurrentLayout { get; set; } = 1;
        /// <summary>
        /// Used for triggering save prompt on app exit
        /// </summary>
        public static bool CurrentLayoutChanged { get; set; } = false;

        /// <summary>
        /// Folder path for settings file 
        /// </summary>

        private static readonly string _settingsFolderPath = $"{System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData)}\\836SituationBoard";
        /// <summary>
        /// Filename of settings sqlite file.
        /// </summary>
        private static readonly string _sqlitefile = "SBSettings.db";
        /// <summary>
        /// Filepath for settings file.
        /// </summary>
        private static string Filepath => Path.Combine(_settingsFolderPath, _sqlitefile);

        /// <summary>
        /// Table creation strings
        /// </summary>
        private static readonly List<string> CreateTables = new() { "CREATE TABLE " + "\'Layouts\'" + 
            " (\'id\' INTEGER NOT NULL UNIQUE, \'Name\' TEXT NOT NULL, PRIMARY KEY(\'id\' AUTOINCREMENT));",
            
             "CREATE TABLE " + "\'Columns\'" +" ("+
            "\'col_id\' INTEGER NOT NULL," +
            "\'layout_id\' INTEGER NOT NULL," +
            "\'visible\' INTEGER NOT NULL," +
            "\'box1\' INTEGER NOT NULL," +
            "\'box2\' INTEGER NULL," +
            "\'width\' REAL NOT NULL," +
            "\'top\' REAL NOT NULL," +
            "\'bottom\' REAL NOT NULL);"
        };

        /// <summary>
        /// Check for existing settings file or create if it doesn't exist
        /// </summary>
        /// <returns></returns>
        public static bool CheckLayoutDB()
        {
            // True when the file already exists, or was just created with its tables. Only the
            // file's existence is checked, not its tables.
            bool result = false;
            //first check for data folder
           if(!new DirectoryInfo(_settingsFolderPath).Exists)
            {
                System.IO.Directory.CreateDirectory(_settingsFolderPath);
            }

            //then check for db file
            if (!File.Exists(Filepath)){
             

            try
            {

                    SQLiteConnection.CreateFile(Filepath);  //this doesn't seem to overwrite, so we only hit this point one time.  because .exists check above...

                using (var connection = new SQLiteConnection(LoadConnectionString()))
                {
                    connection.Open();

                    using (TransactionScope transactionScope = new TransactionScope())
                    {
                        // Columns has no key. Each layout owns five rows, addressed by layout_id
                        // and col_id 0 to 4.
                        foreach (string createTable in CreateTables)
                        {
                            connection.Execute(createTable); //init tables

                        }
                            transactionScope.Complete();
                    }
                }

                    // Uses its own connection after the tables exist. AddFirst logs its own
                    // errors, so result still becomes true.
                    AddFirst();


                    result = true;
            }
            catch (Exception ex)
            {
                 TCPLogging.Log("Error establishing Database: <MESSAGE> - " +ex.Message);
                     
            }
            }
            else
            {
                result = true; //already created.  
            }
            return result;
        }

        /// <summary>
        /// Seeds layout 1. The literal layout_id 1 matches because the first autoincrement id in a
        /// fresh Layouts table is 1.
        /// </summary>
        private static void AddFirst()
        {
            try
            {
                using (var connection = new SQLiteConnection(LoadConnectionString()))
                {
                    connection.Open();

                    using (TransactionScope transactionScope = new TransactionScope())
                    {
                      
                            connection.Execute("INSERT INTO Layouts (Name) values (\'Layout 1\');");  //create first layout Layout1
                            connection.Execute("INSERT INTO Columns (col_id, layout_id, visible, box1, width, top, bottom) values (0, 1, 1, 0, 1, 1, 1);");  //column 1: box 1
                            connection.Execute("INSERT INTO Columns (col_id, layout_id, visible, box1, width, top, bottom) values (1, 1, 1, 1, 1, 1, 1);"); //column 2: box 2
                            connection.Execute("INSERT INTO Columns (col_id, layout_id, visible, box1, box2, width, top, bottom) values (2, 1, 1, 2, 3, 1, 1, 1);");  //column 3: box 3 above box 4
                            // Hidden columns are stored too, so all five col_id rows exist for
                            // SaveLayout to update.
                            connection.Execute("INSERT INTO Columns (col_id, layout_id, visible, box1, width, top, bottom) values (3, 1, 0, 4, 1, 1, 1);");
                            connection.Execute("INSERT INTO Columns (col_id, layout_id, visible, box1, width, top, bottom) values (4, 1, 0, 5, 1, 1, 1);");
                        transactionScope.Complete();
                    }
                }
                
                    

            }
            catch (Exception ex)
            {
               
                TCPLogging.Log("Error establishing Database: <MESSAGE> - " + ex.Message);
            }
        }
        /// <summary>
        /// Called at app launch to test and load current save file for layouts.  Creates a new file if needed.
        /// </summary>
        /// <returns></returns>
        public static string GetLayouts()
        {
            // Cleared first, so a failed load leaves an empty list. Returns an empty string on
            // success, otherwise the error message.
            Layouts = new List<ColumnLayout>();
            if (CheckLayoutDB())
            {
                try
                {
                    using (var connection = new SQLiteConnection(LoadConnectionString()))
                    {
                        connection.Open();

                        using (TransactionScope transactionScope = new TransactionScope())
                        {

                            Layouts = connection.Query<ColumnLayout>("SELECT id as LayoutID, Name as LayoutName from Layouts ORDER BY id ASC;",
                                new DynamicParameters()).ToList();  //get layout id's and names

                            foreach (var layout in Layouts)  //populate columns for individual layouts
                            {
                                int id = layout.LayoutID;
                                // Read in col_id order, so list position equals col_id, and
                                // SaveLayout writes back by position. The Value setters make every
                                // stored size a star length.
                                foreach (var column  in
                               connection.Query<Column> ( "SELECT visible as Visible, box1 as Box1, box2 as Box2, width as WidthValue, top as TopValue, bottom as BottomValue" +
                                        " from Columns where layout_id=@LayoutId ORDER BY col_id ASC;", new { LayoutId = id }).ToList())
                                {
                                    layout.Columns.Add(column);
                                }
                                
                            }
                            transactionScope.Complete();
                        }
                    }
                }
                catch (Exception ex)
                {
                    TCPLogging.Log("Error loading layouts: <MESSAGE> - " + ex.Message);
                    return ex.Message;
                }

                // An empty Layouts table gets a default layout with id 1. Any error from that
                // becomes the return value.
                if (Layouts.Count < 1)
                {
                    string addOne = AddLayout();  //crude first one to always establish as minimum.  
                    if (addOne != string.Empty)
                    {
                        return addOne;
                    }
                }
            }
            else
            {
                return "Error establishing Database";
            }
            return "";

        }

        private static string LoadConnectionString()
        {
            return "Data Source =" + Filepath + "; Version = 3;";
        }

        /// <summary>
        /// Call on button to add a layout.
        /// </summary>
        public static string AddLayout()
        {
            string errorMessage = "";
          
            // Count + 1 keeps ids gapless only while Layouts mirrors the table. An id already
            // stored breaks the UNIQUE constraint and comes back as the error.
            int id = Layouts.Count +1;
            
            if (CheckLayoutDB())
            {
                try
                {
                    

                    using (var connection = new SQLiteConnection(LoadConnectionString()))
                    {
                        connection.Open();

                        using (TransactionScope transactionScope = new TransactionScope())
                        {
                            var idParameter = new { Id = id };

                            connection.Execute("INSERT INTO Layouts (id, Name) values (@Id, \'New Layout\');", idParameter);  //no table id due to odd sqlite autoincrement(?)
                            connection.Execute("INSERT INTO Columns (col_id, layout_id, visible, box1, width, top, bottom) values (0, @Id, 1, 0, 1, 1, 1);", idParameter);
                            connection.Execute("INSERT INTO Columns (col_id, layout_id, visible, box1, width, top, bottom) values (1, @Id, 1, 1, 1, 1, 1);", idParameter);
                            connection.Execute("INSERT INTO Columns (col_id, layout_id, visible, box1, box2, width, top, bottom) values (2, @Id, 1, 2, 3, 1, 1, 1);", idParameter);
                            connection.Execute("INSERT INTO Columns (col_id, layout_id, visible, box1, width, top, bottom) values (3, @Id, 0, 4, 1, 1, 1);", idParameter);
                            connection.Execute("INSERT INTO Columns (col_id, layout_id, visible, box1, width, top, bottom) values (4, @Id, 0, 5, 1, 1, 1);", idParameter);
                            
                            transactionScope.Complete();
                        }
                    }

                    // Repeats the defaults inserted above and must change with them. Sizes default
                    // to 1*.
                    ColumnLayout layout = new(id);
                    layout.Columns.Add(new Column(1, 0));
                    layout.Columns.Add(new Column(1, 1));
                    layout.Columns.Add(new Column(1, 2, 3));
                    layout.Columns.Add(new Column(0, 4));
                    layout.Columns.Add(new Column(0, 5));
                    Layouts.Add(layout);
                }
                catch (Exception ex)
                {
                    TCPLogging.Log("Error loading layouts: <MESSAGE> - " + ex.Message);
                    errorMessage = ex.Message;
                }
            }
            else
            {
                errorMessage = "Error establishing Database";
            }
            return errorMessage;
        }

        /// <summary>
        /// Saves the columns of the current layout, or the name of the given layout.
        /// </summary>
        public static bool SaveLayout(bool saveColumns = true, ColumnLayout? layout = null)
        {
            bool result = false;
            // Indexed even when a layout is passed in, and outside the try. So CurrentLayout must
            // always be a valid position.
            ColumnLayout current = Layouts[CurrentLayout - 1];

            if (layout is not null)
            {
                current = layout; // for name change, pass in layout
            }
           

            if (CheckLayoutDB())
            {
                try
                {
                    using (var connection = new SQLiteConnection(LoadConnectionString()))
                    {
                        connection.Open();
                        using (TransactionScope transactionScope = new TransactionScope())
                        {

                            // True writes the columns of current by position. False writes only
                            // its name.
                            if (saveColumns)
                            {
                                string query = string.Empty;
                                int count = 0;
                                //we are actually overwriting the save file.  kind of a square peg round hole design
                                //can use DELETE and re-insert, or just go ahead and go with UPDATE
                                foreach (Column column in current.Columns)
                                {
                                    query = "UPDATE columns SET visible = @Visible";
                                    query = query + ", box1 = @Box1";
                                    query = query + ", box2 = @Box2";
                                    query = query + ", width = @Width";
                                    query = query + ", top = @Top";
                                    query = query + ", bottom = @Bottom";
                                    query = query + " WHERE layout_id = @LayoutId AND col_id = @ColId;";  //while we infer we're saving to layoutid, the id = col refresh is pretty sensitive to datasets being saved in order
                                    // UPDATE only, so a position with no stored row changes
                                    // nothing. Only the numeric Value is stored, and it reloads as
                                    // star.
                                    connection.Execute(query, new
                                    {
                                        column.Visible,
                                        column.Box1,
                                        column.Box2,
                                        Width = column.WidthValue,
                                        Top = column.TopValue,
                                        Bottom = column.BottomValue,
                                        LayoutId = current.LayoutID,
                                        ColId = count++
                                    });
                                }
                            }
                            else //change name
                            {
                                connection.Execute("UPDATE Layouts SET Name=@Name WHERE id=@Id;", new { Name = current.LayoutName, Id = current.LayoutID });
                            }
                            
                            transactionScope.Complete();
                        }
                    }
                    result = true;

                }
                catch (Exception ex)
                {
                    TCPLogging.Log("Error saving layout: <MESSAGE> - " + ex.Message);
                }
            }

            // Cleared only once the columns have been saved.
            if (result && saveColumns)
            {
                CurrentLayoutChanged = false;
            }
            return result;

        }

        /// <summary>
        /// layoutToDelete is a LayoutID. Returns an empty string on success or when no row had that
        /// id, otherwise a message, and then neither the database nor Layouts has changed.
        /// </summary>
        public static string DeleteLayout(int layoutToDelete)
        {
            string result = string.Empty;

            if(Layouts.Count < 2)
            {
                result = "You need at least one layout";  //needs to be validated earlier then, but handles it here anyway
                return result;
            }

            List<ColumnLayout> layoutsBefore = new(Layouts);
            if (CheckLayoutDB())
            {
                try
                {
                    using (var connection = new SQLiteConnection(LoadConnectionString()))
                    {
                        connection.Open();

                        using (TransactionScope transactionScope = new TransactionScope())
                        {
                            // Opened before the scope, so the connection joins it here.
                            connection.EnlistTransaction(Transaction.Current);
                            int count = 1;
                            if (connection.Execute("DELETE FROM Layouts WHERE id=@Id;", new { Id = layoutToDelete }) > 0)
                            {
                                // Assumes list position equals id - 1.
                                Layouts.RemoveAt(layoutToDelete - 1);
                                // Must come before renumbering. Otherwise the rows moved onto this
                                // id would mix with the deleted layout's rows.
                                connection.Execute("DELETE FROM columns WHERE layout_id=@Id;", new { Id = layoutToDelete });
                                //now need to update id's
                                foreach (var layout in Layouts)
                                {
                                    // Moves each remaining layout down to its 1-based position.
                                    // For ids 1,2,3,4 with 2 deleted, 3 becomes 2 and then 4
                                    // becomes 3. Ascending order means each target id is already
                                    // free.
                                    if (layout.LayoutID > count)
                                    {
                                        connection.Execute("UPDATE Layouts SET id=@NewId WHERE id=@OldId;", new { NewId = count, OldId = layout.LayoutID });
                                        connection.Execute("UPDATE columns SET layout_id=@NewId WHERE layout_id=@OldId;", new { NewId = count, OldId = layout.LayoutID });
                                        layout.LayoutID = count;
                                    }
                                    count++;
                                }


                            }
                            transactionScope.Complete();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The database rolled back, so the list goes back to it: ids follow positions.
                    Layouts = layoutsBefore;
                    for (int i = 0; i < Layouts.Count; i++)
                    {
                        Layouts[i].LayoutID = i + 1;
                    }
                    result = ex.Message;
                }
            }
            else
            {
                result = "Error establishing Database";
            }
            return result;
        }
        
    }
}
