namespace WellaNor.Setup.Wizard
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Gives the windowed executable a console for its command-line mode: it attaches to the
    /// console of the process that started it, or opens a new one, and writes Console output there.
    /// Where the process already has its standard handles (no Windows console API), nothing changes.
    /// </summary>
    public static class CommandLineConsoleSetup
    {
        private const int AttachParentProcess = -1;
        private static bool consoleAllocated;

        public static void InitConsoleHandles()
        {
            try
            {
                if (!AttachConsole(AttachParentProcess))
                {
                    AllocConsole();
                }

                consoleAllocated = true;
                Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
                Console.SetError(new StreamWriter(Console.OpenStandardError()) { AutoFlush = true });
            }
            catch (DllNotFoundException)
            {
            }
            catch (EntryPointNotFoundException)
            {
            }
        }

        public static void ReleaseConsoleHandles()
        {
            Console.Out.Flush();
            if (consoleAllocated)
            {
                FreeConsole();
                consoleAllocated = false;
            }
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool AttachConsole(int processId);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool AllocConsole();

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FreeConsole();
    }
}
