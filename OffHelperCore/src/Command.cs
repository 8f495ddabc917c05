using System;

namespace Off_Helper_Core
{
    public class Command
    {
        // One name a verb, in the order of CommandVerb.
        internal static readonly String[] Names =
        {
            "off", "sleep", "restart", "lock", "hibernate", "log_off", "force_off", "force_restart",
            "force_log_off", "cancel", "status", "off_commands", "version", "launch_vlc", "ready",
            "cancel_progress", "ui_fire_action", "ui_cancel_action", "message", "unknown"
        };

        public readonly CommandVerb Verb;

        public Command(CommandVerb verb)
        {
            Verb = verb;
        }

        /// <summary>
        /// Takes "command=NAME"; a name that is not known gives Unknown.
        /// </summary>
        public Command(String argument)
        {
            int index = Array.IndexOf(Names, argument.Substring(argument.IndexOf('=') + 1));
            Verb = index < 0 ? CommandVerb.Unknown : (CommandVerb) index;
        }

        public CommandGroup CommandGroup
        {
            get
            {
                if (Verb <= CommandVerb.ForceLogOff)
                    return CommandGroup.OffComand;
                if (Verb == CommandVerb.Unknown)
                    return CommandGroup.Unknown;
                return Verb >= CommandVerb.CancelProgress ? CommandGroup.UiCommand : CommandGroup.Generic;
            }
        }

        public override String ToString()
        {
            return "command=" + Names[(int) Verb];
        }
    }
}
