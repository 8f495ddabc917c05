using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Serialization;
using Hobbyist_Core;
using Off_Helper_Core;
using Off_Helper_Core.Result;
using Xunit;

namespace Off_Helper_Tests
{
    public class RuleTests
    {
        [Fact]
        public void ParserReadsTheProgressWindowsArguments()
        {
            var parser = StartupArgumentsParser.Instance;
            parser.ParseArguments(new[] { "progress", "command=sleep", "inittime=639000000000000000", "delay=25" });
            Assert.Equal(StartupAction.Progress, parser.StartupAction);
            Assert.Equal(CommandVerb.Sleep, parser.ProgressCommand.Verb);
            Assert.Equal(25, parser.Delay);
            Assert.Equal(639000000000000000, parser.InitTime.Ticks);
        }

        [Fact]
        public void ParserErrorPaths()
        {
            var parser = StartupArgumentsParser.Instance;
            parser.ParseArguments(new[] { "inittime=5" });
            parser.ParseArguments(new[] { "delay=soon", "delay=40000", "inittime=later", "command=off" });
            Assert.Equal(10, parser.Delay);
            Assert.Equal(5, parser.InitTime.Ticks);
            Assert.Equal(StartupAction.None, parser.StartupAction);

            parser.ParseArguments(new[] { "progress", "command=cancel_progress", "delay=5" });
            Assert.Equal(StartupAction.CancelProgress, parser.StartupAction);
            Assert.Equal(10, parser.Delay);
            parser.ParseArguments(new[] { "/startup", "message=hi" });
            Assert.Equal(StartupAction.Startup, parser.StartupAction);
        }

        [Fact]
        public async Task ProblemReportPostsItsFieldsWithTheNewestLog()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:8767/");
            listener.Start();
            var received = Task.Run(() =>
            {
                var context = listener.GetContext();
                String body = new StreamReader(context.Request.InputStream).ReadToEnd();
                context.Response.Close(new byte[] { (byte) 'o', (byte) 'k' }, false);
                return body;
            });
            var report = ProblemReportContents.Instance;
            report.SetAppNonSpecificData("me@example.org", "It hangs");
            report.SetAppSpecificData("Off-Helper", "5.0", new String('a', 7000) + new String('z', 63000));
            Assert.Equal("ok", report.PostRequest("http://127.0.0.1:8767/report").GetResponse());
            listener.Close();

            var fields = HttpUtility.ParseQueryString(await received);
            Assert.Equal(new[] { "me@example.org" }, fields.GetValues("email"));
            Assert.Equal("It hangs", fields["message"]);
            Assert.Equal(new String('z', 63000), fields["attach[log]"]);
        }

        [Fact]
        public void StatusReportsCancelledForSixtySecondsAndReadyAfterTheDeadline()
        {
            var queue = CommandQueue.Instance;
            queue.Command = new Command(CommandVerb.Hibernate);
            queue.CommandActive = false;
            queue.CommandCancelled = true;
            queue.CommandStarted = DateTime.Now.AddSeconds(-59);
            Assert.Equal("true", queue.GetStatus().cancelled);
            Assert.Equal("Hibernate", queue.GetStatus().action);
            queue.CommandStarted = DateTime.Now.AddSeconds(-61);
            Assert.Equal("Ready", queue.GetStatus().action);

            queue.CommandActive = true;
            queue.Delay = 10;
            queue.CommandStarted = DateTime.Now.AddSeconds(-4);
            Assert.Equal("6", queue.GetStatus().delay);
            queue.CommandStarted = DateTime.Now.AddSeconds(-11);
            Assert.Equal("Ready", queue.GetStatus().action);
            queue.StopCommand(false);
            queue.Command = new Command(CommandVerb.Unknown);
        }

        [Fact]
        public void ProgressWindowOpensAtOnceAtThirtySecondsLeftOrNever()
        {
            var queue = CommandQueue.Instance;
            long configurator = Stubs.End(Stubs.ConfiguratorLog);
            queue.SetDelay(30);
            queue.ExecuteCommand(new Command(CommandVerb.Restart), false);
            Assert.True(Stubs.Wrote(Stubs.ConfiguratorLog, configurator, "action=Progress command=restart delay=30", 2000));

            configurator = Stubs.End(Stubs.ConfiguratorLog);
            queue.SetDelay(31);
            queue.ExecuteCommand(new Command(CommandVerb.Off), false);
            Assert.False(Stubs.Wrote(Stubs.ConfiguratorLog, configurator, "action=Progress", 500));
            Assert.True(Stubs.Wrote(Stubs.ConfiguratorLog, configurator, "action=Progress command=off delay=30", 2500));

            configurator = Stubs.End(Stubs.ConfiguratorLog);
            queue.SetDelay(31);
            queue.ExecuteCommand(new Command(CommandVerb.Lock), true);
            Assert.False(Stubs.Wrote(Stubs.ConfiguratorLog, configurator, "action=Progress", 2000));
            queue.StopCommand(true);
        }

        [Fact]
        public void CommandNamesAndGroups()
        {
            foreach (CommandVerb verb in Enum.GetValues(typeof(CommandVerb)))
                Assert.Equal(verb, new Command(new Command(verb).ToString()).Verb);
            Assert.Equal("command=cancel_progress", new Command(CommandVerb.CancelProgress).ToString());
            Assert.Equal(CommandVerb.Unknown, new Command("command=shutdown").Verb);
            Assert.Equal(CommandGroup.OffComand, new Command("command=force_log_off").CommandGroup);
            Assert.Equal(CommandGroup.Generic, new Command("command=cancel").CommandGroup);
            Assert.Equal(CommandGroup.Generic, new Command("command=ready").CommandGroup);
            Assert.Equal(CommandGroup.UiCommand, new Command("command=cancel_progress").CommandGroup);
            Assert.Equal(CommandGroup.UiCommand, new Command("command=message").CommandGroup);
            Assert.Equal(CommandGroup.Unknown, new Command("command=shutdown").CommandGroup);
        }

        [Fact]
        public void ResponseLeavesEmptyFieldsOut()
        {
            var writer = new StringWriter();
            new XmlSerializer(typeof(offResponse)).Serialize(writer, new offResponse { status = new Status { action = "Off" } });
            String xml = writer.ToString();
            Assert.Contains("<action>Off</action>", xml);
            foreach (String empty in new[] { "<message", "<open", "<offCommands", "<delay", "<cancelled" })
                Assert.DoesNotContain(empty, xml);
        }

        [Fact]
        public void ConfiguratorsStartedTogetherEachKeepTheirLogLine()
        {
            long from = Stubs.End(Stubs.ConfiguratorLog);
            for (var i = 0; i < 6; i++)
                CommandQueue.Instance.ShowMessage("together " + i);
            for (var i = 0; i < 6; i++)
                Assert.True(Stubs.Wrote(Stubs.ConfiguratorLog, from, "message=together " + i));
        }

        [Fact]
        public void SleepReachesSetSuspendState()
        {
            long power = Stubs.End(Stubs.PowerLog);
            WindowsController.ExitWindows(NativeMethods.RestartOptions.Suspend, false);
            Assert.True(Stubs.Wrote(Stubs.PowerLog, power, "SetSuspendState(0, 0, 0)", 1000));
        }
    }
}
