// Stand-in for Process2.exe, the restart helper of the program, which is not part of this
// source: the settings window starts it beside the program and shuts the program down; it waits
// until the running program has ended, then starts it again.
using System;
using System.Diagnostics;
using System.IO;

namespace Process2
{
    public static class Program
    {
        public static void Main()
        {
            foreach (Process running in Process.GetProcessesByName("RenveLix"))
            {
                running.WaitForExit();
            }
            Process.Start(Path.Combine(AppContext.BaseDirectory, "RenveLix.exe"));
        }
    }
}
