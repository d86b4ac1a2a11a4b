namespace Suite.Tests.Logging
{
    using System;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using ALVORIA.CrmDataProvider.BrimeZa;
    using ALVORIA.CrmDataProvider.PerfectCoding;
    using Microsoft.Xrm.Sdk;
    using Xunit;

    public class LoggingTests
    {
        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "suite-logging-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        [MethodName("WrittenMember")]
        public void MemberDebugger_WritesItsLinesUnderTheMemberNameToTheLogFile()
        {
            string folder = NewFolder();
            Debugger.DebuggingIsActive = true;
            Debugger.DebugFolderLocation = folder;
            try
            {
                IDebugger debug = Debugger.UserDebugger.StartMemberDebugging();
                debug.Information("line from the member debugger");
                var fault = new OrganizationServiceFault { Message = "outer fault", TraceText = "outer trace" };
                fault.InnerFault = new OrganizationServiceFault { Message = "middle fault", TraceText = "middle trace" };
                fault.InnerFault.InnerFault = new OrganizationServiceFault { Message = "inner fault", TraceText = "inner trace" };
                debug.Error(new FaultException<OrganizationServiceFault>(fault));
                debug.StopMemberDebugging();
            }
            finally
            {
                Debugger.DebuggingIsActive = false;
            }

            string log = Directory.GetFiles(Path.Combine(folder, "log"), "debug_*.log").Select(File.ReadAllText).Single();
            string line = log.Split('\n').Single(l => l.Contains("line from the member debugger"));
            Assert.Contains("WrittenMember", line);
            // Every fault of the inner-fault chain is written, each once.
            foreach (string text in new[] { "Message: outer fault", "TraceText: outer trace", "Message: middle fault", "TraceText: middle trace", "Message: inner fault", "TraceText: inner trace" })
                Assert.Single(log.Split('\n'), l => l.Contains(text));
        }

        [Fact]
        public void MemberDebugger_PastTenMegabytes_ZipsTheFullLogAndGoesOnInANewFile()
        {
            string folder = NewFolder();
            Debugger.DebuggingIsActive = true;
            Debugger.DebugFolderLocation = folder;
            try
            {
                IDebugger debug = Debugger.UserDebugger.StartMemberDebugging("Rotation");
                string block = new string('x', 100 * 1024);
                for (int i = 0; i < 105; i++)
                    debug.Information(block);
                debug.Information("after the rotation");
                debug.StopMemberDebugging();
            }
            finally
            {
                Debugger.DebuggingIsActive = false;
            }

            string logFolder = Path.Combine(folder, "log");
            string zip = Directory.GetFiles(logFolder, "debug_*.zip").Single();
            string log = Directory.GetFiles(logFolder, "debug_*.log").Single();
            Assert.Contains("after the rotation", File.ReadAllText(log));
            Assert.True(new FileInfo(log).Length < 1024 * 1024);
            using (var archive = System.IO.Compression.ZipFile.OpenRead(zip))
                Assert.True(archive.Entries.Single().Length > 10 * 1024 * 1024);
        }

        [Fact]
        public void StaticDebugger_RaisesTheStaticEventOncePerLine()
        {
            Debugger.DebuggingIsActive = true;
            Debugger.DebugFolderLocation = NewFolder();
            int raised = 0;
            Debugger.WriteLogLine count = (ref string msg) => { if (msg.Contains("static line")) raised++; };
            Debugger.OnStaticWriteLogLine += count;
            try
            {
                Debugger.StaticDebugger.Information("static line one");
                Debugger.StaticDebugger.Information("static line two");
            }
            finally
            {
                Debugger.OnStaticWriteLogLine -= count;
                Debugger.DebuggingIsActive = false;
            }

            Assert.Equal(2, raised);
        }

        [Fact]
        public void PurgeDebugFolder_DeletesOnlyLogsPastTheirAge()
        {
            string folder = NewFolder();
            string oldLog = Path.Combine(folder, "debug_user_1.log");
            string oldZip = Path.Combine(folder, "debug_user_0.zip");
            string newLog = Path.Combine(folder, "debug_user_2.log");
            string oldOther = Path.Combine(folder, "notes.txt");
            foreach (string file in new[] { oldLog, oldZip, newLog, oldOther })
                File.WriteAllText(file, "x");
            DateTime old = DateTime.UtcNow.AddDays(-(Debugger.MaximumZipFileAgeInDays + 1));
            foreach (string file in new[] { oldLog, oldZip, oldOther })
                File.SetLastWriteTimeUtc(file, old);

            PurgeLogFiles.PurgeDebugFolder(newLog);

            Assert.False(File.Exists(oldLog));
            Assert.False(File.Exists(oldZip));
            Assert.True(File.Exists(newLog));
            Assert.True(File.Exists(oldOther));
        }
    }
}
