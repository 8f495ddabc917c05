/*
 * Holds a single pending power command (shut down, restart, sleep, hibernate, lock or log off),
 * counts down its delay with timers, and carries it out through WindowsController.ExitWindows.
 * ExecuteCommand records the command and starts the timers. The main timer's TimerElapsed leads
 * through ExecuteCurrentCommand and PerformActionProxy to PerformAction, while a progress window
 * is opened by launching the configurator process with arguments. Command, CommandActive,
 * CommandCancelled, CommandStarted and Delay are shared by all these paths and read by GetStatus.
 * StopCommand must run before a new command replaces the old one so that stale timers cannot fire
 * it.
 */
using System;
using System.Runtime.InteropServices;
using System.Timers;
using System.Web;
using Hobbyist_Core;
using Off_Helper_Core.Result;
using Timer = System.Timers.Timer;

namespace Off_Helper_Core
{
    public class CommandQueue : IDisposable
    {
        /// <summary>
        /// Created on first read of Instance and kept for the life of the process.
        /// </summary>
        private static CommandQueue _instance;
        /// <summary>
        /// Command that the timers will run; PerformAction swaps it back to an Unknown verb once it
        /// has been taken.
        /// </summary>
        public Command Command;
        public bool CommandActive;
        public bool CommandCancelled;
        /// <summary>
        /// Set by both ExecuteCommand and StopCommand, so after a cancel ElapsedSeconds measures
        /// time since the cancel rather than since the start.
        /// </summary>
        public DateTime CommandStarted;
        /// <summary>
        /// Countdown length in seconds; 10 is the default here, in SetDefaultDelay and after the
        /// main timer fires.
        /// </summary>
        public int Delay;
        /// <summary>
        /// Main countdown; it is swapped with Interlocked so that an elapsed callback can tell
        /// whether it is still the current timer.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Used only when Delay is over 30, to open the progress window 30 seconds before the
        /// deadline.
        /// </summary>
        private Timer _progressTimer;

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        /// <summary>
        /// Each timer is disposed in its own try, so a timer that was never created (null) or fails
        /// to dispose does not keep the other from being disposed; errors are ignored.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            try
            {
                _timer.Dispose();
            }
            catch { }
            try
            {
                _progressTimer.Dispose();
            }
            catch { } 
        }


        /// <summary>
        /// _progressTimer keeps its default null until a command with Delay over 30 creates it.
        /// </summary>
        private CommandQueue()
        {
            CommandActive = false;
            CommandCancelled = false;
            Command = new Command(CommandVerb.Unknown);
            Delay = 10;
            _timer = null;
        }

        public static CommandQueue Instance
        {
            get { return _instance ?? (_instance = new CommandQueue()); }
        }

        /// <summary>
        /// Sets delay.
        /// </summary>
        /// <param name="delay">The delay.</param>
        public void SetDelay(int delay)
        {
            Delay = delay;
        }

        public void SetDefaultDelay()
        {
            Delay = 10;
        }

        /// <summary>
        /// Hands the command text to the configurator process on the current desktop, then stops
        /// the timers without marking a cancel and runs the action here as well; StopCommand leaves
        /// Command untouched, so PerformAction still sees it.
        /// </summary>
        private void PerformActionProxy()
        {
            String path = PathHelper.ConfiguratorPath;
            String command = Command.ToString();
            LogHelper.LogMessage("PerformActionProxy path = " + path + " command = " + command);
            ProcessStarterHelper.StartProcessOnCurrentDesktop(path, command, 0);
            CommandActive = false;
            StopCommand(false);
            PerformAction();
        }

        private void OpenProgressWindow()
        {
            String path = PathHelper.ConfiguratorPath;
            // The progress, inittime=, delay= and trailing command arguments are the keys
            // StartupArgumentsParser reads; inittime is in ticks so the window can rebuild the
            // start time exactly.
            String command = "progress inittime=" + DateTime.Now.Ticks + " delay=" + RemainingSeconds + " " +
                             Command;
            LogHelper.LogMessage("Opening progress window, path = " + path + " command = " + command);
            ProcessStarterHelper.StartProcessOnCurrentDesktop(path, command, 0);
        }

        public void CloseProgressWindow()
        {
            LogHelper.LogMessage("CloseProgressWindow");
            String path = PathHelper.ConfiguratorPath;
            String command = new Command(CommandVerb.CancelProgress).ToString();
            ProcessStarterHelper.StartProcessOnCurrentDesktop(path, command, 0);
        }

        /// <summary>
        /// Only commands in the OffComand group are accepted; others are logged and dropped. With
        /// noWarning set, no progress window opens. A Delay of 1 to 30 opens it at once, while a
        /// larger Delay opens it later, e.g. Delay 120 opens it after 90 s with about 30 s left. A
        /// Delay of 0 or less runs the command synchronously before this method returns.
        /// </summary>
        public void ExecuteCommand(Command command, bool noWarning)
        {
            if (command.Verb != CommandVerb.Status)
                LogHelper.LogMessage("ExecuteCommand " + command);
            if (command.CommandGroup != CommandGroup.OffComand)
                return;
            // Stops any earlier countdown first, so its timers cannot fire the command stored
            // below.
            StopCommand(false);
            CommandCancelled = false;
            Command = command;
            CommandStarted = DateTime.Now;
            CommandActive = true;

            if (!noWarning)
                if ((Delay > 0) && (Delay <= 30))
                    OpenProgressWindow();
                else if (Delay > 30)
                {
                    _progressTimer = new Timer(1000*(Delay - 30));
                    _progressTimer.Start();
                    _progressTimer.Elapsed += ProgressTimerElapsed;
                }

            if (Delay > 0)
            {
                _timer = new Timer(1000*Delay);
                _timer.Start();
                _timer.Elapsed += TimerElapsed;
            }
            else
                ExecuteCurrentCommand();
        }

        private void ExecuteCurrentCommand()
        {
            LogHelper.LogMessage("ExecuteCurrentCommand");
            CommandActive = false;
            PerformActionProxy();
        }

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            // A timer that a cancel or a newer command has already stopped or replaced does nothing.
            ((Timer) sender).Stop();
            if (System.Threading.Interlocked.CompareExchange(ref _timer, null, (Timer) sender) != sender)
                return;
            // Later commands fall back to the 10-second default unless SetDelay is called again.
            Delay = 10;
            ExecuteCurrentCommand();
        }

        /// <summary>
        /// Stopping the sender makes this a one-shot timer; RemainingSeconds is then about 30.
        /// </summary>
        private void ProgressTimerElapsed(object sender, ElapsedEventArgs e)
        {
            LogHelper.LogMessage("ProgressTimerElapsed");
            ((Timer) sender).Stop();
            OpenProgressWindow();
        }

        /// <summary>
        /// Whole seconds left, e.g. Delay 60 started 45.7 s ago gives 60 - 45 = 15; it goes
        /// negative once the deadline has passed.
        /// </summary>
        private int RemainingSeconds
        {
            get { return Delay - ElapsedSeconds(); }
        }

        /// <summary>
        /// A command cancelled less than 60 s ago reports its verb with cancelled "true". An active
        /// command with time left reports its verb and the remaining seconds. Every other case,
        /// including after PerformAction resets Command, reports Ready.
        /// </summary>
        public Status GetStatus()
        {
            var result = new Status();
            if (!CommandActive && CommandCancelled && Command.Verb != CommandVerb.Unknown)
                if (ElapsedSeconds() < 60)
                {
                    result.action = Command.Verb.ToString();
                    result.cancelled = "true";
                }
                else
                    result.action = CommandVerb.Ready.ToString();
            else
            if (CommandActive && Command.Verb != CommandVerb.Unknown)
                if (RemainingSeconds >= 0)
                {
                    result.action = Command.Verb.ToString();
                    result.delay = RemainingSeconds.ToString();
                }
                else
                    result.action = CommandVerb.Ready.ToString();
            else
                result.action = CommandVerb.Ready.ToString();

            return result;
        }


        /// <summary>
        /// Removes the command from the queue
        /// </summary>
        public void StopCommand(bool isCancel)
        {
            // Resetting CommandStarted starts the 60-second window in which GetStatus still
            // reports a cancel.
            CommandActive = false;
            CommandStarted = DateTime.Now;
            if (isCancel)
                CommandCancelled = true;
            // Taking the timer atomically makes a TimerElapsed already in progress find _timer
            // changed and return without running the command.
            Timer timer = System.Threading.Interlocked.Exchange(ref _timer, null);
            if (timer != null)
            {
                timer.Stop();
            }
            if (_progressTimer != null)
            {
                _progressTimer.Stop();
                _progressTimer = null;
            }
        }

        /// <summary>
        /// Runs the current command now; PerformActionProxy stops the pending timers, so the
        /// countdown cannot run it a second time.
        /// </summary>
        public void Fire()
        {
            PerformActionProxy();
        }

        public int ElapsedSeconds()
        {
            // The cast truncates, so 59.9 s counts as 59.
            return (int) (DateTime.Now - CommandStarted).TotalSeconds;
        }

        /// <summary>
        ///Performs the action of the current command
        /// </summary>
        public void PerformAction()
        {
            LogHelper.LogFileName = PathHelper.UserLogPath;
            CloseProgressWindow();
            // Taking the command and resetting it first means a repeated call finds an Unknown
            // verb, matches no case and does nothing.
            Command command = Command;
            Command = new Command(CommandVerb.Unknown);
            // The web server is stopped for shutdown, restart, sleep and hibernate verbs, but kept
            // running for lock and both log off verbs.
            if ((command.CommandGroup == CommandGroup.OffComand) && (command.Verb != CommandVerb.Lock) &&
                (command.Verb != CommandVerb.LogOff) && (command.Verb != CommandVerb.ForceLogOff))
            {
                LogHelper.LogMessage("Stopping Web Server from PerformAction");
                WebServer.Instance.StopServer();
            }
            LogHelper.LogMessage("PerformAction action= " + command);
            switch (command.Verb)
            {
                case CommandVerb.ForceOff:
                    WindowsController.
                        ExitWindows(NativeMethods.RestartOptions.ShutDown, true);
                    break;
                case CommandVerb.Off:
                    WindowsController.
                        ExitWindows(NativeMethods.RestartOptions.ShutDown, false);
                    break;
                case CommandVerb.Sleep:
                    WindowsController.
                        ExitWindows(NativeMethods.RestartOptions.Suspend, false);
                    break;
                case CommandVerb.Restart:
                    WindowsController.
                        ExitWindows(NativeMethods.RestartOptions.Reboot, false);
                    break;
                case CommandVerb.ForceRestart:
                    WindowsController.
                        ExitWindows(NativeMethods.RestartOptions.Reboot, true);
                    break;
                case CommandVerb.Lock:
                    WindowsController.
                        ExitWindows(NativeMethods.RestartOptions.LockWorkstation, true);
                    break;
                case CommandVerb.LogOff:
                    WindowsController.
                        ExitWindows(NativeMethods.RestartOptions.LogOff, false);
                    break;
                case CommandVerb.ForceLogOff:
                    WindowsController.
                        ExitWindows(NativeMethods.RestartOptions.LogOff, true);
                    break;
                case CommandVerb.Hibernate:
                    WindowsController.
                        ExitWindows(NativeMethods.RestartOptions.Hibernate, true);
                    break;
            }
            LogHelper.LogMessage("GetLastError() = " + Marshal.GetLastWin32Error());
        }

        public void ShowMessage(String message)
        {
            String path = PathHelper.ConfiguratorPath;
            // URL encoding keeps the message as one argument; StartupArgumentsParser decodes the
            // message= value.
            String command = "message=" + HttpUtility.UrlEncode(message);
            ProcessStarterHelper.StartProcessOnCurrentDesktop(path, command, 0);
        }
    }
}
