using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace SBComServer.Tests
{
    /// <summary>
    /// The one running server of the test run (its port is fixed and its helpers hold static state),
    /// started as the host starts it, with two boards connected. Before that, a second server is
    /// started where there is no SB.zip, so that its "04" leaves the running server's paths alone.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "SBComServerTests-" + Guid.NewGuid().ToString("N"));
        public string IncidentFolder => Path.Combine(Root, "incident", "SituationBoard");
        public SBComServer Server { get; } = new SBComServer();
        public string StartResult { get; }
        public string StartWithoutZipResult { get; }
        internal Board Primary { get; }
        internal Board Satellite { get; }

        public ServerFixture()
        {
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Root, "nozip")).FullName);
            StartWithoutZipResult = new SBComServer().StartSBServer(Path.Combine(Root, "nozip-incident"));

            string zipSource = Directory.CreateDirectory(Path.Combine(Root, "zip", "SituationBoard")).FullName;
            File.WriteAllText(Path.Combine(zipSource, "SituationBoard.exe"), "board");
            string host = Directory.CreateDirectory(Path.Combine(Root, "host")).FullName;
            ZipFile.CreateFromDirectory(Path.Combine(Root, "zip"), Path.Combine(host, "SB.zip"));
            Directory.SetCurrentDirectory(host);
            StartResult = Server.StartSBServer(Path.Combine(Root, "incident"));

            Primary = new Board();
            Satellite = new Board();
            // A CD reply shows that the server has taken the board on.
            Primary.Send("RC");
            Primary.Expect("CD");
            Satellite.Send("RC");
            Satellite.Expect("CD");
        }

        public void Dispose()
        {
            Primary.Dispose();
            Satellite.Dispose();
        }
    }

    /// <summary>
    /// EndIncident ends the running server's incident, so its test runs last.
    /// </summary>
    public sealed class EndIncidentLast : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            return testCases.OrderBy(t => t.TestMethod.Method.Name == nameof(ComServerTests.EndIncident_SendsEDToEveryBoardAndStops));
        }
    }
}
