using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Serialization;
using HttpServer;
using Off_Helper_Core.Result;

namespace Off_Helper_Core
{
    /// <summary>
    /// Answers GET /NAME?QUERY, NAME a command's name, with an offResponse.
    /// </summary>
    public class CommandService
    {
        public static bool IsTestCommand(String query)
        {
            return Regex.IsMatch(query, "[?&]test(=|&|$)");
        }

        public static bool IsSecureCommand(String path)
        {
            CommandVerb verb = FromPath(path).Verb;
            return verb != CommandVerb.Unknown && verb != CommandVerb.Status && verb != CommandVerb.Version &&
                   verb != CommandVerb.OffCommands;
        }

        public static String Answer(IHttpRequest request)
        {
            var response = new offResponse();
            // A test query is answered with the status alone.
            if (!IsTestCommand(request.Uri.Query))
                Act(FromPath(request.Uri.AbsolutePath), HttpUtility.ParseQueryString(request.Uri.Query), response);
            response.status = CommandQueue.Instance.GetStatus();
            var stream = new MemoryStream();
            new XmlSerializer(typeof(offResponse)).Serialize(stream, response);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        private static void Act(Command command, NameValueCollection query, offResponse response)
        {
            CommandQueue queue = CommandQueue.Instance;
            if (command.CommandGroup == CommandGroup.OffComand)
            {
                int delay;
                if (int.TryParse(query["delay"], out delay))
                    queue.SetDelay(delay);
                else
                    queue.SetDefaultDelay();
                queue.ExecuteCommand(command, query["nowarning"] == "true");
                return;
            }
            switch (command.Verb)
            {
                case CommandVerb.Cancel:
                case CommandVerb.UICancelAction:
                    queue.StopCommand(true);
                    queue.CloseProgressWindow();
                    break;
                case CommandVerb.UIFireAction:
                    queue.Fire();
                    break;
                case CommandVerb.Message:
                    queue.ShowMessage(query["message"]);
                    break;
                case CommandVerb.OffCommands:
                    response.offCommands = String.Join(",", Command.Names, 0, (int) CommandVerb.ForceLogOff + 1);
                    break;
                case CommandVerb.Status:
                case CommandVerb.Version:
                    break;
                default:
                    response.message = "Unknown command";
                    break;
            }
        }

        private static Command FromPath(String path)
        {
            return new Command("command=" + path.Trim('/'));
        }
    }
}
