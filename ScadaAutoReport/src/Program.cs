/*
 * Starts the Auto Report manager and blocks the main thread until SIGINT or SIGTERM arrives. It
 * then stops the manager and returns exit code 0. A failed start still calls StopService, so
 * whatever did start is shut down, and returns 1.
 */
using Scada.AutoReport.Engine;
using System.Runtime.InteropServices;

namespace Scada.AutoReport
{
    /// <summary>
    /// Starts the Auto Report service and runs it until Ctrl+C or SIGTERM.
    /// <para>Запускает службу Автоотчёта.</para>
    /// </summary>
    internal static class Program
    {
        private static int Main()
        {
            Manager manager = new();

            if (!manager.StartService())
            {
                manager.StopService();
                return 1;
            }

            using ManualResetEventSlim stopEvent = new();
            void Stop(PosixSignalContext context)
            {
                // Cancel = true suppresses the default process termination, so control returns to
                // Main and StopService runs before exit.
                context.Cancel = true;
                stopEvent.Set();
            }

            using PosixSignalRegistration sigInt = PosixSignalRegistration.Create(PosixSignal.SIGINT, Stop);
            using PosixSignalRegistration sigTerm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, Stop);
            stopEvent.Wait();
            manager.StopService();
            return 0;
        }
    }
}
