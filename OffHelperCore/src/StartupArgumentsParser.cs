/*
 * Turns command-line arguments into a StartupAction plus its delay, start time, command and
 * message, kept in a single shared instance. The arguments /startup, /restartservice, /stopservice
 * and command=cancel_progress end parsing as soon as they are seen. Other recognized arguments
 * accumulate, and unrecognized ones are skipped. A Progress action without a valid off-group
 * command is turned back into None.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;

namespace Off_Helper_Core
{
    public class StartupArgumentsParser
    {
        private static StartupArgumentsParser _instance;

        /// <summary>
        /// Seconds taken from delay=, 10 when absent or unparsable.
        /// </summary>
        public int Delay;
        public DateTime InitTime;
        public Command ProgressCommand;
        public StartupAction StartupAction;
        public String Message;

        private StartupArgumentsParser()
        {
        }

        /// <summary>
        ///Instance
        /// </summary>
        public static StartupArgumentsParser Instance
        {
            get { return _instance ?? (_instance = new StartupArgumentsParser()); }
        }

        /// <summary>
        /// Parses the arguments.
        /// </summary>
        /// <param name="args">The args.</param>
        public void ParseArguments(IEnumerable<String> args)
        {
            // Reset on every call; InitTime and Message are not reset and keep any earlier value.
            StartupAction = StartupAction.None;
            ProgressCommand = new Command(CommandVerb.Unknown);
            Delay = 10;
            if (args == null)
                return;
            foreach (String arg in args)
            {
                // These arguments end the loop, so arguments after them are ignored while those
                // before still count.
                if (arg.Equals("/startup"))
                {
                    StartupAction = StartupAction.Startup;
                    return;
                }
                if (arg.Equals("/restartservice"))
                {
                    StartupAction = StartupAction.RestartService;
                    return;
                }
                if (arg.Equals("/stopservice"))
                {
                    StartupAction = StartupAction.StopService;
                    return;
                }
                // Checked before the general command= prefix so this exact value is never parsed
                // as a Command.
                if (arg.Equals("command=cancel_progress"))
                {
                    StartupAction = StartupAction.CancelProgress;
                    return;
                }
                if (arg.Equals("progress"))
                {
                    StartupAction = StartupAction.Progress;
                    continue;
                }
                // An index of 0 means the argument starts with the prefix.
                if (arg.IndexOf("command=") == 0)
                {
                    ProgressCommand = new Command(arg);
                    continue;
                }
                if (arg.IndexOf("message=") == 0)
                {
                    StartupAction = StartupAction.Message;
                    Message = "";
                    if (arg.Length > "message=".Length)
                        Message = HttpUtility.UrlDecode(arg.Substring("message=".Length));
                    continue;
                }
                if (arg.IndexOf("delay=") == 0)
                {
                    if (arg.Length > "delay=".Length)
                        try
                        {
                            // Non-numeric text or values outside the Int16 range (-32768 to 32767)
                            // throw and are ignored, leaving Delay at 10, e.g. "delay=40000".
                            Delay = Convert.ToInt16(arg.Substring("delay=".Length));
                        }
                        catch
                        {
                        }
                    continue;
                }
                if ((arg.IndexOf("inittime=") != 0) || (arg.Length <= "inittime=".Length))
                    continue;
                try
                {
                    // The value is a tick count, as written by CommandQueue; ticks out of
                    // DateTime's range throw and leave InitTime unchanged.
                    InitTime = new DateTime(Convert.ToInt64(arg.Substring("inittime=".Length)));
                }
                catch
                {
                }
            }

            if (StartupAction == StartupAction.Progress)
                if ((ProgressCommand.Verb == CommandVerb.Unknown) ||
                    (ProgressCommand.CommandGroup != CommandGroup.OffComand))
                    StartupAction = StartupAction.None;
        }
    }
}
