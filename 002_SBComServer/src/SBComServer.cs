/*
 * Runs a COM-visible server that starts an incident, unpacks and launches the SituationBoard
 * program, and relays edits between its TCP clients. StartSBServer sets the incident folder, loads
 * saved settings and incident data, then opens a listener on port 4836 with one receive thread per
 * client. Complete messages are queued, and a single pool worker applies them to the shared
 * IncidentData, persists changes through DataAccess and echoes them to the other clients. The COM
 * methods edit the same data and broadcast their own updates through ServerHelper, which holds the
 * shared client list, the message framing strings and the send helpers. EndIncident shuts
 * everything down and returns the status to "00".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml.Serialization;

namespace SBComServer
{
    /// <summary>
    /// Com object for data access and server management
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class SBComServer : IComSucksInterface
    {
        /// <summary>
        /// Replaced in StartSBServer with the SituationBoard subfolder of the given path;
        /// OpenSBWindow and the layout checks use whatever value it holds at the time.
        /// </summary>
        private string _incidentFolder = @"C:\Users\user\OneDrive\Desktop\Github\Testing2\SituationBoard";  // Folder where files are stored
        /// <summary>
        /// Holds "02" only after StartSBServer has started the accept thread; subject functions
        /// reject the other two values.
        /// </summary>
        private string _serverStatus = "00";  // 00 = Not Started, 01 = Started, 02 = Active
        private Settings _sbsettings = new Settings();  // All settings
        /// <summary>
        /// Read by the accept loop on every pass; EndIncident clears it so the loop stops
        /// accepting.
        /// </summary>
        private bool _incidentActive = false;

        // SB DATA
        private IncidentData SBIncidentData = new IncidentData();

        // SERVER
        private Queue<Message> MessageQueue = new Queue<Message>();  // Overload protection
        /// <summary>
        /// True while a pool worker owns the queue; it is read and written under the MessageQueue
        /// lock, so at most one worker runs at a time.
        /// </summary>
        private volatile bool _messageQueueRunning = false;  // Queue is processing
        /// <summary>
        /// False while the placeholder subject at index 0 has not yet been named, which changes how
        /// AddSubject treats its first call.
        /// </summary>
        private bool _firstSubjectAdded = false;
        /// <summary>
        /// Id, not list index, of the subject that clients are told to show; it is sent in SS and
        /// in the CD snapshot.
        /// </summary>
        private int _activeSubject = 0;

        // SERVER SOCKET
        private Socket serverSocket;
        /// <summary>
        /// Runs the accept loop; its lambda is async, so after the first await the loop goes on in
        /// thread-pool continuations rather than on this thread.
        /// </summary>
        private Thread AcceptThread;
        #region Start functions
        /// <summary>
        /// For testing COM Object
        /// </summary>
        public string ConfirmComSucks()
        {
            return "Yes, COM sucks!";
        }

        /// <summary>
        /// Allows for the Server to "Start" an incident and create all the needed directories and files for an incident instance.
        /// </summary>
        /// <param name="filePath">This is the destination folder of where the files need to be created.</param>
        /// <returns>String value designating success.</returns>
        public string StartSBServer(string filePath)
        {
            // Flags are set before anything else, so if the copy below fails and "04" is returned,
            // the status stays "01" and subject calls answer "02".
            _incidentActive = true;
            _serverStatus = "01";

            // Start Logging
            _incidentFolder = Path.Combine(filePath, "SituationBoard" + '\\');
            // DataAccess and ServerHelper keep their own copies of the folder, so all three must
            // be set together before data is loaded.
            DataAccess.SetIncidentPath(_incidentFolder);
            ServerHelper.IncidentFolder = _incidentFolder;

            if (!ServerHelper.CopySituationBoard(filePath)) {
                return "04";
            }

            // Load Data and settings
            _sbsettings = DataAccess.GetSettings();
            // Subject functions index AllSubjects directly, so at least one entry must exist; an
            // empty list gets a placeholder with id 0.
            SBIncidentData = DataAccess.GetIncidentData();

            // For example, a fresh folder loads no subjects, so "Unknown" is added with id 0 and
            // the first AddSubject call renames it instead of appending.
            if (SBIncidentData.AllSubjects.Count == 0) {
                SBIncidentData.AllSubjects.Add(new Subject(0, "Unknown", ""));
            }
            else {
                _firstSubjectAdded = true;
            }

            // Logging starts only after the load, so the steps above log through Logging before
            // StartLogging has been called.
            Logging.StartLogging();
            Logging.Log("SB Filepath: " + filePath);

            // Listens on every local interface; Bind throws if the port is already taken, for
            // example by a second StartSBServer call before EndIncident.
            IPEndPoint ipEndPoint = new IPEndPoint(IPAddress.Any, 4836);
            serverSocket = new Socket(ipEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            serverSocket.Bind(ipEndPoint);
            serverSocket.Listen(100);

            // Each accepted socket is added to the shared list and gets its own receive thread;
            // when EndIncident closes the listener, the pending AcceptAsync throws and the loop
            // ends.
            AcceptThread = new Thread(async () => {
                while (IsIncidentActive()) {
                    Socket clientSocket;
                    try {
                        clientSocket = await serverSocket.AcceptAsync();
                    }
                    catch (Exception) {
                        // EndIncident closed the listening socket
                        break;
                    }
                    // The flag is checked again because EndIncident may have run while AcceptAsync
                    // was waiting; a socket accepted after that point gets "ED" and the listener
                    // is closed.
                    if (IsIncidentActive()) {
                        lock (ServerHelper.ClientSockets) {
                            ServerHelper.ClientSockets.Add(clientSocket);
                        }
                        Logging.Log($"Accepted connection from {clientSocket.RemoteEndPoint}");

                        // Reads until a message terminator arrives, splits what was read into
                        // messages and queues them; the thread ends when the peer closes, when
                        // Receive throws, or after EndEvent shuts the socket down.
                        Thread thread = new Thread(() => {
                            bool active = true;
                            // One decoder per connection keeps partial UTF-8 sequences between
                            // Receive calls, so a multi-byte character split across two 1024-byte
                            // reads still decodes correctly.
                            Decoder decoder = Encoding.UTF8.GetDecoder();
                            while (active) {
                                byte[] buffer = new byte[1024];
                                string received = "";
                                int bytesReceived = 0;
                                // Receives 1024-byte chunks until the text gathered so far ends
                                // with EndOfMessage or the peer closes, since one message may span
                                // several reads.
                                do {
                                    try {
                                        bytesReceived = clientSocket.Receive(buffer, SocketFlags.None);
                                        char[] chars = new char[decoder.GetCharCount(buffer, 0, bytesReceived)];
                                        decoder.GetChars(buffer, 0, bytesReceived, chars, 0);
                                        received += new string(chars);
                                    }
                                    catch (SocketException e) {
                                        Logging.Log(e.ToString());
                                        active = false;
                                        break;
                                    }
                                } while (GetLast(received, ServerHelper.EndOfMessage.Length) != ServerHelper.EndOfMessage && bytesReceived > 0);

                                // A read of zero bytes means the peer closed; any partial text
                                // gathered since the last terminator is dropped with the
                                // connection.
                                if (bytesReceived == 0) {
                                    active = false;
                                    break;
                                }

                                if (!active) {
                                    break;
                                }

                                // One read may carry several messages; for example
                                // "A<|EOM|>B<|EOM|>" gives "A" and "B". The terminator is added
                                // back because the worker strips it only for parsing and relays
                                // the text with it intact.
                                foreach (string messageContents in received.Split(new string[] { ServerHelper.EndOfMessage }, StringSplitOptions.RemoveEmptyEntries)) {
                                    Logging.Log("Message received = " + received);
                                    // Queued rather than processed here, so messages from all
                                    // connections are applied one at a time in arrival order.
                                    Enqueue(new Message(messageContents + ServerHelper.EndOfMessage, clientSocket));
                                }
                            }
                            // Removal takes the list lock; after EndEvent has cleared the list,
                            // Remove finds nothing and the socket is only closed.
                            Logging.Log($"Lost connection to {clientSocket.RemoteEndPoint}");
                            lock (ServerHelper.ClientSockets) {
                                ServerHelper.ClientSockets.Remove(clientSocket);
                                Logging.Log("Current Sockets -----");
                                foreach (Socket cS in ServerHelper.ClientSockets) {
                                    Logging.Log($"{cS.RemoteEndPoint}");
                                }
                            }
                            clientSocket.Close();
                        });
                        thread.Start();
                    }
                    else {
                        // Tells the late client the incident is over and closes the listener,
                        // which makes the next AcceptAsync throw and end the loop.
                        byte[] end = Encoding.UTF8.GetBytes("ED" + ServerHelper.EndOfMessage);
                        clientSocket.Send(end);
                        serverSocket.Close();
                    }
                }
            });
            AcceptThread.Start();

            // Only now do the subject functions accept calls, since they check for "02".
            _serverStatus = "02";
            return _serverStatus;
        }

        /// <summary>
        /// Returns the last numberOfChars characters, or the whole string when it is not longer.
        /// For example "abc&lt;|EOM|&gt;" with 7 gives "&lt;|EOM|&gt;".
        /// </summary>
        static string GetLast(string source, int numberOfChars)
        {
            // Guards Substring against a negative start while the received text is still shorter
            // than the terminator, including the empty string.
            if (numberOfChars >= source.Length) {
                return source;
            }

            return source.Substring(source.Length - numberOfChars);
        }

        #endregion

        #region Subject Functions
        /// <summary>
		/// Used to determine which boxes Situation Boards will display when instantiated (Will be overruled by ApplyLayoutToAll if enabled)
		/// </summary>
		/// <param name="subjectID">The subject ID for the case</param>
		/// <returns>
		/// List of return strings
		/// <br> "00" = Success </br>
		/// <br> "01" = Server Error </br>
		/// <br> "02" = Server Already Initialized </br>
		/// <br> "11" = Invalid subjectId </br>
		/// <br> "13" = Subject ID not found </br>
		/// </returns>
		public string SwitchActiveSubject(string subjectID)
        {
            // "00" means not started and "01" means started but not yet listening; only "02" gets
            // past these checks.
            if (_serverStatus == "00") {
                return "01";
            }

            if (_serverStatus == "01") {
                return "02";
            }

            if (string.IsNullOrEmpty(subjectID)) {
                return "11";
            }

            // The id must parse as an integer and match an existing subject; only then is the
            // active subject changed and every client, the caller's side included, sent "SS".
            if (int.TryParse(subjectID, out int subid)) {
                if (GetSubjectIndex(subid) >= 0) {
                    _activeSubject = subid;
                    // The active subject is not written to disk here; it lives only in memory and
                    // in the snapshots sent by SendCurrentData.
                    ServerHelper.SendToAll("SS" + ServerHelper.MessageBreak + _activeSubject.ToString() + ServerHelper.EndOfMessage);
                }
                else {
                    return "13";
                }
            }
            else {
                return "11";
            }

            return "00";
        }

        /// <param name="subjectID">The subject ID for a case</param>
        /// <param name="subjectName">The Subject's name</param>
        /// <param name="subjectDOB">The Subject's DOB (Can be empty)</param>
        /// <returns>
        /// List of return strings
        /// <br>"00" = Success </br>
        /// <br>"01" = SB Server is not iniitalized (Start the SB Server) </br>
        /// <br>"02" = SB Server has already been initialized (Connection will be refused)</br>
        /// <br> "10" = Cannot add id 0</br>
        /// <br> "11" = Subject ID invalid or empty</br>
        /// <br> "12" = Subject ID already exists</br>
        /// <br> "21" = Name is empty </br>
        /// </returns>
        public string AddSubject(string subjectID = "", string subjectName = "", string subjectDOB = "")
        {
            // Same status gate as SwitchActiveSubject: "01" when not started, "02" while the
            // listener is not up.
            if (_serverStatus == "00") {
                return "01";
            }

            if (_serverStatus == "01") {
                return "02";
            }

            if (string.IsNullOrEmpty(subjectID)) {
                return "11";
            }

            if (string.IsNullOrEmpty(subjectName)) {
                return "21";
            }

            if (int.TryParse(subjectID, out int subid)) {
                // The duplicate check is skipped before the first subject is named, because the
                // placeholder already holds id 0.
                if (GetSubjectIndex(subid) >= 0 && _firstSubjectAdded) {
                    return "12";
                }
                string message;

                // Once the placeholder is named, new subjects are appended and clients receive
                // "SA". Before that, the call renames index 0 and they receive "SU", the same code
                // UpdateSubject sends.
                if (_firstSubjectAdded) {
                    Subject newSub = new Subject(subid, subjectName, subjectDOB);
                    SBIncidentData.AllSubjects.Add(newSub);
                    message = "SA" + ServerHelper.MessageBreak + subjectID + ServerHelper.MessageBreak + subjectName + ServerHelper.MessageBreak + subjectDOB + ServerHelper.EndOfMessage;
                }
                else {
                    // The first call must use an id not above 0. For example AddSubject("3",
                    // "Alpha") on a fresh incident returns "10" and changes nothing.
                    if (subid > 0) {
                        return "10";
                    }
                    SBIncidentData.AllSubjects[0].Name = subjectName;
                    SBIncidentData.AllSubjects[0].DOB = subjectDOB;
                    _firstSubjectAdded = true;
                    message = "SU" + ServerHelper.MessageBreak + subjectID + ServerHelper.MessageBreak + subjectName + ServerHelper.MessageBreak + subjectDOB + ServerHelper.EndOfMessage;
                }
                // Data is written to disk before the broadcast, so the saved file already matches
                // what clients are told.
                DataAccess.WriteData(new SerializedData(SBIncidentData), 2);
                ServerHelper.SendToAll(message);
            }
            else {
                return "11";
            }

            return "00";
        }

        /// <summary>
        /// Used to update subject data within the SB.
        /// </summary>
        /// <param name="subjectID">The subject ID for a case</param>
        /// <param name="subjectName">The Subject's name</param>
        /// <param name="subjectDOB">The Subject's DOB (Can be empty)</param>
        /// <returns>
        /// List of return strings
        /// <br>"00" = Success </br>
        /// <br> "11" = Subject ID invalid or empty</br>
        /// <br> "13" = Subject ID not found</br>
        /// <br> "21" = Name is empty </br>
        /// </returns>
        public string UpdateSubject(string subjectID = "", string subjectName = "", string subjectDOB = "")
        {
            // Unlike AddSubject and SwitchActiveSubject, no server status is checked, so this also
            // edits and saves data before the listener is up.
            if (string.IsNullOrEmpty(subjectID)) {
                return "11";
            }

            if (string.IsNullOrEmpty(subjectName)) {
                return "21";
            }

            if (int.TryParse(subjectID, out int subid)) {
                int index = GetSubjectIndex(subid);
                if (index < 0) {
                    return "13";
                }

                // The subject's Id stays unchanged; only the name and DOB are replaced, and an
                // empty DOB clears it.
                SBIncidentData.AllSubjects[index].Name = subjectName;
                SBIncidentData.AllSubjects[index].DOB = subjectDOB;
                // Saved and then broadcast as "SU" to every client, in the same order AddSubject
                // uses.
                DataAccess.WriteData(new SerializedData(SBIncidentData), 2);
                ServerHelper.SendToAll("SU" + ServerHelper.MessageBreak + subjectID + ServerHelper.MessageBreak + subjectName + ServerHelper.MessageBreak + subjectDOB + ServerHelper.EndOfMessage);
            }
            else {
                return "11";
            }

            return "00";
        }
        #endregion

        #region Misc Functions
        /// <summary>
        /// Opens the various SituationBoard windows if they are closed
        /// </summary>
        public void OpenSBWindow(string windowtype)
        {
            // C = compiled view; A = archived view
            if (windowtype == "C") {
                // For "C", a running SituationBoard process gets its main window focused instead
                // of a second copy being started.
                System.Diagnostics.Process sbprocess = ServerHelper.IsProgramRunning(_incidentFolder);
                if (sbprocess != null) {
                    System.Windows.Automation.AutomationElement window = System.Windows.Automation.AutomationElement.FromHandle(sbprocess.MainWindowHandle);
                    window?.SetFocus();
                    return;
                }
            }

            // The window type is passed to the executable as its command-line argument.
            string fppath = Path.Combine(_incidentFolder, "SituationBoard.exe");
            try {
                System.Diagnostics.Process.Start(fppath, windowtype);
            }
            catch (Exception e) {
                // Failures are not thrown back over COM; they are kept in LastError, which also
                // logs them, for GetLastError to return.
                ServerHelper.LastError = $"Error during OpenSBWindow: <MESSAGE> - {e.Message}";
                return;
            }
        }


        /// <summary>
        /// Ends all TCP connections and stops recording
        /// </summary>
        public void EndIncident()
        {
            // The flag makes repeat calls do nothing; clearing it first stops the accept loop from
            // registering new clients while shutdown runs.
            if (_incidentActive) {
                _incidentActive = false;

                // Sends "ED" to every client, shuts their sockets down and closes the listener,
                // which ends the accept loop and each receive thread.
                ServerHelper.EndEvent(serverSocket);

                Logging.EndLogging();
                // Returning to "00" makes subject functions answer "01" until StartSBServer runs
                // again.
                _serverStatus = "00";
            }
        }

        /// <summary>
        /// Allows for online data to be saved offline
        /// </summary>
        /// <param name="exportPath">File path of where to save a copy of the situation board data</param>
        public bool ExportIncidentData(string exportPath)
        {
            // Works on the in-memory data even when no incident is active; see ExportData for the
            // folder layout it writes.
            return ServerHelper.ExportData(SBIncidentData, exportPath);
        }

        /// <summary>
        /// Used by external applications to directly query the current serve status
        /// </summary>
        /// <returns>
        /// <br> 00 = Not Started </br>
        /// <br> 01 = Started, not connected </br>
        /// <br> 02 = Active </br>
        /// </returns>
        public string GetServerStatus()
        {
            return _serverStatus;
        }

        /// <summary>
        /// Used to send how and if logs are stored
        /// </summary>
        public void SetLogFile(bool enabled, string filepath = "")
        {
            // Enabling always restarts logging at the given location and logs the current incident
            // folder.
            if (enabled) {
                Logging.loggingEnabled = enabled;
                Logging.SetLogFileLocation(filepath);
                Logging.StartLogging();
                Logging.Log("SB Filepath: " + _incidentFolder);
            }
            else {
                // EndLogging is called only when logging was enabled, so disabling twice does
                // nothing the second time.
                if (Logging.loggingEnabled) {
                    Logging.EndLogging();
                }
                Logging.loggingEnabled = enabled;
            }
        }

        /// <summary>
        /// Gives the last string error from the server or SB (If that data is being saved)
        /// </summary>
        public string GetLastError()
        {
            return ServerHelper.LastError;
        }
        #endregion

        //TCP HANDLING
        #region TCP Handling
        private bool ProcessTCPMessage(string message, Socket clientsocket)
        {
            // Returns true when the caller should echo the message unchanged to every other
            // client, and false when it was rejected or this method already sent its own replies.
            if (string.IsNullOrEmpty(message)) {
                return false;
            }
            // Field 0 is the two-letter command and the rest are its arguments; DataBreak splits
            // fields further where a command needs that.
            string[] substrings = message.Split(new string[] { ServerHelper.MessageBreak }, StringSplitOptions.None);
            // Reply template for messages sent only to the requester; index 1 is filled with the
            // text before SendToClient sends it.
            string[] serverMessageACK = new string[] { "ME", "" };

            // Commands that change state fall through to the final return true so they are
            // relayed; request-style commands return false.
            switch (substrings[0]) {
                // Fields are subject id, box id, and "START" or "ENDED". The edit flag is kept
                // only in memory, never written, and relayed to the other clients.
                case "BT":
                    int subid;
                    int boxid;
                    bool s1ToInt = int.TryParse(substrings[1], out subid);
                    bool s2ToInt = int.TryParse(substrings[2], out boxid);

                    bool beingEdited;
                    // Any third field other than these two words rejects the message, so it is
                    // neither applied nor relayed.
                    if(substrings[3] == "ENDED") {
                        beingEdited = false;
                    } else if(substrings[3] == "START") {
                        beingEdited = true;
                    } else {
                        Logging.Log($"TCP Message Error: <MESSAGE> - {message}");
                        return false;
                    }

                    if (s1ToInt && s2ToInt) {
                        int subIndex = GetSubjectIndex(subid);
                        SBIncidentData.AllSubjects[subIndex].Boxes[boxid].BeingEdited = beingEdited;
                    }
                    else {
                        Logging.Log($"TCP Message Error: <MESSAGE> - {message}");
                        return false;
                    }
                    break;
                // Fields are subject id, box id and the box text; the text is saved to disk and
                // relayed.
                case "BU":
                    if (int.TryParse(substrings[1], out subid) && int.TryParse(substrings[2], out boxid)) {
                        string tempContent = substrings[3];

                        // Box text may itself contain MessageBreak, so the extra fields are joined
                        // back. For example "BU:~~:1:~~:2:~~:a:~~:b" stores "a:~~:b".
                        if (substrings.Length > 4) {
                            for (int i = 4, l = substrings.Length; i < l; i++) {
                                tempContent += ServerHelper.MessageBreak + substrings[i];
                            }
                        }

                        int index = GetSubjectIndex(subid);
                        SBIncidentData.AllSubjects[index].Boxes[boxid].Text = tempContent;
                        DataAccess.WriteData(new SerializedData(SBIncidentData), 2);
                    }
                    else {
                        Logging.Log($"TCP Message Error: <MESSAGE> - {message}");
                        return false;
                    }
                    break;
                // Fields are box id and one field of DataBreak-separated style values; the style
                // goes into the shared Boxes list, not a subject's boxes.
                case "BS":
                    if (int.TryParse(substrings[1], out boxid)) {
                        // Values 0 to 10 match SetBoxStyle's parameters in order; 5 and 10 are the
                        // header and main font sizes and must parse as integers, and more than 11
                        // values rejects the message.
                        string[] boxstyledata = substrings[2].Split(new string[] { ServerHelper.DataBreak }, StringSplitOptions.None);
                        if (boxstyledata.Length > 11) {
                            Logging.Log($"Invalid Box Style Data: <MESSAGE> - {message}");
                            return false;
                        }
                        if (!int.TryParse(boxstyledata[5], out int head_fsize)) {
                            Logging.Log($"Invalid head_font_size: <MESSAGE> - {message}");
                            return false;
                        }
                        if (!int.TryParse(boxstyledata[10], out int main_fsize)) {
                            Logging.Log($"Invalid main_font_size: <MESSAGE> - {message}");
                            return false;
                        }
                        // Style is saved to disk and the message is then relayed, so other clients
                        // apply the same values.
                        SBIncidentData.Boxes[boxid].SetBoxStyle(boxstyledata[0], boxstyledata[1], boxstyledata[2], boxstyledata[3], boxstyledata[4], head_fsize, boxstyledata[6], boxstyledata[7], boxstyledata[8], boxstyledata[9], main_fsize);
                        DataAccess.WriteData(new SerializedData(SBIncidentData), 2);
                    }
                    else {
                        Logging.Log($"TCP Message Error: <MESSAGE> - {message}");
                        return false;
                    }
                    break;
                // Each field after the command is one column of six DataBreak values: visible,
                // box1, box2, width, top and bottom.
                case "LO":
                    List<Column> newLayout = new List<Column>();
                    // Columns are built in a new list and assigned only after all fields parse, so
                    // one bad column leaves the old layout untouched and nothing is relayed.
                    for (int l = 1; l < substrings.Length; l++) {
                        string[] parsedItems = substrings[l].Split(new string[] { ServerHelper.DataBreak }, StringSplitOptions.None);
                        if (!int.TryParse(parsedItems[0], out int visible)) {
                            return false;
                        }
                        if (!int.TryParse(parsedItems[1], out int box1)) {
                            return false;
                        }
                        if (!double.TryParse(parsedItems[3], out double width)) {
                            return false;
                        }
                        if (!double.TryParse(parsedItems[4], out double top)) {
                            return false;
                        }
                        if (!double.TryParse(parsedItems[5], out double bottom)) {
                            return false;
                        }

                        Column newcol = new Column();
                        newcol.Visible = visible;
                        newcol.WidthValue = width;
                        newcol.TopValue = top;
                        newcol.BottomValue = bottom;
                        newcol.Box1 = box1;

                        // Box2 is optional; a value that is not an integer, such as the "NULL"
                        // that GL and SendCurrentData write for an empty slot, leaves it unset.
                        if (int.TryParse(parsedItems[2], out int box2)) {
                            newcol.Box2 = box2;
                        }

                        newLayout.Add(newcol);
                    }

                    // The new layout replaces the old one completely, is saved, and is relayed to
                    // the other clients.
                    SBIncidentData.PrimaryLayout = newLayout;
                    DataAccess.WriteData(new SerializedData(SBIncidentData), 2);
                    break;
                // Answers only the requester with an "LO" message in the same column format the LO
                // case parses, so a client can send it back unchanged.
                case "GL":
                    if (ServerHelper.IsProgramRunning(_incidentFolder) != null) {
                        string layoutmessage = "LO";
                        // Columns are separated by MessageBreak and their values by DataBreak; an
                        // unset Box2 is written as "NULL".
                        foreach (Column col in SBIncidentData.PrimaryLayout) {
                            layoutmessage += ServerHelper.MessageBreak + col.Visible.ToString() + ServerHelper.DataBreak + col.Box1.ToString() + ServerHelper.DataBreak;
                            if (col.Box2 != null) {
                                layoutmessage += col.Box2.ToString();
                            }
                            else {
                                layoutmessage += "NULL";
                            }
                            layoutmessage += ServerHelper.DataBreak + col.WidthValue.ToString() + ServerHelper.DataBreak + col.TopValue.ToString() + ServerHelper.DataBreak + col.BottomValue.ToString();
                        }
                        layoutmessage += ServerHelper.EndOfMessage;
                        byte[] layoutbuffer = Encoding.UTF8.GetBytes(layoutmessage);
                        clientsocket.Send(layoutbuffer, SocketFlags.None);
                    }
                    else {
                        serverMessageACK[1] = "Primary Situation Board not running";
                        ServerHelper.SendToClient(clientsocket, serverMessageACK);
                    }
                    // Returns false so the request itself is never relayed.
                    return false;
                // Stores the current boxes as defaults through DataAccess and confirms to the
                // requester with an "ME" reply.
                case "SD":
                    DataAccess.SaveDefaultBoxes(SBIncidentData, clientsocket);
                    serverMessageACK[1] = "Default boxes saved";
                    ServerHelper.SendToClient(clientsocket, serverMessageACK);
                    return false;
                // Replaces every box with a copy of the stored defaults and announces them to all
                // clients in one "AB" message.
                case "LD":
                    SBIncidentData.Boxes.Clear();
                    string addboxes = "AB";
                    foreach (Box newbox in DataAccess.DefaultBoxes) {
                        // Clones are stored so later style edits to incident boxes do not change
                        // the default list.
                        SBIncidentData.Boxes.Add((Box)newbox.Clone());
                        addboxes += ServerHelper.GetBoxDataMessageString(newbox);
                    }
                    addboxes += ServerHelper.EndOfMessage;
                    DataAccess.WriteData(new SerializedData(SBIncidentData), 2);
                    // Sent to every client, the requester included, which is why false is returned
                    // below instead of relaying the "LD" request.
                    ServerHelper.SendToAll(addboxes);
                    serverMessageACK[1] = "Default boxes loaded";
                    ServerHelper.SendToClient(clientsocket, serverMessageACK);
                    return false;
                // Field 1 names the setting and field 2 is compared with "True", the form
                // bool.ToString produces in SendCurrentData.
                case "ST":
                    bool state = (substrings[2] == "True");
                    if (substrings[1] == "O1") {
                        _sbsettings.ApplyLayoutToAll = state;
                        // Turning O1 on also turns off both satellite permissions; turning it off
                        // leaves them as they are.
                        if (state) {
                            _sbsettings.SatelliteCanEditBoxes = false;
                            _sbsettings.SatelliteCanSetLayout = false;
                        }
                    }
                    if (substrings[1] == "O2") {
                        _sbsettings.SatelliteCanSetLayout = state;
                    }
                    if (substrings[1] == "O3") {
                        _sbsettings.SatelliteCanEditBoxes = state;
                    }
                    // Settings are saved and the message is relayed; an unknown setting name is
                    // still saved unchanged and relayed.
                    DataAccess.WriteData(_sbsettings, 0);
                    break;
                // Sends the full current state to the requester only; see SendCurrentData.
                case "RC":
                    ServerHelper.SendCurrentData(clientsocket, SBIncidentData, _activeSubject, _sbsettings);
                    return false;
                // Unknown commands are not read at all and are relayed unchanged to the other
                // clients.
                default:
                    return true;
            }

            return true;
        }

        /// <summary>
        /// Scans the subjects for a matching id and returns its list index, or -1 when none
        /// matches, which callers check before indexing.
        /// </summary>
        private int GetSubjectIndex(int subid)
        {
            int f = -1;
            foreach (Subject tsub in SBIncidentData.AllSubjects) {
                if (tsub.Id == subid) {
                    f = SBIncidentData.AllSubjects.IndexOf(tsub);
                }
            }

            return f;
        }
        #endregion

        #region Preinitialization functions
        /// <summary>
        /// Lets the accept loop read the flag that EndIncident clears.
        /// </summary>
        private bool IsIncidentActive()
        {
            return _incidentActive;
        }

        //OVERLOAD/DELAY PROTECTION
        private void Enqueue(Message job)
        {
            // The check and the flag change happen under the same lock as the worker's empty
            // check, so a message added while the worker is exiting still gets a worker.
            lock (MessageQueue) {
                MessageQueue.Enqueue(job);

                // if the queue is not currently running
                if (!_messageQueueRunning) {
                    // toggle the bool to true
                    _messageQueueRunning = true;

                    // fire off the queue on our thread
                    ThreadPool.UnsafeQueueUserWorkItem(ProcessQueuedItems, null);
                }
            }
        }

        /// <summary>
        /// Drains the queue one message at a time; messages for which ProcessTCPMessage returns
        /// true are sent, with their terminator, to every client except the sender.
        /// </summary>
        private void ProcessQueuedItems(object ignored)
        {
            while (true) {
                // get the next item in the queue
                Message dequeued;
                // Only the dequeue is locked; processing runs outside the lock so receive threads
                // can keep queuing.
                lock (MessageQueue) {
                    // if the queue has been emptied
                    if (MessageQueue.Count == 0) {
                        // toggle the bool to false
                        _messageQueueRunning = false;
                        // exit the loop
                        break;
                    }

                    dequeued = MessageQueue.Dequeue();
                }

                // process the item
                try {
                    // The terminator is removed only for parsing; the untouched text is what gets
                    // relayed.
                    if (ProcessTCPMessage(dequeued.MessageContents.Replace(ServerHelper.EndOfMessage, ""), dequeued.Client)) {
                        byte[] buffer = Encoding.UTF8.GetBytes(dequeued.MessageContents);
                        // Holding the list lock keeps connections from being added or removed
                        // while the relay loops over them.
                        lock (ServerHelper.ClientSockets) {
                            foreach (Socket cs in ServerHelper.ClientSockets) {
                                if (cs != dequeued.Client) {
                                    cs.Send(buffer, SocketFlags.None);
                                }
                            }
                        }
                    }
                }
                catch (Exception e) {
                    // The flag stays true here, so the replacement worker queued next becomes the
                    // only one and Enqueue does not start another.
                    Logging.Log($"TCP Message Error: <MESSAGE> - {dequeued.MessageContents} - {e.Message}");
                    // only if an exception occurs, fire off a new thread to carry on with the queue in place of this one
                    ThreadPool.UnsafeQueueUserWorkItem(ProcessQueuedItems, null);
                    break;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds the message framing strings, the shared client list and helpers for sending, unpacking
    /// and exporting. All messages are UTF-8 text: fields separated by MessageBreak, sub-values by
    /// DataBreak, and each message ended by EndOfMessage.
    /// </summary>
    internal static class ServerHelper
    {
        /// <summary>
        /// Receivers split the stream on this text, so it must not appear inside any field.
        /// </summary>
        public static readonly string EndOfMessage = "<|EOM|>";
        public static readonly string MessageBreak = ":~~:";  // Non regex character is not present in common speech
        public static readonly string DataBreak = ":><:";  // Different to separate string arrays
        private static string _lastError = "";

        /// <summary>
        /// Bytes of an acknowledgement marker, framed differently from the EndOfMessage messages.
        /// </summary>
        public static readonly byte[] AckMessage = Encoding.UTF8.GetBytes(@"<|ACK|>");
        /// <summary>
        /// Used by SendCurrentData for its layout check; StartSBServer overwrites this default.
        /// </summary>
        public static string IncidentFolder { get; set; } = ".\\";
        /// <summary>
        /// Shared by the accept loop, the receive threads, the queue worker and the send helpers;
        /// every use locks the list itself.
        /// </summary>
        public static List<Socket> ClientSockets { get; } = new List<Socket>();

        /// <summary>
        /// Setting a value also logs it, so each recorded error reaches the log as well.
        /// </summary>
        public static string LastError
        {
            get { return _lastError; }
            set { _lastError = value; Logging.Log(value); }
        }

        /// <summary>
        /// Sends while holding the list lock; an exception from one Send stops the loop and reaches
        /// the caller.
        /// </summary>
        public static void SendToAll(string message)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(message);
            lock (ClientSockets) {
                foreach (Socket s in ClientSockets) {
                    s.Send(buffer, SocketFlags.None);
                }
            }
        }

        /// <summary>
        /// Expects a two-element array of command and text. For example {"ME", "Default boxes
        /// saved"} becomes "ME:~~:Default boxes saved&lt;|EOM|&gt;".
        /// </summary>
        public static void SendToClient(Socket client, string[] message)
        {
            string msg = message[0] + MessageBreak + message[1] + EndOfMessage;
            byte[] buffer = Encoding.UTF8.GetBytes(msg);
            client.Send(buffer, SocketFlags.None);
        }

        /// <summary>
        /// Builds one "CD" snapshot for a single client: each subject as an SJ part and a BD part,
        /// then AS, one BS per box, ST, and the layout columns.
        /// </summary>
        public static void SendCurrentData(Socket clientsocket, IncidentData incidentData, int activeSubject, Settings settings)
        {
            // Every part after CD ends with MessageBreak except ST; each LC column instead adds
            // one before itself, so no empty field appears at the end.
            string datamessage = "CD" + MessageBreak;

            foreach (Subject subject in incidentData.AllSubjects) {
                datamessage += "SJ" + DataBreak + subject.Id.ToString() + DataBreak + subject.Name + DataBreak + subject.DOB + MessageBreak;

                datamessage += "BD";
                foreach (BoxData tbd in subject.Boxes) {
                    datamessage += DataBreak + tbd.BoxID.ToString() + DataBreak + tbd.Text;
                }
                datamessage += MessageBreak;
            }

            // The active subject is sent as its id, as set by SwitchActiveSubject.
            datamessage += "AS" + DataBreak + activeSubject.ToString() + MessageBreak;

            //Box layout information
            foreach (Box b in incidentData.Boxes) {
                datamessage += "BS" + DataBreak + b.BoxID.ToString() + DataBreak + b.Title + DataBreak + b.Head_BG + DataBreak + b.Head_Color + DataBreak + b.Head_Font + DataBreak + b.Head_Font_Weight + DataBreak + b.Head_Font_Size.ToString() + DataBreak + b.Main_BG + DataBreak + b.Main_Color + DataBreak + b.Main_Font + DataBreak + b.Main_Font_Weight + DataBreak + b.Main_Font_Size.ToString() + MessageBreak;
            }

            // Settings are written with bool.ToString, giving "True" or "False", the form the ST
            // command compares against.
            datamessage += "ST" + DataBreak + settings.ApplyLayoutToAll.ToString() + DataBreak + settings.SatelliteCanSetLayout.ToString() + DataBreak + settings.SatelliteCanEditBoxes.ToString();

            // Layout columns are included only while a SituationBoard process is running;
            // otherwise the snapshot ends at ST.
            if (ServerHelper.IsProgramRunning(IncidentFolder) != null) {
                foreach (Column tempCol in incidentData.PrimaryLayout) {
                    datamessage += MessageBreak + "LC" + DataBreak + tempCol.Visible.ToString() + DataBreak + tempCol.Box1.ToString() + DataBreak;
                    if (tempCol.Box2 != null) {
                        datamessage += tempCol.Box2.ToString();
                    }
                    else {
                        datamessage += "NULL";
                    }
                    datamessage += DataBreak + tempCol.WidthValue.ToString() + DataBreak + tempCol.TopValue.ToString() + DataBreak + tempCol.BottomValue.ToString();
                }
            }
            datamessage += EndOfMessage;
            byte[] buffer = Encoding.UTF8.GetBytes(datamessage);
            clientsocket.Send(buffer, SocketFlags.None);
        }

        /// <summary>
        /// Sends "ED" to every client, shuts its socket down so its receive thread sees the end and
        /// closes it, empties the list, then closes the listener if one was passed.
        /// </summary>
        public static void EndEvent(Socket serverSocket = null)
        {
            byte[] buffer;
            buffer = Encoding.UTF8.GetBytes("ED" + EndOfMessage);

            lock (ClientSockets) {
                foreach (Socket s in ClientSockets) {
                    // A Send exception here stops the loop before the list is cleared and the
                    // listener is closed.
                    s.Send(buffer, SocketFlags.None);
                    // Each connection's own thread then sees it end and closes it
                    s.Shutdown(SocketShutdown.Both);
                }
                // Cleared inside the lock, so the receive threads' later Remove calls find
                // nothing.
                ClientSockets.Clear();
            }
            // Closing the listener makes a pending AcceptAsync throw, which ends the accept loop.
            serverSocket?.Close();
        }

        /// <summary>
        /// Ensures destinationDir holds a SituationBoard folder with its executable by unpacking
        /// SB.zip from the current working directory when it is missing.
        /// </summary>
        public static bool CopySituationBoard(string destinationDir)
        {
            DirectoryInfo destinationDirectory = new DirectoryInfo(destinationDir);
            try {
                if (!destinationDirectory.Exists) {
                    Directory.CreateDirectory(destinationDir);
                }
                // An executable already in place counts as success and nothing is unpacked, so an
                // existing copy is never overwritten.
                if (File.Exists(Path.Combine(destinationDir, @"SituationBoard\SituationBoard.exe"))) {
                    return true;
                }

                // The zip is looked up relative to the process's working directory, not the
                // incident folder.
                string zippath = Path.Combine(Directory.GetCurrentDirectory(), "SB.zip");
                Logging.Log("Looking for situationboard in: " + zippath);
                if (File.Exists(zippath)) {
                    System.IO.Compression.ZipFile.ExtractToDirectory(zippath, destinationDir);
                }
                else {
                    // A missing zip returns false without setting LastError; only exceptions are
                    // recorded there.
                    return false;
                }
            }
            catch (Exception e) {
                LastError = $"Error unzipping Situation Board: <MESSAGE> - {e.Message}";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the first running process named SituationBoard, or null when none is running.
        /// </summary>
        public static System.Diagnostics.Process IsProgramRunning(string path)
        {
            System.Diagnostics.Process incidentProcess = null;
            // Processes are matched by name only; when several are running, whichever
            // GetProcessesByName lists first is returned.
            System.Diagnostics.Process[] pname = System.Diagnostics.Process.GetProcessesByName("SituationBoard");
            foreach (System.Diagnostics.Process px in pname) {
                incidentProcess = px;
                break;
            }

            return incidentProcess;
        }

        /// <summary>
        /// Returns one box as a MessageBreak-led field of twelve DataBreak values, in the same
        /// order as the BS parts of SendCurrentData, so several boxes can be appended to one "AB"
        /// message.
        /// </summary>
        public static string GetBoxDataMessageString(Box box)
        {
            return MessageBreak + box.BoxID.ToString() + DataBreak + box.Title + DataBreak + box.Head_BG + DataBreak + box.Head_Color + DataBreak + box.Head_Font + DataBreak + box.Head_Font_Weight + DataBreak + box.Head_Font_Size.ToString() + DataBreak + box.Main_BG + DataBreak + box.Main_Color + DataBreak + box.Main_Font + DataBreak + box.Main_Font_Weight + DataBreak + box.Main_Font_Size.ToString();
        }

        /// <summary>
        /// Writes a self-contained copy: unpacks SituationBoard into filepath if needed, then
        /// serializes the incident data as SBData.xml inside its SituationBoard folder.
        /// </summary>
        public static bool ExportData(IncidentData incidentData, string filepath)
        {
            bool success = false;
            // If unpacking fails, nothing is written and false is returned.
            if (CopySituationBoard(filepath)) {

                string SBpath = Path.Combine(filepath, "SituationBoard" + '\\');
                SBpath = Path.Combine(SBpath, "SBData.xml");
                SerializedData objectData = new SerializedData(incidentData);
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(SerializedData));

                try {
                    using (TextWriter writer = new StreamWriter(SBpath)) {
                        xmlSerializer.Serialize(writer, objectData);
                    }
                    // Set only after the writer is disposed, so true means the XML file was fully
                    // written; write errors are logged and give false.
                    success = true;
                }
                catch (Exception e) {
                    Logging.Log($"Error writing data file: <Message> - {e.Message}");
                }
            }

            return success;
        }
    }

    

}
