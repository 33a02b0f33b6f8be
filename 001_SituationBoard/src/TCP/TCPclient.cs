/*
 * Keeps one TCP connection to the server and turns its messages into changes in the subject, box
 * and selected-subject stores and the static HelperStore. StartTCP connects, starts a background
 * reader and sends RC; the server answers with CD, which ReadCurrentData uses to rebuild the
 * subjects, box texts, styles, settings and layout. Receive cuts the byte stream into messages at
 * the end marker and queues each one to the UI thread, where HandleMessage chooses the action by
 * the message's first field. SendMessage and SendBoxStyle write framed messages on the same
 * socket. Each change to the connected or connecting flag is reported to
 * TCPManager.UpdateTCPStatus.
 */
using SituationBoard.Models;
using SituationBoard.Stores;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;

namespace SituationBoard.TCP
{
    /// <summary>
    /// The board's side of the server protocol. A message is its fields joined by ":~~:" and ends
    /// with "<|EOM|>"; the parts of one field are split by ":><:". Received messages are handled on
    /// the UI thread.
    /// </summary>
    public class TCPclient
    {
        /// <summary>
        /// Ends every message in both directions; Receive keeps any text after the last marker
        /// until more bytes arrive.
        /// </summary>
        private const string EndOfMessage = "<|EOM|>";
        /// <summary>
        /// Separates the top-level fields; BU joins its text back together with it, so a box text
        /// that contains this marker still arrives whole.
        /// </summary>
        private const string MessageBreak = ":~~:";
        /// <summary>
        /// Separates the parts inside one field, such as the eleven style values of a box or the
        /// six values of a column.
        /// </summary>
        private const string DataBreak = ":><:";

        private readonly AllSubjectsStore _allSubjectsStore;
        private readonly BoxStore _boxStore;
        private readonly SelectedSubjectStore _selectedSubjectStore;
        /// <summary>
        /// Null until StartTCP runs; SendMessage touches it only after its TCPConnected check.
        /// </summary>
        private Socket? _socket;

        /// <summary>
        /// Cleared by StopTCP and by the reader thread when the connection ends; SendMessage drops
        /// messages while it is false.
        /// </summary>
        private bool _tcpConnected = false;
        public bool TCPConnected
        {
            get { return _tcpConnected; }
            // The setter runs on whichever thread assigns it, including the reader thread at the
            // end of Receive.
            private set
            {
                _tcpConnected = value;
                TCPManager.UpdateTCPStatus();
            }
        }

        /// <summary>
        /// True only for the length of the Connect call in StartTCP.
        /// </summary>
        private bool _tcpConnecting = false;
        public bool TCPConnecting
        {
            get { return _tcpConnecting; }
            private set
            {
                _tcpConnecting = value;
                TCPManager.UpdateTCPStatus();
            }
        }

        public TCPclient(AllSubjectsStore allSubjectsStore, BoxStore boxStore, SelectedSubjectStore selectedSubjectStore)
        {
            _allSubjectsStore = allSubjectsStore;
            _boxStore = boxStore;
            _selectedSubjectStore = selectedSubjectStore;
        }

        /// <summary>
        /// Connects to TCPManager.ServerIP and asks the server for its current data; false when the
        /// connection fails.
        /// </summary>
        public bool StartTCP()
        {
            TCPLogging.StartLogging();
            TCPConnecting = true;
            try
            {
                // The socket takes its address family from the server address, so an IPv4 or an
                // IPv6 address can be used.
                _socket = new Socket(TCPManager.ServerIP.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                _socket.Connect(TCPManager.ServerIP);
            }
            catch (SocketException ex)
            {
                // Only a SocketException is caught here; the finally block still clears
                // TCPConnecting before false is returned.
                TCPLogging.Log($"Connection to {TCPManager.ServerIP} failed: <MESSAGE> - {ex.Message}");
                return false;
            }
            finally
            {
                TCPConnecting = false;
            }

            // Must be set before the RC request below, because SendMessage drops everything while
            // TCPConnected is false.
            TCPConnected = true;
            TCPLogging.Log($"Connected to {TCPManager.ServerIP}");
            // A background thread does not keep the process alive when the application exits.
            new Thread(Receive) { IsBackground = true }.Start();
            // RC asks the server for its current data; the CD reply is handled by ReadCurrentData.
            SendMessage(new string[] { "RC" });
            return true;
        }

        public void StopTCP()
        {
            // Closing the socket makes the blocking Receive call on the reader thread fail, and
            // that thread then ends.
            _socket?.Close();
            TCPConnected = false;
            TCPLogging.EndLogging();
        }

        public void SendMessage(string[] message)
        {
            if (!TCPConnected)
            {
                return;
            }

            try
            {
                // Example: { "SS", "2" } is sent as the UTF-8 bytes of "SS:~~:2<|EOM|>".
                _socket!.Send(Encoding.UTF8.GetBytes(string.Join(MessageBreak, message) + EndOfMessage));
            }
            catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
            {
                TCPLogging.Log($"Error sending message: <MESSAGE> - {ex.Message}");
            }
        }

        /// <summary>
        /// Sends the style fields in the order the server's BS case reads them, sizes as whole
        /// numbers.
        /// </summary>
        public void SendBoxStyle(Box box)
        {
            // The sizes are cast to int, so any fraction is dropped: 14.7 is sent as 14.
            string style = string.Join(DataBreak, box.Title, box.Head_BG, box.Head_Color, box.Head_Font, box.Head_Font_Weight, ((int)box.Head_Font_Size).ToString(),
                box.Main_BG, box.Main_Color, box.Main_Font, box.Main_Font_Weight, ((int)box.Main_Font_Size).ToString());
            SendMessage(new string[] { "BS", box.BoxID.ToString(), style });
        }

        private void Receive()
        {
            byte[] buffer = new byte[4096];
            char[] chars = new char[buffer.Length];
            // The decoder holds the bytes of a UTF-8 character that is split across two reads and
            // completes it on the next call.
            Decoder decoder = Encoding.UTF8.GetDecoder();
            string received = "";
            try
            {
                int count;
                // Receive returns 0 once the server has closed its side, which ends the loop
                // without an exception.
                while ((count = _socket!.Receive(buffer)) > 0)
                {
                    received += new string(chars, 0, decoder.GetChars(buffer, 0, count, chars, 0));
                    int end;
                    // One read can hold several messages or only part of one. Example:
                    // "SS:~~:2<|EOM|>BU:~~:" queues "SS:~~:2" and keeps "BU:~~:" for the next
                    // read.
                    while ((end = received.IndexOf(EndOfMessage, StringComparison.Ordinal)) >= 0)
                    {
                        string message = received.Substring(0, end);
                        received = received.Substring(end + EndOfMessage.Length);
                        // BeginInvoke queues the call without waiting, so reading goes on while
                        // messages are handled in order on the UI thread.
                        Application.Current?.Dispatcher.BeginInvoke(() => HandleMessage(message));
                    }
                }
            }
            catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
            {
                TCPLogging.Log($"Connection lost: <MESSAGE> - {ex.Message}");
            }
            TCPConnected = false;
        }

        private void HandleMessage(string message)
        {
            string[] fields = message.Split(MessageBreak);
            // A missing field, a bad number, an unknown subject id or an out-of-range box index is
            // logged together with the message, and the message is dropped. Unknown codes do
            // nothing.
            try
            {
                switch (fields[0])
                {
                    case "CD":
                        ReadCurrentData(fields);
                        break;
                    case "SA":
                        _allSubjectsStore.AddSubject(new Subject(int.Parse(fields[1]), fields[2], fields[3]));
                        break;
                    case "SU":
                        // A change to the selected subject goes through its store; any other
                        // subject is changed in place.
                        Subject subject = FindSubject(fields[1]);
                        if (subject == _selectedSubjectStore.SelectedSubject)
                        {
                            _selectedSubjectStore.UpdateSelectedSubject(fields[2], fields[3]);
                        }
                        else
                        {
                            subject.Name = fields[2];
                            subject.DOB = fields[3];
                        }
                        break;
                    case "SS":
                        _selectedSubjectStore.SelectedSubject = FindSubject(fields[1]);
                        break;
                    case "BT":
                        // Fields are subject id, box index and state; any state other than START
                        // ends editing.
                        FindSubject(fields[1]).Boxes[int.Parse(fields[2])].BeingEdited = fields[3] == "START";
                        break;
                    case "BU":
                        // The text is every field from the fourth on.
                        FindSubject(fields[1]).Boxes[int.Parse(fields[2])].SetText(string.Join(MessageBreak, fields.Skip(3)));
                        break;
                    case "BS":
                        // The second field holds all eleven style parts of one box.
                        SetBoxStyle(int.Parse(fields[1]), fields[2].Split(DataBreak));
                        _boxStore.NotifyBoxesUpdated();
                        break;
                    case "AB":
                        // Each field after the code is one box: its id followed by its eleven
                        // style parts. One notification follows once all of them are set.
                        foreach (string box in fields.Skip(1))
                        {
                            string[] parts = box.Split(DataBreak);
                            SetBoxStyle(int.Parse(parts[0]), parts[1..]);
                        }
                        _boxStore.NotifyBoxesUpdated();
                        break;
                    case "LO":
                        // Each field is one column in the format that ReadColumn reads.
                        HelperStore.PrimaryLayoutUpdated(fields.Skip(1).Select(column => ReadColumn(column.Split(DataBreak))).ToList());
                        break;
                    case "ST":
                        // Any value other than exactly "True" counts as false.
                        bool state = fields[2] == "True";
                        switch (fields[1])
                        {
                            case "O1":
                                HelperStore.ApplyLayoutToAll = state;
                                // Turning O1 on also removes both satellite rights; turning it off
                                // leaves them as they are.
                                if (state)
                                {
                                    HelperStore.SatelliteCanSetLayout = false;
                                    HelperStore.SatelliteCanEditBoxes = false;
                                }
                                break;
                            case "O2":
                                HelperStore.SatelliteCanSetLayout = state;
                                break;
                            case "O3":
                                HelperStore.SatelliteCanEditBoxes = state;
                                break;
                        }
                        // Sent after every ST, including one with an unknown option.
                        HelperStore.NotifyOptionsUpdated();
                        break;
                    case "ME":
                        MessageBox.Show(Application.Current.MainWindow, fields[1], App.MessageBoxTitle);
                        break;
                    case "ED":
                        StopTCP();
                        break;
                    case "PO":
                        HelperStore.VisibleBoxes.Clear();
                        HelperStore.NotifyVisibleBoxesChanged();
                        break;
                }
            }
            catch (Exception ex)
            {
                TCPLogging.Log($"TCP Message Error: <MESSAGE> - {message} - {ex.Message}");
            }
        }

        /// <summary>
        /// The CD reply: subjects (SJ, each followed by its box texts BD), the active subject (AS),
        /// box styles (BS), settings (ST) and, while the primary board runs, its columns (LC).
        /// </summary>
        private void ReadCurrentData(string[] fields)
        {
            List<Column> layout = new List<Column>();
            // Holds the subject from the latest SJ field, so that each following BD fills that
            // subject's boxes.
            Subject? subject = null;
            // The list is emptied first, so the subjects from CD replace every subject held so
            // far.
            _allSubjectsStore.AllSubjects.Clear();
            foreach (string field in fields.Skip(1))
            {
                string[] parts = field.Split(DataBreak);
                switch (parts[0])
                {
                    case "SJ":
                        subject = new Subject(int.Parse(parts[1]), parts[2], parts[3]);
                        _allSubjectsStore.AddSubject(subject);
                        break;
                    case "BD":
                        // The parts after BD are pairs of box index and text; an odd last part is
                        // left out. Example: BD, 4, "x", 9, "y" sets the texts of boxes 4 and 9.
                        for (int i = 1; i + 1 < parts.Length; i += 2)
                        {
                            // A BD field before any SJ meets a null subject and throws;
                            // HandleMessage logs it and the rest of the reply goes unread.
                            subject!.Boxes[int.Parse(parts[i])].SetText(parts[i + 1]);
                        }
                        break;
                    case "AS":
                        _selectedSubjectStore.SelectedSubject = FindSubject(parts[1]);
                        break;
                    case "BS":
                        SetBoxStyle(int.Parse(parts[1]), parts[2..]);
                        break;
                    case "ST":
                        // The settings come in a fixed order: apply-to-all, then the satellite's
                        // layout right, then its editing right.
                        HelperStore.ApplyLayoutToAll = parts[1] == "True";
                        HelperStore.SatelliteCanSetLayout = parts[2] == "True";
                        HelperStore.SatelliteCanEditBoxes = parts[3] == "True";
                        break;
                    case "LC":
                        layout.Add(ReadColumn(parts[1..]));
                        break;
                }
            }

            // The stores are notified once, after the whole reply has been read.
            _boxStore.NotifyBoxesUpdated();
            HelperStore.NotifyOptionsUpdated();
            // A reply without LC fields leaves the current primary layout as it is.
            if (layout.Count > 0)
            {
                HelperStore.PrimaryLayoutUpdated(layout);
            }
            if (HelperStore.BaseWindowType == "C")
            {
                HelperStore.RequestLayout();
            }
        }

        private Subject FindSubject(string id)
        {
            // Throws when the id is not a number or when no subject has it; the exception reaches
            // the catch in HandleMessage.
            return _allSubjectsStore.AllSubjects.First(s => s.Id == int.Parse(id));
        }

        /// <summary>
        /// style holds the eleven fields after the box ID, as the server's BS case reads them.
        /// </summary>
        private void SetBoxStyle(int boxID, string[] style)
        {
            // Parts 5 and 10 are the two sizes and must parse as whole numbers; fewer than eleven
            // parts throw.
            _boxStore.BoxCollection[boxID].SetBoxStyle(style[0], style[1], style[2], style[3], style[4], int.Parse(style[5]),
                style[6], style[7], style[8], style[9], int.Parse(style[10]));
        }

        /// <summary>
        /// visible, box1, box2 or NULL, width, top, bottom: the column format of LO and LC.
        /// </summary>
        private static Column ReadColumn(string[] parts)
        {
            // A third part that is not a number, such as NULL, gives no second box. Example: 1, 5,
            // NULL, 2.5, 1, 1 gives visible 1, box 5, no second box and width 2.5.
            return new Column(int.Parse(parts[0]), int.Parse(parts[1]), int.TryParse(parts[2], out int box2) ? box2 : null)
            {
                WidthValue = double.Parse(parts[3]),
                TopValue = double.Parse(parts[4]),
                BottomValue = double.Parse(parts[5])
            };
        }
    }
}
