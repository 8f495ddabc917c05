using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using Off_Helper_Core;
using Off_Helper_Service;
using Xunit;

namespace Off_Helper_Tests
{
    /// <summary>
    /// The service started through OnStart, with a password in its settings file, on port 8766.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        private static readonly String SettingsPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Off-Helper", "Settings.xml");
        private readonly String _saved;
        public readonly OffHelperService Service = new OffHelperService();

        public ServiceFixture()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath));
            _saved = File.Exists(SettingsPath) ? File.ReadAllText(SettingsPath) : null;
            File.WriteAllText(SettingsPath, "<GlobalSettings><NetworkPort>8766</NetworkPort><PasswordEmpty>false</PasswordEmpty>" +
                                            "<PasswordHash>hash</PasswordHash></GlobalSettings>");
            Call("OnStart", new String[0]);
        }

        public object Call(String method, object argument)
        {
            return typeof(OffHelperService).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(Service, new[] { argument });
        }

        public void Dispose()
        {
            WebServer.Instance.StopServer();
            if (_saved == null)
                File.Delete(SettingsPath);
            else
                File.WriteAllText(SettingsPath, _saved);
        }
    }

    public class ServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture _service;

        public ServiceTests(ServiceFixture service)
        {
            _service = service;
            CommandQueue.Instance.StopCommand(false);
            CommandQueue.Instance.Command = new Command(CommandVerb.Unknown);
        }

        private static String Get(String request, bool credentials = true)
        {
            using (var client = new WebClient())
            {
                if (credentials)
                    client.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("user:hash"));
                return client.DownloadString("http://127.0.0.1:8766/" + request);
            }
        }

        [Fact]
        public void ServiceAnswersStatus()
        {
            Assert.Contains("<action>Ready</action>", Get("status", false));
        }

        [Fact]
        public void PowerVerbFiresAtItsDeadlineAndStopsTheServer()
        {
            long power = Stubs.End(Stubs.PowerLog), configurator = Stubs.End(Stubs.ConfiguratorLog);
            String answer = Get("off?delay=1");
            Assert.Contains("<action>Off</action>", answer);
            Assert.Contains("<delay>1</delay>", answer);
            Assert.True(Stubs.Wrote(Stubs.ConfiguratorLog, configurator, "action=Progress command=off delay=1"));
            Assert.True(Stubs.Wrote(Stubs.PowerLog, power, "ExitWindowsEx(1, 0)"));
            Assert.True(Stubs.Wrote(Stubs.ConfiguratorLog, configurator, "action=None command=off"));
            Assert.Throws<WebException>(() => Get("status"));
            WebServer.Instance.StartServer();
        }

        [Fact]
        public void CancelReportsCancelledAndNothingFires()
        {
            long power = Stubs.End(Stubs.PowerLog), configurator = Stubs.End(Stubs.ConfiguratorLog);
            Get("restart?delay=2");
            String answer = Get("cancel");
            Assert.Contains("<action>Restart</action>", answer);
            Assert.Contains("<cancelled>true</cancelled>", answer);
            Assert.True(Stubs.Wrote(Stubs.ConfiguratorLog, configurator, "action=CancelProgress"));
            Assert.False(Stubs.Wrote(Stubs.PowerLog, power, "ExitWindowsEx", 2500));
        }

        [Fact]
        public void UiActionsFireAndCancel()
        {
            long power = Stubs.End(Stubs.PowerLog), configurator = Stubs.End(Stubs.ConfiguratorLog);
            Get("log_off?delay=30&nowarning=true");
            Assert.Contains("<action>Ready</action>", Get("ui_fire_action"));
            Assert.True(Stubs.Wrote(Stubs.PowerLog, power, "ExitWindowsEx(0, 0)"));

            Get("lock?delay=30&nowarning=true");
            Assert.Contains("<cancelled>true</cancelled>", Get("ui_cancel_action"));
            Assert.True(Stubs.Wrote(Stubs.ConfiguratorLog, configurator, "action=CancelProgress"));
        }

        [Fact]
        public void MessageReachesTheConfigurator()
        {
            long configurator = Stubs.End(Stubs.ConfiguratorLog);
            Get("message?message=" + Uri.EscapeDataString("Back in 5 minutes & more"));
            Assert.True(Stubs.Wrote(Stubs.ConfiguratorLog, configurator, "action=Message command=unknown delay=10 message=Back in 5 minutes & more"));
        }

        [Fact]
        public void OffCommandsVersionAndUnknownNames()
        {
            Assert.Contains("<offCommands>off,sleep,restart,lock,hibernate,log_off,force_off,force_restart,force_log_off</offCommands>",
                Get("off_commands", false));
            Assert.Contains("<version>5.0</version>", Get("version", false));
            Assert.Contains("<message>Unknown command</message>", Get("shutdown_now", false));
        }

        [Fact]
        public void PasswordGuardsSecureRequestsOnly()
        {
            var refused = Assert.Throws<WebException>(() => Get("lock?delay=30", false));
            Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse) refused.Response).StatusCode);
            Assert.StartsWith("Basic", refused.Response.Headers["WWW-Authenticate"]);
            Assert.Contains("<action>Ready</action>", Get("lock?delay=30&test=true", false));
            Assert.Contains("<action>Lock</action>", Get("lock?delay=30"));
            Assert.Contains("<action>Lock</action>", Get("status", false));
            Get("cancel");
        }

        [Fact]
        public void SuspendStopsTheServerAndResumeStartsItAgain()
        {
            _service.Call("OnPowerEvent", PowerBroadcastStatus.Suspend);
            Assert.Throws<WebException>(() => Get("status"));
            _service.Call("OnPowerEvent", PowerBroadcastStatus.ResumeSuspend);
            Thread.Sleep(3500);
            Assert.Contains("<action>", Get("status"));
        }
    }
}
