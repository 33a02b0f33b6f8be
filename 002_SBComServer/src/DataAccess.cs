/*
 * Loads and saves the program's XML files: a settings file and a defaults data file sit in a
 * folder under the user's roaming application data, and the incident data file sits in a folder
 * set through SetIncidentPath. GetIncidentData reads the defaults, fills any missing boxes or
 * columns with built-in ones, keeps cloned copies in the static default lists, then lets an
 * existing incident file replace that data entirely. Each save method refreshes one default list
 * and writes it with the other to the defaults file. Failures while reading or writing a file are
 * logged rather than thrown, so callers get empty or default objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Xml.Serialization;

namespace SBComServer {
    internal class DataAccess {
        /// <summary>
        /// Joined with a backslash rather than Path.Combine, so this folder path assumes Windows
        /// separators.
        /// </summary>
        private static readonly string _defaultSettingsPath = Environment.GetFolderPath(
                Environment.SpecialFolder.ApplicationData) +
            "\\836SituationBoard";

        private static readonly string _datafile = "SBData.xml";
        private static readonly string _settingsfile = "SBSettings.xml";
        /// <summary>
        /// Relative to the process's current directory until SetIncidentPath replaces it.
        /// </summary>
        private static string incidentPath = ".\\";
        /// <summary>
        /// In-memory copies of the default boxes and columns; each save method refreshes one list
        /// and writes the other unchanged beside it.
        /// </summary>
        private static List<Box> defaultBoxes = new List<Box>();
        private static List<Column> defaultColumns = new List<Column>();

        private static string SettingsPath => Path.Combine(_defaultSettingsPath, _settingsfile);

        private static string DefaultPath => Path.Combine(_defaultSettingsPath, _datafile);

        private static string IncidentPath => Path.Combine(incidentPath, _datafile);

        public static List<Box> DefaultBoxes => defaultBoxes;

        public static void SetIncidentPath(string newIncidentPath) => incidentPath = newIncidentPath;

        public static bool CheckIncidentFileExists(string path) {
            // Creates the settings folder whatever path is passed in, so the defaults file can
            // later be written there; CreateDirectory does nothing when the folder exists.
            Directory.CreateDirectory(_defaultSettingsPath);
            return File.Exists(path);
        }

        public static IncidentData GetIncidentData() {
            bool defaultsAdded = false;
            SerializedData serializedData = new SerializedData();
            if (CheckIncidentFileExists(DefaultPath))
                serializedData = GetSerializedData(DefaultPath);
            // An empty list means the defaults file was missing, unreadable or had no boxes; the
            // ten built-in boxes take ids 0 to 9 with default styling.
            if (serializedData.Boxes.Count == 0) {
                serializedData.Boxes.Add(new Box(0, "Hooks"));
                serializedData.Boxes.Add(new Box(1, "Triggers"));
                serializedData.Boxes.Add(new Box(2, "Demands"));
                serializedData.Boxes.Add(new Box(3, "Other"));
                serializedData.Boxes.Add(new Box(4, "Likes"));
                serializedData.Boxes.Add(new Box(5, "Dislikes"));
                serializedData.Boxes.Add(new Box(6, "Surrender Plan"));
                serializedData.Boxes.Add(new Box(7, "Info 1"));
                serializedData.Boxes.Add(new Box(8, "Info 2"));
                serializedData.Boxes.Add(new Box(9, "Info 3"));
                defaultsAdded = true;
            }
            // Built-in layout: the first three columns have Visible 1 and the last two 0, and the
            // last three each pair two boxes, so boxes 8 and 9 sit in no column.
            if (serializedData.Columns.Count == 0) {
                serializedData.Columns.Add(new Column(1, 0, null, 1.0, 1.0, 1.0));
                serializedData.Columns.Add(new Column(1, 1, null, 1.0, 1.0, 1.0));
                serializedData.Columns.Add(new Column(1, 2, 3, 1.0, 1.0, 1.0));
                serializedData.Columns.Add(new Column(0, 4, 5, 1.0, 1.0, 1.0));
                serializedData.Columns.Add(new Column(0, 6, 7, 1.0, 1.0, 1.0));
                defaultsAdded = true;
            }
            foreach (Box box in serializedData.Boxes)
                defaultBoxes.Add((Box)box.Clone());
            foreach (Column column in serializedData.Columns)
                defaultColumns.Add((Column)column.Clone());
            // A defaults file that exists but could not be read is left as it is.
            if (defaultsAdded && !File.Exists(DefaultPath))
                WriteData(serializedData, 1);
            // An existing incident file replaces the whole object, defaults included, so its own
            // Boxes and Columns are used even when they come back empty.
            if (CheckIncidentFileExists(IncidentPath))
                serializedData = GetSerializedData(IncidentPath);
            IncidentData incidentData = new IncidentData();
            incidentData.AssignSerializedData(serializedData);
            return incidentData;
        }

        private static SerializedData GetSerializedData(string path) {
            SerializedData serializedData = new SerializedData();
            try {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(SerializedData));
                // Both handlers are empty, so unknown elements and attributes in the file are
                // passed over.
                xmlSerializer.UnknownNode += new XmlNodeEventHandler(serializer_UnknownNode);
                xmlSerializer.UnknownAttribute +=
                    new XmlAttributeEventHandler(serializer_UnknownAttribute);
                // FileMode.Open throws for a missing file; that and any parse error land in the
                // catch, and the empty SerializedData made above is returned.
                using (FileStream fileStream = new FileStream(path, FileMode.Open))
                    serializedData = (SerializedData)xmlSerializer.Deserialize(fileStream);
            } catch (Exception ex) {
                Logging.Log("Error retrieving data file: <Message> - " + ex.Message);
            }
            return serializedData;
        }

        public static Settings GetSettings() {
            Settings settings = new Settings();
            // A missing settings file is created from a default Settings object; a file that
            // exists but cannot be read is left as it is and defaults are returned.
            if (File.Exists(SettingsPath))
                try {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(Settings));
                    xmlSerializer.UnknownNode += new XmlNodeEventHandler(serializer_UnknownNode);
                    xmlSerializer.UnknownAttribute +=
                        new XmlAttributeEventHandler(serializer_UnknownAttribute);
                    using (FileStream fileStream = new FileStream(SettingsPath, FileMode.Open))
                        settings = (Settings)xmlSerializer.Deserialize(fileStream);
                } catch (Exception ex) {
                    Logging.Log(
                        "Error retrieving Settings file: <Message> - " + ex.Message);
                }
            else
                WriteData(settings, 0);
            return settings;
        }

        public static void SaveDefaultBoxes(IncidentData incidentData, Socket client) {
            defaultBoxes.Clear();
            foreach (Box box in incidentData.Boxes)
                defaultBoxes.Add((Box)box.Clone());
            // The clones stay in memory, while the file gets the incident's own box list paired
            // with the current default columns.
            WriteData(
                new SerializedData {
                    Boxes = incidentData.Boxes,
                    Columns = defaultColumns
                },
                1);
        }

        public static void SaveDefaultColumns(IncidentData incidentData) {
            defaultColumns.Clear();
            foreach (Column column in incidentData.PrimaryLayout)
                defaultColumns.Add((Column)column.Clone());
            WriteData(
                new SerializedData {
                    Columns = incidentData.PrimaryLayout,
                    Boxes = defaultBoxes
                },
                1);
        }

        /// <summary>
        /// pathid picks the target by index: 0 the settings file, 1 the defaults data file, 2 the
        /// incident data file; the runtime type of data sets the XML root, so Settings and
        /// SerializedData each match their own reader.
        /// </summary>
        public static void WriteData(object data, int pathid) {
            List<string> paths = new List<string> { SettingsPath, DefaultPath, IncidentPath };
            XmlSerializer xmlSerializer = new XmlSerializer(data.GetType());
            try {
                // StreamWriter overwrites an existing file, so each call replaces the whole file.
                using (TextWriter textWriter = new StreamWriter(paths[pathid]))
                    xmlSerializer.Serialize(textWriter, data);
            } catch (Exception ex) {
                Logging.Log("Error writing " + paths[pathid] + " data file: <Message> - " + ex.Message);
            }
        }

        private static void serializer_UnknownNode(object sender, XmlNodeEventArgs e) {
        }

        private static void serializer_UnknownAttribute(object sender, XmlAttributeEventArgs e) {
        }
    }
}
