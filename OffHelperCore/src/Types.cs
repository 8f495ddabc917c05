using System;

namespace Off_Helper_Core
{
    public enum CommandGroup
    {
        Generic,
        Unknown,
        OffComand,
        UiCommand
    }

    public enum CommandVerb
    {
        Off,
        Sleep,
        Restart,
        Lock,
        Hibernate,
        LogOff,
        ForceOff,
        ForceRestart,
        ForceLogOff,
        Cancel,
        Status,
        OffCommands,
        Version,
        LaunchVlc,
        Ready,
        CancelProgress,
        UIFireAction,
        UICancelAction,
        Message,
        Unknown
    }

    public enum StartupAction
    {
        Progress,
        Message,
        CancelProgress,
        Startup,
        RestartService,
        StopService,
        None // no command
    };
}
