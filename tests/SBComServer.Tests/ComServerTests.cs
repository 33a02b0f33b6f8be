/*
 * Drives one running server through its host-facing methods and through the two boards connected
 * to it, and checks the codes that calls return, the messages that reach each board and the files
 * that the server writes. Every test shares the fixture's server and boards, so a board can still
 * hold messages from earlier tests; Expect passes over the ones that do not match. Subject 0,
 * added in the AddSubject test, is used by the tests after it. The EndIncidentLast orderer moves
 * only the EndIncident test to the end and keeps the other tests in their given order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace SBComServer.Tests
{
    /// <summary>
    /// The orderer is found through these strings, so they must match its class name and assembly
    /// name.
    /// </summary>
    [TestCaseOrderer("SBComServer.Tests.EndIncidentLast", "SBComServer.Tests")]
    public class ComServerTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// Same field separator as the boards use.
        /// </summary>
        private const string MessageBreak = ":~~:";
        private const string DataBreak = ":><:";
        private readonly ServerFixture _fixture;
        private readonly SBComServer _server;
        private readonly Board _primary;
        private readonly Board _satellite;

        public ComServerTests(ServerFixture fixture)
        {
            _fixture = fixture;
            _server = fixture.Server;
            _primary = fixture.Primary;
            _satellite = fixture.Satellite;
        }

        /// <summary>
        /// Any messages the primary receives before CD are passed over by Expect.
        /// </summary>
        private string[] RequestCurrentData()
        {
            _primary.Send("RC");
            return _primary.Expect("CD").Split(new[] { MessageBreak }, StringSplitOptions.None);
        }

        /// <summary>
        /// Read again at every use, so it shows what the server has saved so far.
        /// </summary>
        private string IncidentDataFile => File.ReadAllText(Path.Combine(_fixture.IncidentFolder, "SBData.xml"));

        /// <summary>
        /// Reads the log while the server's logging thread may still write to it, so it is opened
        /// shared for writing (Mono enforces share modes), and waits for text to arrive.
        /// </summary>
        private static string WaitForText(string path, string text)
        {
            string content = "";
            // Polls up to 100 times, 100 ms apart, for about ten seconds in all, and returns the
            // last read even if the text never appeared.
            for (int i = 0; i < 100 && !content.Contains(text); i++, Thread.Sleep(100)) {
                // Each attempt opens the file anew so that text written since the last attempt is
                // read.
                using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) {
                    content = reader.ReadToEnd();
                }
            }
            return content;
        }

        [Fact]
        public void StartSBServer_UnzipsTheBoardIntoTheIncidentFolder_Or04WithoutSBZip()
        {
            Assert.Equal("04", _fixture.StartWithoutZipResult);
            Assert.Equal("02", _fixture.StartResult);
            Assert.True(File.Exists(Path.Combine(_fixture.IncidentFolder, "SituationBoard.exe")));
            Assert.Equal("02", _server.GetServerStatus());
        }

        [Fact]
        public void AddSubject_SendsTheFirstAsSUAndLaterOnesAsSA_WithItsErrorCodes()
        {
            // A server that was never started gives 01; an empty id gives 11, an empty name 21 and
            // id 3 at this point 10.
            Assert.Equal("01", new SBComServer().AddSubject("0", "Jane Doe"));
            Assert.Equal("11", _server.AddSubject("", "Jane Doe"));
            Assert.Equal("21", _server.AddSubject("0", ""));
            Assert.Equal("10", _server.AddSubject("3", "Jane Doe"));

            Assert.Equal("00", _server.AddSubject("0", "Jane Doe", "1980-02-03"));
            // The first subject reaches the boards as SU for id 0.
            Assert.Equal("SU:~~:0:~~:Jane Doe:~~:1980-02-03", _satellite.Expect("SU:~~:0:~~:Jane Doe"));

            Assert.Equal("00", _server.AddSubject("1", "John Roe"));
            // A later subject goes out as SA; a missing date of birth leaves an empty last field.
            Assert.Equal("SA:~~:1:~~:John Roe:~~:", _primary.Expect("SA:~~:1:"));
            // Adding an existing id again gives 12.
            Assert.Equal("12", _server.AddSubject("1", "John Roe"));
        }

        [Fact]
        public void UpdateSubject_SendsSU_Or13ForAnUnknownId()
        {
            // Boards that come and go while the host updates take nothing from the others. They only
            // half-close: a reset connection would make Mono's RemoteEndPoint throw on the server.
            Task<List<TcpClient>> comeAndGo = Task.Run(() => {
                List<TcpClient> boards = new List<TcpClient>();
                // 300 boards connect 2 ms apart, and each half-closes right after connecting.
                for (int i = 0; i < 300; i++, Thread.Sleep(2)) {
                    boards.Add(new TcpClient("127.0.0.1", 4836));
                    boards.Last().Client.Shutdown(SocketShutdown.Send);
                }
                return boards;
            });
            // Every update made while boards come and go must still return 00.
            while (!comeAndGo.IsCompleted) {
                Assert.Equal("00", _server.UpdateSubject("0", "Jane Churn"));
            }

            Assert.Equal("00", _server.UpdateSubject("0", "Jane Renamed", "1980-02-04"));
            Assert.Equal("SU:~~:0:~~:Jane Renamed:~~:1980-02-04", _satellite.Expect("SU:~~:0:~~:Jane Renamed"));
            // 13 is returned for an id that no subject has.
            Assert.Equal("13", _server.UpdateSubject("77", "Nobody"));
        }

        [Fact]
        public void SwitchActiveSubject_SendsSS_Or13ForAnUnknownId()
        {
            Assert.Equal("00", _server.SwitchActiveSubject("0"));
            Assert.Equal("SS:~~:0", _satellite.Expect("SS"));
            Assert.Equal("13", _server.SwitchActiveSubject("77"));
        }

        [Fact]
        public void RC_IsAnsweredWithSubjectsBoxTextsActiveSubjectBoxStylesAndSettings()
        {
            // Waiting for the primary's copy shows that the server has taken the text in before RC
            // is sent.
            _satellite.Send("BU:~~:0:~~:4:~~:shown in CD");
            _primary.Expect("BU:~~:0:~~:4:");

            string[] fields = RequestCurrentData();

            // The BD field with the box texts directly follows its subject's SJ field.
            int subject = Array.FindIndex(fields, f => f.StartsWith("SJ:><:0:><:"));
            string[] boxTexts = fields[subject + 1].Split(new[] { DataBreak }, StringSplitOptions.None);
            Assert.Equal("BD", boxTexts[0]);
            // The BD code and ten pairs of index and text, one pair per box, make 21 parts.
            Assert.Equal(21, boxTexts.Length);
            // Pair k starts at part 1 + 2k, so box 4 sits at parts 9 and 10.
            Assert.Equal(new[] { "4", "shown in CD" }, boxTexts.Skip(9).Take(2));
            Assert.Single(fields, f => f.StartsWith("AS:><:"));
            // One BS field for each box id from 0 to 9, in order.
            Assert.Equal(Enumerable.Range(0, 10).Select(i => i.ToString()), fields.Where(f => f.StartsWith("BS:><:")).Select(f => f.Split(new[] { DataBreak }, StringSplitOptions.None)[1]));
            Assert.StartsWith("ST:><:", fields.Last());
        }

        [Fact]
        public void BoardEdits_ReachTheOtherBoard_AreKept_AndMalformedOnesAreDropped()
        {
            // The malformed state is dropped, so the first BT that the satellite sees is START.
            _primary.Send("BT:~~:0:~~:2:~~:MAYBE");
            _primary.Send("BT:~~:0:~~:2:~~:START");
            Assert.Equal("BT:~~:0:~~:2:~~:START", _satellite.Expect("BT"));

            _primary.Send("BU:~~:0:~~:2:~~:hello board");
            Assert.Equal("BU:~~:0:~~:2:~~:hello board", _satellite.Expect("BU:~~:0:~~:2:"));
            // The saved file must already hold the text once the satellite has received it.
            Assert.Contains("<Text>hello board</Text>", IncidentDataFile);

            // A message that fails (an unknown subject) holds up none of those after it, nor their order.
            _primary.Send(string.Join("<|EOM|>", Enumerable.Range(0, 20).Select(i => "BU:~~:77:~~:5:~~:lost<|EOM|>BU:~~:0:~~:5:~~:" + i)));
            for (int i = 0; i < 20; i++) {
                Assert.Equal("BU:~~:0:~~:5:~~:" + i, _satellite.Expect("BU:~~:0:~~:5:"));
            }

            // A head size of "big" is not a number, so this style is dropped and only the next one
            // is relayed.
            _satellite.Send("BS:~~:3:~~:Threats:><:#FF0000:><:#FFFFFF:><:Arial:><:Bold:><:big:><:#000000:><:#FFFFFF:><:Arial:><:Regular:><:16");
            _satellite.Send("BS:~~:3:~~:Threats:><:#FF0000:><:#FFFFFF:><:Arial:><:Bold:><:22:><:#000000:><:#FFFFFF:><:Arial:><:Regular:><:16");
            Assert.EndsWith(":><:22:><:#000000:><:#FFFFFF:><:Arial:><:Regular:><:16", _primary.Expect("BS:~~:3:"));
            // In CD the style comes as a single BS field whose parts are joined by the part
            // separator.
            Assert.Contains("BS:><:3:><:Threats:><:#FF0000:><:#FFFFFF:><:Arial:><:Bold:><:22:><:#000000:><:#FFFFFF:><:Arial:><:Regular:><:16", RequestCurrentData());
        }

        [Fact]
        public void LO_IsSaved_AndGLSaysThePrimaryBoardIsNotRunning()
        {
            // Two columns: the first has box 5, no second box and width 2.5, and the second has
            // boxes 6 and 7.
            _primary.Send("LO:~~:1:><:5:><:NULL:><:2.5:><:1:><:1:~~:1:><:6:><:7:><:1:><:3:><:1");
            Assert.Equal("LO:~~:1:><:5:><:NULL:><:2.5:><:1:><:1:~~:1:><:6:><:7:><:1:><:3:><:1", _satellite.Expect("LO"));
            string data = IncidentDataFile;
            Assert.Contains("<Box1>5</Box1>", data);
            Assert.Contains("<WidthValue>2.5</WidthValue>", data);
            Assert.Contains("<Box2>7</Box2>", data);

            _primary.Send("GL");
            // GL is answered with an ME message while no primary board runs.
            Assert.Equal("ME:~~:Primary Situation Board not running", _primary.Expect("ME:~~:Primary"));
        }

        [Fact]
        public void SDThenLD_AreAcknowledged_AndEveryBoardGetsTheDefaultBoxes()
        {
            _primary.Send("SD");
            Assert.Equal("ME:~~:Default boxes saved", _primary.Expect("ME:~~:Default boxes"));

            _primary.Send("LD");
            // The AB code followed by ten boxes makes 11 fields, and both boards get it.
            Assert.Equal(11, _satellite.Expect("AB").Split(new[] { MessageBreak }, StringSplitOptions.None).Length);
            Assert.Equal(11, _primary.Expect("AB").Split(new[] { MessageBreak }, StringSplitOptions.None).Length);
            Assert.Equal("ME:~~:Default boxes loaded", _primary.Expect("ME:~~:Default boxes"));
        }

        [Fact]
        public void ST_IsSavedRelayedAndSentInCD_AndO1TrueTakesTheSatelliteRights()
        {
            _primary.Send("ST:~~:O1:~~:True");
            Assert.Equal("ST:~~:O1:~~:True", _satellite.Expect("ST"));
            // After O1 is set, CD shows both satellite rights as false.
            Assert.Equal("ST:><:True:><:False:><:False", RequestCurrentData().Last());

            // Turning O1 off does not give the rights back; O2 then sets one of them again.
            _primary.Send("ST:~~:O1:~~:False");
            _primary.Send("ST:~~:O2:~~:True");
            Assert.Equal("ST:~~:O2:~~:True", _satellite.Expect("ST:~~:O2"));
            Assert.Equal("ST:><:False:><:True:><:False", RequestCurrentData().Last());
            // The settings are saved in a file under the user's application data folder.
            string settings = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "836SituationBoard", "SBSettings.xml");
            Assert.Contains("<SatelliteCanSetLayout>true</SatelliteCanSetLayout>", File.ReadAllText(settings));
        }

        [Fact]
        public void ExportIncidentData_WritesTheSubjectsUnderTheGivenPath()
        {
            Assert.True(_server.ExportIncidentData(Path.Combine(_fixture.Root, "export")));

            // The export is written to a SituationBoard folder below the given path.
            string exported = File.ReadAllText(Path.Combine(_fixture.Root, "export", "SituationBoard", "SBData.xml"));
            Assert.Contains("<RawSubject>", exported);
            Assert.Contains("<Id>0</Id>", exported);
        }

        [Fact]
        public void SetLogFile_WritesTheLogInTheGivenFolder()
        {
            string folder = Directory.CreateDirectory(Path.Combine(_fixture.Root, "logs")).FullName;
            string log = Path.Combine(folder, "SBS-LOG.txt");

            _server.SetLogFile(true, folder);
            Assert.Contains("SB Filepath: ", WaitForText(log, "SB Filepath: "));

            // Turning logging off writes the end line before the file is read.
            _server.SetLogFile(false);
            Assert.Contains("--- End  Logging", File.ReadAllText(log));
        }

        [Fact]
        public void EndIncident_SendsEDToEveryBoardAndStops()
        {
            _server.EndIncident();

            Assert.Equal("ED", _primary.Expect("ED"));
            Assert.Equal("ED", _satellite.Expect("ED"));
            Assert.Equal("00", _server.GetServerStatus());

            // The connections and the port are given up, so the incident can start again.
            Assert.StartsWith("The server closed the connection", Assert.Throws<IOException>(() => _satellite.Expect("")).Message);
            // Starting again with the same incident folder gives 02, which shows that the port was
            // released; the incident is then ended once more.
            Assert.Equal("02", _server.StartSBServer(Path.Combine(_fixture.Root, "incident")));
            _server.EndIncident();
        }
    }
}
