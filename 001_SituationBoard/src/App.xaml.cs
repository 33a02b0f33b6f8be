/*
 * Sets up the shared stores, reads saved settings and command-line switches to pick the window
 * mode, and then loads the board's data. When HelperStore.BaseWindowType is "C" or "S", it starts
 * a TCP client on a background thread; otherwise it fills the stores from a local XML file.
 * OnStartup then shows the main window bound to a view model built over the same four store
 * instances. On exit the handler saves the current layout number and shuts down any TCP client.
 */
using SituationBoard.Data;
using SituationBoard.Stores;
using SituationBoard.TCP;
using SituationBoard.ViewModels;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;

namespace SituationBoard
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public const string MessageBoxTitle = "836 Situation Board";
        /// <summary>
        /// These four store instances are created once and shared by the TCP client, the column
        /// setup and the main view model, so all of them see the same data.
        /// </summary>
        private readonly AllSubjectsStore _allSubjectsStore = new AllSubjectsStore();
        private readonly SelectedSubjectStore _selectedSubjectStore = new SelectedSubjectStore();
        private readonly BoxStore _boxStore = new BoxStore();
        private readonly ColumnsStore _columnsStore = new ColumnsStore();
        
        public App()
        {
            // Initialize data
            var loadingSubject = new Models.Subject(99, "Loading", "Loading");
            _allSubjectsStore.AllSubjects.Add(loadingSubject);
            _selectedSubjectStore.SelectedSubject = loadingSubject;
            int layout = SituationBoard.Properties.Settings.Default.Layout;
            HelperStore.ApplyLayoutToAll = SituationBoard.Properties.Settings.Default.ApplyLayoutToAll;
            HelperStore.SatelliteCanSetLayout = SituationBoard.Properties.Settings.Default.SatelliteCanSetLayout;
            HelperStore.SatelliteCanEditBoxes = SituationBoard.Properties.Settings.Default.SatelliteCanEditBoxes;
            HelperStore.UseCintTypeWindow = SituationBoard.Properties.Settings.Default.UseCintTypeWindow;
            
            // The columns are built from the saved layout number before any command-line switch is
            // read, so switches cannot change the starting layout.
            _columnsStore.Init(_boxStore, _selectedSubjectStore, layout);

            // Process command line arguments
            var args = Environment.GetCommandLineArgs();
            // Element 0 is the executable path, so only elements after it are switches.
            if (args.Length > 1)
            {
                foreach (var arg in args.Skip(1))
                {
                    if (arg.Length == 0)
                    {
                        continue;
                    }
                    switch (arg.Substring(0,1))
                    {
                        case "S":
                            if (IPAddress.TryParse(arg.AsSpan(1), out var ip))
                            {
                                HelperStore.WindowType = "S";
                                TCPManager.ServerIP = new IPEndPoint(ip, 4836);
                            }
                            else
                            {
                                // An "S" switch without a parsable address falls back to mode "R".
                                HelperStore.WindowType = "R"; // Server needs an IP address
                            }
                            break;

                        case "C":
                            HelperStore.WindowType = "C";
                            break;

                        case "L":
                            TCPLogging.ToggleLogging();
                            break;
                    }
                }
            }

            if (HelperStore.BaseWindowType == "C" || HelperStore.BaseWindowType == "S")
            {
                TCPManager.TCPClient = new TCPclient(_allSubjectsStore, _boxStore, _selectedSubjectStore);
                // StartTCP runs off the UI thread so the constructor does not wait for the
                // connection. Its result is passed back through Dispatcher.Invoke because the
                // message box must be shown on the UI thread.
                var start_tcp = new Thread(new ThreadStart(() =>
                {
                    var connected = TCPManager.TCPClient.StartTCP();
                    Dispatcher.Invoke(() => {
                        if (!connected)
                        {
                            MessageBox.Show(Current.MainWindow, "Connection to server failed. Click the connection status icon to try again.", MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    });
                }));
                start_tcp.Start();
            }
            else
            {
                // The relative path is resolved against the process's current directory.
                if (File.Exists(".\\SBData.xml"))
                {
                    try
                    {
                        var incidentData = XmlFileManager.GetIncidentData();
                        // A file that yields no subjects is reported the same way as one that
                        // fails to parse.
                        if (incidentData.RawSubjects.Count > 0)
                        {
                            foreach (var rawSubject in incidentData.RawSubjects)
                            {
                                // Subjects are indexed by Id. An existing slot is updated; an Id
                                // past the end raises ArgumentOutOfRangeException and is added
                                // instead. With only the placeholder present, Id 0 overwrites it
                                // and Id 1 is appended.
                                try
                                {
                                    _allSubjectsStore.AllSubjects[rawSubject.Id].Name = rawSubject.Name;
                                    _allSubjectsStore.AllSubjects[rawSubject.Id].DOB = rawSubject.DOB;
                                }
                                catch (ArgumentOutOfRangeException)
                                {
                                    _allSubjectsStore.AddSubject(new Models.Subject(rawSubject.Id, rawSubject.Name, rawSubject.DOB));
                                }
                                catch (Exception ex)
                                {
                                    TCPLogging.Log($@"Error loading subject data: <MESSAGE> - {ex.Message}");
                                }
                            }
                            foreach (var rawBox in incidentData.RawBoxDatas)
                            {
                                try
                                {
                                    // A bad subject or box index is logged and that box is
                                    // skipped; the rest keep loading.
                                    _allSubjectsStore.AllSubjects[rawBox.SubjectId].Boxes[rawBox.Id].SetText(rawBox.Text);
                                }
                                catch (Exception ex)
                                {
                                    TCPLogging.Log($@"Error loading subject data: <MESSAGE> - {ex.Message}");
                                }
                            }
                            // Each loaded box replaces the entry at its BoxID. Listeners are
                            // notified once, after all boxes are replaced.
                            foreach (var box in incidentData.Boxes)
                            {
                                _boxStore.BoxCollection[box.BoxID] = box;
                            }
                            _boxStore.NotifyBoxesUpdated();
                        }
                        else
                        {
                            _allSubjectsStore.AllSubjects[0].Name = "Unable to open data file";
                            _allSubjectsStore.AllSubjects[0].DOB = "File may be corrupt";
                        }
                    }
                    catch (Exception)
                    {

                        _allSubjectsStore.AllSubjects[0].Name = $"Unable to open data file";
                        _allSubjectsStore.AllSubjects[0].DOB = "File may be corrupt";

                    }
                }
                else
                {
                    _allSubjectsStore.AllSubjects[0].Name = "Unable to locate data file";
                    _allSubjectsStore.AllSubjects[0].DOB = "";
                }
            }
            // Exit handler.
            Exit += Application_Exit;
        }
                
        /// <summary>
        /// Builds the main window over the stores filled in the constructor. It is also assigned to
        /// Current.MainWindow, which other windows use to return focus.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            MainWindow = new MainWindow
            {
                DataContext = new SituationBoardViewModel(_selectedSubjectStore, _allSubjectsStore, _columnsStore, _boxStore),
            };
            MainWindow.Show();
            Current.MainWindow = MainWindow;
            base.OnStartup(e);
        }

        /// <summary>
        /// Saves the current layout number as the startup layout. Only mode "C" sends the "PO"
        /// message before the client stops. The null checks cover the modes where no TCP client was
        /// created.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e) {
            // Save state
            SituationBoard.Properties.Settings.Default.Layout = LayoutData.CurrentLayout;
            SituationBoard.Properties.Settings.Default.Save();
            if (HelperStore.BaseWindowType == "C")
            {
                TCPManager.TCPClient?.SendMessage(new string[] { "PO" });
            }
            TCPManager.TCPClient?.StopTCP();
        }
    }
}
