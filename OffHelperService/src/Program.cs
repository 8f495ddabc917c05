/*
 * Chooses how to host the service: in an interactive session it starts an instance directly and
 * waits for console input, and otherwise it hands the service array to the Service Control
 * Manager.
 */
using System;
using System.ServiceProcess;
using System.Net.Sockets;
using Off_Helper_Core.SettingsService;
using Off_Helper_Core;
using Hobbyist_Core;

namespace Off_Helper_Service
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            var ServicesToRun = new ServiceBase[] 
			{ 
				new OffHelperService() 
			};

            
            // The interactive branch builds its own instance, so the one in ServicesToRun is used
            // only by ServiceBase.Run.
            if (Environment.UserInteractive)
            {
                // Run interactively
                new OffHelperService().StartFromConsole();
                Console.WriteLine("Running , press any key to stop");
                Console.Read();

            }
            else
            {
                // Run in SCM
                ServiceBase.Run(ServicesToRun);
            }         
        }
    }
}
